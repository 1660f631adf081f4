// Stand-in for Microsoft POS for .NET: PosExplorer finds the service objects in the assemblies beside
// this one, matches their hardware ids with the plug-and-play list and with the devices of the
// configuration file, and creates a service object for a device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.PointOfService
{
	public class DeviceInfo
	{
		internal DeviceInfo(ServiceObjectInfo serviceObject, string hardwareId, string hardwarePath, string logicalName)
		{
			ServiceObject = serviceObject;
			HardwareId = hardwareId ?? "";
			HardwarePath = hardwarePath ?? "";
			LogicalName = logicalName;
		}

		internal ServiceObjectInfo ServiceObject { get; private set; }
		internal string LogicalName { get; private set; }
		public string ServiceObjectName { get { return ServiceObject.Name; } }
		public string Description { get { return ServiceObject.Description; } }
		public string HardwareId { get; private set; }
		public string HardwarePath { get; private set; }

		internal string Key { get { return ServiceObject.Name + "|" + HardwarePath; } }
	}

	public class DeviceCollection : IEnumerable
	{
		readonly List<DeviceInfo> devices;

		internal DeviceCollection(List<DeviceInfo> devices)
		{
			this.devices = devices;
		}

		public int Count { get { return devices.Count; } }
		public DeviceInfo this[int index] { get { return devices[index]; } }
		public IEnumerator GetEnumerator() { return devices.GetEnumerator(); }
	}

	public class PosExplorer
	{
		List<DeviceInfo> devices;
		Timer watcher;
		Dictionary<string, string> hardware;
		DeviceChangedEventHandler added, removed;

		public PosExplorer()
		{
			devices = PosConfiguration.Devices();
		}

		public DeviceCollection GetDevices(DeviceType type)
		{
			return new DeviceCollection(devices.FindAll(d => d.ServiceObject.Type == type));
		}

		public DeviceCollection GetDevices(string type)
		{
			return new DeviceCollection(devices.FindAll(d => string.Equals(d.ServiceObject.Type.ToString(), type, StringComparison.OrdinalIgnoreCase)));
		}

		public PosCommon CreateInstance(DeviceInfo device)
		{
			if (device == null)
				throw new PosControlException("No device given", ErrorCode.NoExist);
			PosCommon so;
			try
			{
				so = (PosCommon)Activator.CreateInstance(device.ServiceObject.Class);
			}
			catch (System.Reflection.TargetInvocationException ex)
			{
				throw new PosControlException("The service object could not be created: " + ex.InnerException.Message, ErrorCode.NoService);
			}
			so.ServiceObject = device.ServiceObject;
			so.DevicePath = device.HardwarePath;
			so.LogicalName = device.LogicalName;
			so.ConfigurationProperties = PosConfiguration.Properties(device.ServiceObject, device.HardwarePath);
			return so;
		}

		// Reads the plug-and-play list and the configuration file again.
		public void Refresh()
		{
			devices = PosConfiguration.Devices();
		}

		public event DeviceChangedEventHandler DeviceAddedEvent
		{
			add { added += value; Watch(); }
			remove { added -= value; Unwatch(); }
		}

		public event DeviceChangedEventHandler DeviceRemovedEvent
		{
			add { removed += value; Watch(); }
			remove { removed -= value; Unwatch(); }
		}

		// While an application listens, the attached hardware is looked at every second; a plug-and-play
		// device that comes or goes raises its event.
		void Watch()
		{
			// Device changes are found by polling on a System.Threading.Timer every second, so the
			// events come up to a second late and on a thread-pool thread, and a failed read is
			// only written to the debug output. POS for .NET instead reacts to Windows
			// device-change notifications.
			if (watcher == null)
			{
				hardware = PosConfiguration.Hardware();
				watcher = new Timer(delegate
				{
					try
					{
						Compare();
					}
					catch (Exception ex)
					{
						System.Diagnostics.Debug.WriteLine("Device list not read: " + ex.Message);
					}
				}, null, 1000, 1000);
			}
		}

		void Unwatch()
		{
			if (watcher != null && added == null && removed == null)
			{
				watcher.Dispose();
				watcher = null;
			}
		}

		void Compare()
		{
			Dictionary<string, string> attached = PosConfiguration.Hardware();
			List<DeviceInfo> before = devices, now = PosConfiguration.Devices();
			devices = now;
			foreach (DeviceInfo d in now)
				if (attached.ContainsKey(d.HardwarePath) && !hardware.ContainsKey(d.HardwarePath) && added != null)
					added(this, new DeviceChangedEventArgs(d));
			foreach (DeviceInfo d in before)
				if (hardware.ContainsKey(d.HardwarePath) && !attached.ContainsKey(d.HardwarePath) && removed != null)
					removed(this, new DeviceChangedEventArgs(d));
			hardware = attached;
		}
	}
}
