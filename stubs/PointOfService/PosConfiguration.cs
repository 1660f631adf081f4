// Stand-in for Microsoft POS for .NET: where the stand-in keeps what the real one keeps in Windows.
// - The service objects: the [ServiceObject] classes in the assemblies of this assembly's folder.
// - The attached plug-and-play hardware: HKLM SOFTWARE\POSfor.NET\Hardware, one string value per device
//   (name = device path, value = hardware id), written by the installer stand-in.
// - The configuration file named by HKLM SOFTWARE\POSfor.NET value Configuration:
//     <PointOfServiceConfig>
//       <ServiceObject Name="..." Type="CashDrawer">
//         <Device HardwarePath="COM3" Enabled="yes" PnP="no">
//           <LogicalName Name="..." />
//           <Property Name="..." Value="..." />
//         </Device>
//       </ServiceObject>
//     </PointOfServiceConfig>
// The WMI stand-in (System.Management) reads and writes the same through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;

namespace Microsoft.PointOfService
{
	public class ServiceObjectInfo
	{
		internal ServiceObjectInfo(Type type, ServiceObjectAttribute so, string[] hardwareIds)
		{
			Class = type;
			Name = so.Name;
			Description = so.Description;
			Type = so.DeviceType;
			Version = so.Version;
			HardwareIds = hardwareIds;
		}

		public Type Class { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
		public DeviceType Type { get; private set; }
		public Version Version { get; private set; }
		public string[] HardwareIds { get; private set; }
	}

	public static class PosConfiguration
	{
		public const string RegistryKey = @"SOFTWARE\POSfor.NET";
		static List<ServiceObjectInfo> serviceObjects;

		public static List<ServiceObjectInfo> ServiceObjects()
		{
			if (serviceObjects != null)
				return serviceObjects;
			var found = new List<ServiceObjectInfo>();
			string folder = Path.GetDirectoryName(new Uri(typeof(PosConfiguration).Assembly.CodeBase).LocalPath);	// not a shadow copy's
			foreach (string file in Directory.GetFiles(folder, "*.dll"))
			{
				Type[] types;
				try
				{
					AssemblyName name = AssemblyName.GetAssemblyName(file);
					if (name.Name == typeof(PosConfiguration).Assembly.GetName().Name)
						continue;
					types = Assembly.Load(name).GetTypes();
				}
				catch (Exception)
				{
					continue;
				}
				foreach (Type t in types)
				{
					var so = (ServiceObjectAttribute)Attribute.GetCustomAttribute(t, typeof(ServiceObjectAttribute), false);
					if (so == null || t.IsAbstract || !typeof(PosCommon).IsAssignableFrom(t))
						continue;
					var ids = (HardwareIdAttribute[])t.GetCustomAttributes(typeof(HardwareIdAttribute), false);
					found.Add(new ServiceObjectInfo(t, so, Array.ConvertAll(ids, h => h.HardwareId)));
				}
			}
			return serviceObjects = found;
		}

		public static ServiceObjectInfo Find(string name)
		{
			return ServiceObjects().Find(s => s.Name == name);
		}

		// Device path -> hardware id of the attached plug-and-play hardware.
		public static Dictionary<string, string> Hardware()
		{
			var list = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			// Mono's registry is not safe for threads that open and close the same key at once.
			lock (Registry.LocalMachine)
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKey + @"\Hardware"))
				{
					if (key != null)
						foreach (string path in key.GetValueNames())
							list[path] = (string)key.GetValue(path);
				}
			return list;
		}

