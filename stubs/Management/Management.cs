// Stand-in for System.Management (WMI), for the one provider the Caldanex Device Manager (009) talks to:
// POS for .NET's root\MicrosoftPointOfService. Its classes are read from, and its methods write to, what
// the POS for .NET stand-in keeps (Microsoft.PointOfService.PosConfiguration: the service objects, the
// plug-and-play list and the configuration file), so PosExplorer sees every change made here.
//   ServiceObject (keys Name, Type): Description, Path, Version, IsPlugNPlay, IsLegacy; AddDevice(Path), DeleteDevice(Path)
//   POSDevice (keys Path, SoName, Type): IsPlugNPlay, IsLegacy, Enabled, HardwareId, HardwareDescription;
//     AddProperty(Name, Value), DeleteProperty(Name), AddName(Name), DeleteName(Name)
//   LogicalDevice (Type, SoName, Path, Name), DeviceProperty (Type, SoName, Path, Name, Value)
// Queries: SELECT fields|* FROM class [WHERE prop = 'x' AND prop LIKE 'y' ...]; object paths: Class.Key='x',Key='y'.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.PointOfService;

[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Management
{
	public class ManagementException : SystemException
	{
		public ManagementException(string message) : base(message) { }
	}

	public class ObjectGetOptions { }

	public class InvokeMethodOptions { }

	public class ManagementBaseObject
	{
		internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public object this[string propertyName]
		{
			get
			{
				object value;
				if (!Properties.TryGetValue(propertyName, out value))
					throw new ManagementException("Not found: " + propertyName);
				return value;
			}
			set
			{
				if (!Properties.ContainsKey(propertyName))
					throw new ManagementException("Not found: " + propertyName);
				Properties[propertyName] = value;
			}
		}
	}

	public class ManagementObject : ManagementBaseObject
	{
		readonly string className;

		internal ManagementObject(string className, IDictionary<string, object> properties)
		{
			this.className = className;
			foreach (KeyValuePair<string, object> p in properties)
				Properties[p.Key] = p.Value;
		}

		// The instance an object path names, e.g. POSDevice.Path='COM1',SoName='..',Type='CashDrawer'.
		public ManagementObject(string scopeString, string pathString, ObjectGetOptions options)
		{
			// Scope, path and instance are all checked here in the constructor, so a bad
			// namespace, path or key throws at once, whereas System.Management binds a
			// ManagementObject lazily, on its first use. Only paths of the form Class.Key='value'
			// with single-quoted values are read here; WMI also accepts double-quoted values,
			// unquoted numeric key values and a leading namespace part.
			Provider.CheckScope(scopeString);
			Match m = Regex.Match(pathString, @"^(\w+)\.((\w+)='((?:\\.|[^'\\])*)'(,|$))+$");
			if (!m.Success || !Provider.Classes.ContainsKey(m.Groups[1].Value))
				throw new ManagementException("Invalid object path: " + pathString);
			className = m.Groups[1].Value;
			var keys = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < m.Groups[3].Captures.Count; i++)
				keys[m.Groups[3].Captures[i].Value] = Provider.Unescape(m.Groups[4].Captures[i].Value);
			Dictionary<string, object> found = Provider.Instances(className).FirstOrDefault(o => Provider.KeysOf(className).All(k => keys.ContainsKey(k) && Provider.Same(o[k], keys[k])));
			if (found == null)
				throw new ManagementException("Not found: " + pathString);
			foreach (KeyValuePair<string, object> p in found)
				Properties[p.Key] = p.Value;
		}

		public ManagementBaseObject GetMethodParameters(string methodName)
		{
			var inParams = new ManagementBaseObject();
			foreach (string name in Provider.Parameters(className, methodName))
				inParams.Properties[name] = null;
			return inParams;
		}

		public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
		{
			Provider.Invoke(className, methodName, Properties, inParameters.Properties);
			var outParams = new ManagementBaseObject();
			// ReturnValue is always 0 here, and a failed method shows only as the
			// ManagementException thrown by Provider.Invoke. In WMI, ReturnValue carries whatever
			// code the provider's method returns.
			outParams.Properties["ReturnValue"] = 0u;
			return outParams;
		}
	}

	public class ManagementObjectCollection : ICollection
	{
		readonly List<ManagementObject> objects;

		internal ManagementObjectCollection(List<ManagementObject> objects)
		{
			this.objects = objects;
		}

		public int Count { get { return objects.Count; } }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return this; } }
		public void CopyTo(Array array, int index) { ((ICollection)objects).CopyTo(array, index); }
		public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }
	}

	public class ManagementObjectSearcher
	{
		readonly string query;

		public ManagementObjectSearcher(string scope, string queryString)
		{
			Provider.CheckScope(scope);
			query = queryString;
		}

		public ManagementObjectCollection Get()
		{
			// Only SELECT with an optional WHERE is read here, made of = or LIKE tests on
			// single-quoted values joined by AND. Anything else, such as OR, NOT, other
			// comparisons or unquoted values, throws as an invalid query here, although WMI's WQL
			// accepts it.
			Match m = Regex.Match(query, @"^\s*SELECT\s+(\*|\w+(?:\s*,\s*\w+)*)\s+FROM\s+(\w+)\s*(?:WHERE\s+((\w+)\s*(=|LIKE)\s*'((?:\\.|[^'\\])*)'\s*(?:AND\s+|$))+)?$", RegexOptions.IgnoreCase);
			if (!m.Success || !Provider.Classes.ContainsKey(m.Groups[2].Value))
				throw new ManagementException("Invalid query: " + query);
			string className = m.Groups[2].Value;
			// Property names as the class spells them; WQL names are case-insensitive.
			Func<string, string> property = name => Provider.Classes[className].FirstOrDefault(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
			string[] fields = m.Groups[1].Value == "*" ? Provider.Classes[className] : Regex.Split(m.Groups[1].Value, @"\s*,\s*").Select(property).ToArray();
			if (fields.Concat(m.Groups[4].Captures.Cast<Capture>().Select(c => property(c.Value))).Contains(null))
				throw new ManagementException("Invalid query: " + query);
			var conditions = new List<Func<Dictionary<string, object>, bool>>();
			for (int i = 0; i < m.Groups[4].Captures.Count; i++)
			{
				string prop = property(m.Groups[4].Captures[i].Value), value = Provider.Unescape(m.Groups[6].Captures[i].Value);
				if (m.Groups[5].Captures[i].Value == "=")
					conditions.Add(o => Provider.Same(o[prop], value));
				else
				{
					var like = new Regex("^" + Provider.LikeToRegex(value) + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
					conditions.Add(o => like.IsMatch(Convert.ToString(o[prop])));
				}
			}
			var result = new List<ManagementObject>();
			foreach (Dictionary<string, object> o in Provider.Instances(className))
				if (conditions.All(c => c(o)))
					result.Add(new ManagementObject(className, fields.ToDictionary(f => f, f => o[f], StringComparer.OrdinalIgnoreCase)));
			return new ManagementObjectCollection(result);
		}
	}

	// The POS for .NET WMI provider over PosConfiguration.
	static class Provider
	{
		public static readonly Dictionary<string, string[]> Classes = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
		{
			{ "ServiceObject", new[] { "Name", "Type", "Description", "Path", "Version", "IsPlugNPlay", "IsLegacy" } },
			{ "POSDevice", new[] { "Path", "SoName", "Type", "IsPlugNPlay", "IsLegacy", "Enabled", "HardwareId", "HardwareDescription" } },
			{ "LogicalDevice", new[] { "Type", "SoName", "Path", "Name" } },
			{ "DeviceProperty", new[] { "Type", "SoName", "Path", "Name", "Value" } },
		};

		public static void CheckScope(string scope)
		{
			if (!string.Equals(scope, @"root\MicrosoftPointOfService", StringComparison.OrdinalIgnoreCase))
				throw new ManagementException("Invalid namespace: " + scope);
		}

		public static string[] KeysOf(string className)
		{
			return string.Equals(className, "ServiceObject", StringComparison.OrdinalIgnoreCase) ? new[] { "Name", "Type" } : new[] { "Path", "SoName", "Type" };
		}

		public static bool Same(object a, object b)
		{
			return string.Equals(Convert.ToString(a), Convert.ToString(b), StringComparison.OrdinalIgnoreCase);
		}

		// A quoted WQL / object path value: \\, \' and \" stand for the character; any other backslash is itself.
		public static string Unescape(string s)
		{
			return Regex.Replace(s, @"\\([\\'""])", "$1");
		}

		// WQL LIKE: % any run of characters, _ any one character, [..] / [^..] a set.
		public static string LikeToRegex(string pattern)
		{
			var re = new StringBuilder();
			for (int i = 0; i < pattern.Length; i++)
			{
				char c = pattern[i];
				int end = c == '[' ? pattern.IndexOf(']', i + 1) : -1;
				if (c == '%')
					re.Append(".*");
				else if (c == '_')
					re.Append('.');
				else if (end > i)
				{
					string set = pattern.Substring(i + 1, end - i - 1);
					re.Append('[').Append(set.StartsWith("^") ? "^" + Regex.Escape(set.Substring(1)) : Regex.Escape(set)).Append(']');
					i = end;
				}
				else
					re.Append(Regex.Escape(c.ToString()));
			}
			return re.ToString();
		}

		// A service object serves hand-configured devices when its hardware hangs on a port (a serial
		// COMPORT or a parallel LPTENUM id) or it names no hardware; otherwise only plug-and-play hardware.
		static bool IsPlugNPlay(ServiceObjectInfo so)
		{
			return so.HardwareIds.Length > 0 && !so.HardwareIds.Any(id => Regex.IsMatch(id, @"COMPORT|^LPTENUM\\", RegexOptions.IgnoreCase));
		}

		public static List<Dictionary<string, object>> Instances(string className)
		{
			var list = new List<Dictionary<string, object>>();
			if (string.Equals(className, "ServiceObject", StringComparison.OrdinalIgnoreCase))
			{
				foreach (ServiceObjectInfo so in PosConfiguration.ServiceObjects())
					list.Add(new Dictionary<string, object> {
						{ "Name", so.Name }, { "Type", so.Type.ToString() }, { "Description", so.Description },
						{ "Path", so.Class.Assembly.Location }, { "Version", so.Version.ToString() },
						{ "IsPlugNPlay", IsPlugNPlay(so) }, { "IsLegacy", false } });
				return list;
			}
			XmlDocument doc = PosConfiguration.Load();
			Dictionary<string, string> hardware = PosConfiguration.Hardware();
			foreach (DeviceInfo d in PosConfiguration.Devices(true))
			{
				ServiceObjectInfo so = PosConfiguration.Find(d.ServiceObjectName);
				XmlElement device = PosConfiguration.FindDevice(doc, so.Name, d.HardwarePath);
				var keys = new Dictionary<string, object> { { "Path", d.HardwarePath }, { "SoName", so.Name }, { "Type", so.Type.ToString() } };
				if (string.Equals(className, "POSDevice", StringComparison.OrdinalIgnoreCase))
					list.Add(new Dictionary<string, object>(keys) {
						{ "IsPlugNPlay", PosConfiguration.PlugNPlay(so, d.HardwarePath, hardware) }, { "IsLegacy", false },
						{ "Enabled", device == null || device.GetAttribute("Enabled") != "no" },
						{ "HardwareId", d.HardwareId }, { "HardwareDescription", d.Description } });
				else if (device != null)
					foreach (XmlElement e in device.SelectNodes(string.Equals(className, "LogicalDevice", StringComparison.OrdinalIgnoreCase) ? "LogicalName" : "Property"))
					{
						var row = new Dictionary<string, object>(keys) { { "Name", e.GetAttribute("Name") } };
						if (e.Name == "Property")
							row["Value"] = e.GetAttribute("Value");
						list.Add(row);
					}
			}
			return list;
		}

		public static string[] Parameters(string className, string methodName)
		{
			switch (className.ToLowerInvariant() + "." + methodName)
			{
				case "serviceobject.AddDevice":
				case "serviceobject.DeleteDevice":
					return new[] { "Path" };
				case "posdevice.AddProperty":
					return new[] { "Name", "Value" };
				case "posdevice.DeleteProperty":
				case "posdevice.AddName":
				case "posdevice.DeleteName":
					return new[] { "Name" };
			}
			throw new ManagementException("Method not found: " + className + "." + methodName);
		}

		public static void Invoke(string className, string methodName, Dictionary<string, object> target, Dictionary<string, object> args)
		{
			Parameters(className, methodName);
			ServiceObjectInfo so = PosConfiguration.Find((string)(target.ContainsKey("SoName") ? target["SoName"] : target["Name"]));
			string path = (string)(methodName.EndsWith("Device") ? args["Path"] : target["Path"]);
			string name = args.ContainsKey("Name") ? (string)args["Name"] : null;
			if (so == null || string.IsNullOrEmpty(path))
				throw new ManagementException("Invalid parameter");
			XmlDocument doc = PosConfiguration.Load();
			XmlElement device = PosConfiguration.FindDevice(doc, so.Name, path);
			switch (methodName)
			{
				case "AddDevice":
					if (Instances("POSDevice").Any(d => Same(d["SoName"], so.Name) && Same(d["Path"], path)))
						throw new ManagementException("The device already exists: " + path);
					PosConfiguration.AddDevice(doc, so, path, PosConfiguration.PlugNPlay(so, path, PosConfiguration.Hardware()));
					break;
				case "DeleteDevice":
					if (device == null || device.GetAttribute("PnP") == "yes")
						throw new ManagementException("Not found: " + path);
					device.ParentNode.RemoveChild(device);
					break;
				case "AddProperty":
					PosConfiguration.SetProperty(so, path, name, (string)args["Value"]);
					return;
				case "AddName":
					device = PosConfiguration.AddDevice(doc, so, path, PosConfiguration.PlugNPlay(so, path, PosConfiguration.Hardware()));
					if (!device.SelectNodes("LogicalName").Cast<XmlElement>().Any(e => e.GetAttribute("Name") == name))
					{
						XmlElement logicalName = doc.CreateElement("LogicalName");
						logicalName.SetAttribute("Name", name);
						device.AppendChild(logicalName);
					}
					break;
				default: // DeleteProperty, DeleteName
					XmlElement row = device == null ? null : device.SelectNodes(methodName == "DeleteName" ? "LogicalName" : "Property").Cast<XmlElement>().FirstOrDefault(x => x.GetAttribute("Name") == name);
					if (row == null)
						throw new ManagementException("Not found: " + name);
					device.RemoveChild(row);
					break;
			}
			PosConfiguration.Save(doc);
		}
	}
}
