// Stand-in for Microsoft POS for .NET: the cash drawer as the application sees it (CashDrawer) and
// the base of its service objects (CashDrawerBase), with the UnifiedPOS cash drawer rules.
using System;
using System.Threading;
using Microsoft.PointOfService.BaseServiceObjects;

namespace Microsoft.PointOfService
{
	public abstract class CashDrawer : PosCommon
	{
		public const int StatusClosed = 0;
		public const int StatusOpen = 1;

		public event StatusUpdateEventHandler StatusUpdateEvent;

		protected override bool Exclusive { get { return false; } }

		public abstract bool CapStatus { get; }
		public abstract bool CapStatusMultiDrawerDetect { get; }
		public abstract bool DrawerOpened { get; }
		public abstract void OpenDrawer();
		public abstract void WaitForDrawerClose(int beepTimeout, int beepFrequency, int beepDuration, int beepDelay);

		internal void OnStatusUpdate(int status)
		{
			StatusUpdateEventHandler handler = StatusUpdateEvent;
			if (handler != null)
				QueueEvent(() => handler(this, new StatusUpdateEventArgs(status)));
		}
	}
}

namespace Microsoft.PointOfService.BaseServiceObjects
{
	public class DrawerStateChangedEventArgs : EventArgs
	{
		public DrawerStateChangedEventArgs(bool drawerOpened)
		{
			DrawerOpened = drawerOpened;
		}

		public bool DrawerOpened { get; private set; }
	}

	public delegate void DrawerStateChangedEventHandler(object sender, DrawerStateChangedEventArgs e);

	public class CashDrawerProperties
	{
		readonly CashDrawerBase owner;
		bool drawerOpened;

		internal CashDrawerProperties(CashDrawerBase owner)
		{
			this.owner = owner;
		}

		public string DeviceDescription { get; set; }
		public bool CapStatus { get; set; }
		public bool CapStatusMultiDrawerDetect { get; set; }

		// A change of the drawer's state is reported to the application and to the service object.
		public bool DrawerOpened
		{
			get { return drawerOpened; }
			set
			{
				if (value == drawerOpened)
					return;
				drawerOpened = value;
				owner.DrawerStateChanged(value);
			}
		}
	}

	public abstract class CashDrawerBase : CashDrawer
	{
		const string GoodOpenCount = "DrawerGoodOpenCount";
		const string FailedOpenCount = "DrawerFailedOpenCount";

		protected CashDrawerBase()
		{
			Properties = new CashDrawerProperties(this);
		}

		public CashDrawerProperties Properties { get; private set; }

		protected event DrawerStateChangedEventHandler OnDrawerStateChanged;

		internal void DrawerStateChanged(bool opened)
		{
			DrawerStateChangedEventHandler handler = OnDrawerStateChanged;
			if (handler != null)
				handler(this, new DrawerStateChangedEventArgs(opened));
			lock (Properties)
				Monitor.PulseAll(Properties);
			OnStatusUpdate(opened ? StatusOpen : StatusClosed);
		}

		public override void Open()
		{
			base.Open();
			SetStatisticValue(GoodOpenCount, 0);
			SetStatisticValue(FailedOpenCount, 0);
		}

		public override string DeviceDescription { get { return Properties.DeviceDescription; } }
		public override bool CapStatus { get { return Properties.CapStatus; } }
		public override bool CapStatusMultiDrawerDetect { get { return Properties.CapStatusMultiDrawerDetect; } }
		public override bool DrawerOpened { get { return Properties.DrawerOpened; } }

		public override void OpenDrawer()
		{
			VerifyState(false, true);
			try
			{
				OpenDrawerImpl();
			}
			catch (Exception)
			{
				CountOpen(FailedOpenCount);
				throw;
			}
			CountOpen(GoodOpenCount);
		}

		void CountOpen(string name)
		{
			SetStatisticValue(name, Convert.ToInt32(FindStatistic(name).Value) + 1);
		}

		protected abstract void OpenDrawerImpl();

		// Returns once the drawer is closed. The stand-in's drawers have no speaker: the beep that
		// UnifiedPOS sounds every beepDelay ms after beepTimeout ms is only traced.
		public override void WaitForDrawerClose(int beepTimeout, int beepFrequency, int beepDuration, int beepDelay)
		{
			VerifyState(false, true);
			DateTime beep = DateTime.Now.AddMilliseconds(beepTimeout);
			lock (Properties)
			{
				while (Properties.DrawerOpened)
				{
					Monitor.Wait(Properties, 50);
					if (DateTime.Now >= beep)
					{
						System.Diagnostics.Debug.WriteLine("Drawer open: beep " + beepFrequency + " Hz for " + beepDuration + " ms");
						beep = DateTime.Now.AddMilliseconds(beepDuration + beepDelay);
					}
				}
			}
		}
	}
}