		public static string File
		{
			get
			{
				lock (Registry.LocalMachine)
					using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKey))
						return key == null ? null : (string)key.GetValue("Configuration");
			}
		}

		public static XmlDocument Load()
		{
			var doc = new XmlDocument();
			string file = File;
			if (file != null && System.IO.File.Exists(file))
				doc.Load(file);
			else
				doc.AppendChild(doc.CreateElement("PointOfServiceConfig"));
			return doc;
		}

		public static void Save(XmlDocument doc)
		{
			string file = File;
			if (file == null)
				throw new PosControlException("POS for .NET is not installed: no configuration file", ErrorCode.Failure);
			// Written aside and moved in place, so that a reader never sees half a file.
			doc.Save(file + ".new");
			if (System.IO.File.Exists(file))
				System.IO.File.Replace(file + ".new", file, null);
			else
				System.IO.File.Move(file + ".new", file);
		}

		public static XmlElement FindDevice(XmlDocument doc, string serviceObject, string hardwarePath)
		{
			foreach (XmlElement d in doc.SelectNodes("/PointOfServiceConfig/ServiceObject/Device"))
				if (((XmlElement)d.ParentNode).GetAttribute("Name") == serviceObject &&
					string.Equals(d.GetAttribute("HardwarePath"), hardwarePath, StringComparison.OrdinalIgnoreCase))
					return d;
			return null;
		}

		// The device's element, made with its service object's when it is not there yet.
		public static XmlElement AddDevice(XmlDocument doc, ServiceObjectInfo so, string hardwarePath, bool pnp)
		{
			XmlElement device = FindDevice(doc, so.Name, hardwarePath);
			if (device != null)
				return device;
			var parent = (XmlElement)doc.DocumentElement.SelectSingleNode("ServiceObject[@Name=" + XPathLiteral(so.Name) + "]");
			if (parent == null)
			{
				parent = doc.CreateElement("ServiceObject");
				parent.SetAttribute("Name", so.Name);
				parent.SetAttribute("Type", so.Type.ToString());
				doc.DocumentElement.AppendChild(parent);
			}
			device = doc.CreateElement("Device");
			device.SetAttribute("HardwarePath", hardwarePath);
			device.SetAttribute("Enabled", "yes");
			device.SetAttribute("PnP", pnp ? "yes" : "no");
			parent.AppendChild(device);
			return device;
		}

		static string XPathLiteral(string s)
		{
			return s.Contains("'") ? "\"" + s + "\"" : "'" + s + "'";
		}

		public static Dictionary<string, string> Properties(ServiceObjectInfo so, string hardwarePath)
		{
			var props = new Dictionary<string, string>();
			XmlElement device = FindDevice(Load(), so.Name, hardwarePath);
			if (device != null)
				foreach (XmlElement p in device.SelectNodes("Property"))
					props[p.GetAttribute("Name")] = p.GetAttribute("Value");
			return props;
		}

		public static void SetProperty(ServiceObjectInfo so, string hardwarePath, string name, string value)
		{
			XmlDocument doc = Load();
			XmlElement device = AddDevice(doc, so, hardwarePath, PlugNPlay(so, hardwarePath, Hardware()));
			var p = (XmlElement)device.SelectSingleNode("Property[@Name=" + XPathLiteral(name) + "]");
			if (p == null)
			{
				p = doc.CreateElement("Property");
				p.SetAttribute("Name", name);
				device.AppendChild(p);
			}
			p.SetAttribute("Value", value);
			Save(doc);
		}

		static bool Matches(ServiceObjectInfo so, string hardwareId)
		{
			return Array.Exists(so.HardwareIds, id => string.Equals(id, hardwareId, StringComparison.OrdinalIgnoreCase));
		}

		// A device is plug and play where its own service object names the id of the hardware attached at its path.
		public static bool PlugNPlay(ServiceObjectInfo so, string hardwarePath, Dictionary<string, string> hardware)
		{
			string id;
			return hardware.TryGetValue(hardwarePath, out id) && Matches(so, id);
		}

		// Every device a service object serves: attached hardware whose id it names, and the enabled
		// non-plug-and-play devices of the configuration file (the disabled ones too when asked: WMI lists them).
		public static List<DeviceInfo> Devices(bool disabledToo = false)
		{
			var list = new List<DeviceInfo>();
			Dictionary<string, string> hardware = Hardware();
			XmlDocument doc = Load();
			foreach (ServiceObjectInfo so in ServiceObjects())
			{
				foreach (KeyValuePair<string, string> hw in hardware)
				{
					if (!Matches(so, hw.Value))
						continue;
					XmlElement device = FindDevice(doc, so.Name, hw.Key);
					if (device == null || disabledToo || device.GetAttribute("Enabled") != "no")
						list.Add(new DeviceInfo(so, Array.Find(so.HardwareIds, id => string.Equals(id, hw.Value, StringComparison.OrdinalIgnoreCase)), hw.Key, LogicalName(device)));
				}
				foreach (XmlElement device in doc.SelectNodes("/PointOfServiceConfig/ServiceObject[@Name=" + XPathLiteral(so.Name) + "]/Device"))
				{
					string path = device.GetAttribute("HardwarePath");
					if ((disabledToo || device.GetAttribute("Enabled") != "no") && device.GetAttribute("PnP") != "yes" && !PlugNPlay(so, path, hardware))
						list.Add(new DeviceInfo(so, so.HardwareIds.Length > 0 ? so.HardwareIds[0] : "", path, LogicalName(device)));
				}
			}
			return list;
		}

		static string LogicalName(XmlElement device)
		{
			var name = device == null ? null : (XmlElement)device.SelectSingleNode("LogicalName");
			return name == null ? null : name.GetAttribute("Name");
		}
	}
}
