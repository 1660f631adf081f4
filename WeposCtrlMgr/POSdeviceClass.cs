using System;
using System.Collections;

namespace WeposCtrlMgr
{
	/// <summary>
	/// The POS device being shown or edited, and the changes to make to its properties and logical names.
	/// </summary>
	public class POSdeviceClass
	{
		public string Path;
		public string SOname;
		public string Type;
		public string HardwareDescription;
		public bool IsPnP;
		public bool IsLegacy;
		public bool IsEnabled;
		/// <summary>
		/// The four change collections are created with the object, so a new instance starts with
		/// them empty and never null.
		/// </summary>
		public Hashtable AddedProps = new Hashtable();
		public Hashtable DeletedProps = new Hashtable();
		public ArrayList AddedLogicalNames = new ArrayList();
		public ArrayList DeletedLogicalNames = new ArrayList();
	}
}
