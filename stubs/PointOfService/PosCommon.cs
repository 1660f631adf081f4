// Stand-in for Microsoft POS for .NET: PosCommon, the part every device class shares. It holds the
// UnifiedPOS state rules (open, claim, enable, release, close), the statistics kept as XML, the
// configuration properties handed in by PosExplorer, and the event queue of a device.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Microsoft.PointOfService
{
	public abstract class PosCommon
	{
		// Statistics that UnifiedPOS defines; any other name is a manufacturer statistic.
		static readonly string[] UposStatistics = {
			"UnifiedPOSVersion", "DeviceCategory", "ManufacturerName", "ModelName", "SerialNumber", "ManufactureDate",
			"MechanicalRevision", "FirmwareRevision", "Interface", "InstallationDate", "HoursPoweredCount",
			"CommunicationErrorCount", "OnlineTransitionCount", "DrawerGoodOpenCount", "DrawerFailedOpenCount",
			"DeviceGoodOpenCount", "DeviceFailedOpenCount"
		};
		// Device information: read from the device, neither reset nor updated.
		static readonly string[] InformationStatistics = {
			"UnifiedPOSVersion", "DeviceCategory", "ManufacturerName", "ModelName", "SerialNumber", "ManufactureDate",
			"MechanicalRevision", "FirmwareRevision", "Interface", "InstallationDate"
		};
		/// <summary>
		/// Claims are held in this static table, so a claim excludes other PosCommon objects in
		/// this process only. In POS for .NET, a claim also keeps other applications from the
		/// device.
		/// </summary>
		static readonly Dictionary<string, PosCommon> claims = new Dictionary<string, PosCommon>();

		readonly List<Statistic> statistics = new List<Statistic>();
		readonly Queue<Action> events = new Queue<Action>();
		Thread eventThread;
		bool enabled;
		bool claimed;
		bool freezeEvents;

		internal ServiceObjectInfo ServiceObject;
		internal Dictionary<string, string> ConfigurationProperties = new Dictionary<string, string>();
		internal string LogicalName;

		protected PosCommon()
		{
			State = ControlState.Closed;
		}

		// A sharable device (the cash drawer) may be enabled without a claim; the others may not.
		protected virtual bool Exclusive { get { return true; } }

		public string DevicePath { get; internal set; }

		public ControlState State { get; protected set; }

		public bool Claimed { get { return claimed; } }

		public virtual void Open()
		{
			if (State != ControlState.Closed)
				throw new PosControlException("The device is already open", ErrorCode.Illegal);
			statistics.Clear();
			State = ControlState.Idle;
		}

		public virtual void Close()
		{
			if (State == ControlState.Closed)
				throw new PosControlException("The device is not open", ErrorCode.Closed);
			if (enabled)
				DeviceEnabled = false;
			if (claimed)
				Release();
			State = ControlState.Closed;
		}

		public virtual void Claim(int timeout)
		{
			VerifyState(false, false);
			if (claimed)
				return;
			DateTime end = timeout < 0 ? DateTime.MaxValue : DateTime.Now.AddMilliseconds(timeout);
			lock (claims)
			{
				PosCommon owner;
				while (claims.TryGetValue(ClaimKey, out owner) && owner != this)
				{
					TimeSpan left = end - DateTime.Now;
					if (left <= TimeSpan.Zero)
						throw new PosControlException("The device is claimed by another application", ErrorCode.Timeout);
					Monitor.Wait(claims, left > TimeSpan.FromSeconds(1) ? TimeSpan.FromSeconds(1) : left);
				}
				claims[ClaimKey] = this;
			}
			claimed = true;
		}

		public virtual void Release()
		{
			VerifyState(false, false);
			if (!claimed)
				throw new PosControlException("The device is not claimed", ErrorCode.Illegal);
			if (enabled && Exclusive)
				DeviceEnabled = false;
			lock (claims)
			{
				claims.Remove(ClaimKey);
				Monitor.PulseAll(claims);
			}
			claimed = false;
		}

		string ClaimKey
		{
			get { return (ServiceObject != null ? ServiceObject.Name : GetType().FullName) + "|" + DevicePath; }
		}

		public virtual bool DeviceEnabled
		{
			get { return enabled; }
			set
			{
				VerifyState(false, false);
				if (value && Exclusive && !claimed)
					throw new PosControlException("The device must be claimed before it is enabled", ErrorCode.NotClaimed);
				enabled = value;
			}
		}

		protected void VerifyState(bool mustBeClaimed, bool mustBeEnabled)
		{
			if (State == ControlState.Closed)
				throw new PosControlException("The device is not open", ErrorCode.Closed);
			if (mustBeClaimed && !claimed)
				throw new PosControlException("The device is not claimed", ErrorCode.NotClaimed);
			if (mustBeEnabled && !enabled)
				throw new PosControlException("The device is not enabled", ErrorCode.Disabled);
		}

		public abstract string CheckHealth(HealthCheckLevel level);
		public abstract string CheckHealthText { get; }
		public abstract DirectIOData DirectIO(int command, int data, object obj);

		public string ServiceObjectDescription
		{
			get { return ServiceObject != null ? ServiceObject.Description : ""; }
		}

		public Version ServiceObjectVersion
		{
			get { return ServiceObject != null ? ServiceObject.Version : new Version(1, 0); }
		}

		public abstract string DeviceDescription { get; }

		public string DeviceName
		{
			get { return LogicalName ?? (ServiceObject != null ? ServiceObject.Name : GetType().Name); }
		}

		/// <summary>
		/// Power reporting is a bool here. POS for .NET types CapPowerReporting as the
		/// PowerReporting enum (None, Standard, Advanced) and PowerNotify as PowerNotification.
		/// </summary>
		public virtual bool CapPowerReporting { get { return false; } }
		public virtual bool CapStatisticsReporting { get { return true; } }
		public virtual bool CapUpdateStatistics { get { return true; } }
		public bool PowerNotify { get; set; }

		public virtual PosControlPowerState PowerState
		{
			get { return enabled && CapPowerReporting ? PosControlPowerState.Online : PosControlPowerState.Unknown; }
		}

		public object SynchronizingObject { get; set; }

		// Events wait in the queue while frozen; they reach the application on the device's event thread,
		// or through SynchronizingObject when the application sets one.
		public bool FreezeEvents
		{
			get { return freezeEvents; }
			set
			{
				lock (events)
				{
					freezeEvents = value;
					Monitor.PulseAll(events);
				}
			}
		}

		internal void QueueEvent(Action raise)
		{
			lock (events)
			{
				events.Enqueue(raise);
				if (eventThread == null)
				{
					eventThread = new Thread(DeliverEvents);
					eventThread.IsBackground = true;
					eventThread.Start();
				}
				Monitor.PulseAll(events);
			}
		}

		void DeliverEvents()
		{
			while (true)
			{
				Action raise;
				lock (events)
				{
					while (freezeEvents || events.Count == 0)
						Monitor.Wait(events);
					raise = events.Dequeue();
				}
				var sync = SynchronizingObject as System.ComponentModel.ISynchronizeInvoke;
				try
				{
					if (sync != null && sync.InvokeRequired)
						sync.Invoke(raise, null);
					else
						raise();
				}
				catch (Exception ex)
				{
					System.Diagnostics.Debug.WriteLine("Event handler failed: " + ex.Message);
				}
			}
		}

		#region Statistics
		protected void SetStatisticValue(string name, object value)
		{
			Statistic s = FindStatistic(name);
			if (s == null)
				statistics.Add(new Statistic(name, value));
			else
				s.Value = value;
		}

		internal Statistic FindStatistic(string name)
		{
			return statistics.Find(s => s.Name == name);
		}

		Statistic KnownStatistic(string name)
		{
			Statistic s = FindStatistic(name);
			if (s == null)
				throw new PosControlException("The statistic " + name + " is not supported", ErrorCode.Illegal);
			return s;
		}

		IEnumerable<Statistic> InCategory(StatisticCategories category)
		{
			foreach (Statistic s in statistics)
			{
				bool upos = Array.IndexOf(UposStatistics, s.Name) >= 0;
				if (category == StatisticCategories.All || (category == StatisticCategories.Upos) == upos)
					yield return s;
			}
		}

		void VerifyStatistics(bool update)
		{
			VerifyState(false, true);
			if (!CapStatisticsReporting || (update && !CapUpdateStatistics))
				throw new PosControlException("The device does not report statistics", ErrorCode.Illegal);
		}

		static void VerifyChangeable(Statistic s)
		{
			if (Array.IndexOf(InformationStatistics, s.Name) >= 0)
				throw new PosControlException("The statistic " + s.Name + " cannot be changed", ErrorCode.Illegal);
		}

		// The statistics as XML: one <Statistic> with its <Name> and <Value> each, in the order asked.
		static string ToXml(IEnumerable<Statistic> list)
		{
			// The UnifiedPOS statistics XML that the library returns also has Event and Equipment
			// sections, which this output leaves out.
			StringBuilder xml = new StringBuilder("<UPOSStat>");
			foreach (Statistic s in list)
				xml.Append("<Statistic><Name>").Append(System.Security.SecurityElement.Escape(s.Name))
					.Append("</Name><Value>").Append(System.Security.SecurityElement.Escape(Convert.ToString(s.Value)))
					.Append("</Value></Statistic>");
			return xml.Append("</UPOSStat>").ToString();
		}

		// The public calls below go to these, never to each other: a service object overrides them and
		// calls the base, which must not come back into the override.
		string Retrieve(IEnumerable<Statistic> list)
		{
			VerifyStatistics(false);
			return ToXml(list);
		}

		void Reset(IEnumerable<Statistic> list, bool skipInformation)
		{
			VerifyStatistics(true);
			foreach (Statistic s in list)
				if (!skipInformation)
					VerifyChangeable(s);
			foreach (Statistic s in list)
				if (Array.IndexOf(InformationStatistics, s.Name) < 0)
					s.Value = 0;
		}

		void Update(Statistic[] values)
		{
			VerifyStatistics(true);
			Statistic[] list = Array.ConvertAll(values, s => KnownStatistic(s.Name));
			Array.ForEach(list, VerifyChangeable);
			for (int i = 0; i < list.Length; i++)
				list[i].Value = values[i].Value;
		}

		public virtual string RetrieveStatistic(string statistic)
		{
			return Retrieve(new Statistic[] { KnownStatistic(statistic) });
		}

		public virtual string RetrieveStatistics()
		{
			return Retrieve(InCategory(StatisticCategories.All));
		}

		public virtual string RetrieveStatistics(StatisticCategories statistics)
		{
			return Retrieve(InCategory(statistics));
		}

		public virtual string RetrieveStatistics(string[] statistics)
		{
			return Retrieve(Array.ConvertAll(statistics, KnownStatistic));
		}

		public virtual void ResetStatistic(string statistic)
		{
			Reset(new Statistic[] { KnownStatistic(statistic) }, false);
		}

		public virtual void ResetStatistics()
		{
			Reset(InCategory(StatisticCategories.All), true);
		}

		public virtual void ResetStatistics(StatisticCategories statistics)
		{
			Reset(InCategory(statistics), true);
		}

		public virtual void ResetStatistics(string[] statistics)
		{
			Reset(Array.ConvertAll(statistics, KnownStatistic), false);
		}

		public virtual void UpdateStatistic(string name, object value)
		{
			Update(new Statistic[] { new Statistic(name, value) });
		}

		public virtual void UpdateStatistics(StatisticCategories statistics, object value)
		{
			VerifyStatistics(true);
			foreach (Statistic s in InCategory(statistics))
				if (Array.IndexOf(InformationStatistics, s.Name) < 0)
					s.Value = value;
		}

		public virtual void UpdateStatistics(Statistic[] statistics)
		{
			Update(statistics);
		}
		#endregion

		#region Configuration
		protected string GetConfigurationProperty(string propertyName)
		{
			string value;
			return ConfigurationProperties.TryGetValue(propertyName, out value) ? value : null;
		}

		protected void SetConfigurationProperty(string propertyName, string value)
		{
			ConfigurationProperties[propertyName] = value;
			if (ServiceObject != null)
				PosConfiguration.SetProperty(ServiceObject, DevicePath, propertyName, value);
		}
		#endregion
	}
}
