/*
 * Windows Forms editor that lists point-of-service devices registered in the WMI namespace
 * root\MicrosoftPointOfService and adds, updates, removes and health-checks them. Picking a device
 * class starts a worker through delegate BeginInvoke that fills two index-paired lists: service
 * object names and hardware paths. Picking an entry loads its properties and logical names into
 * two DataTable-bound grids and into PropertiesHashTable and LogicalNamesAL, which are the
 * baseline an update is compared against. Workers touch controls only through Invoke or
 * BeginInvoke callbacks. The caption of AddDeviceButton, "Add Device" or "Update Device", decides
 * which write path runs.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Management;
using System.Threading;
using Microsoft.PointOfService;
using Microsoft.Win32;
using System.IO;

namespace WeposCtrlMgr
{
	/// <summary>
	/// Main window used to manage the configuration of POS devices.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Delegate for SetStatus
		/// </summary>
		delegate void SetStatusDelegate(byte Index, string Status);
		
		/// <summary>
		/// Delegate for AddSoName
		/// </summary>
		delegate void AddSoNamesDelegate(string SoName);
		
		/// <summary>
		/// Delegate for AddTypeAndPath
		/// </summary>
		delegate void AddTypeAndPathDelegate(String Type, string Path);

		/// <summary>
		/// Delegates for the progress bar
		/// </summary>
		delegate void ProgressMaxDelegate(int ProgressMaxValue);
		delegate void ProgressIncDelegate();
		delegate void SetProgressDelegate(int ProgValue);
		delegate void testDelegate();

		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.StatusBarPanel status;
		private System.Windows.Forms.StatusBarPanel Logo;
		private System.Windows.Forms.GroupBox edit;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn1;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.GroupBox info;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label8;
		private System.Data.DataTable dataTable1;
		private System.Data.DataColumn dataColumn1;
		private System.Data.DataColumn dataColumn2;
		private System.Windows.Forms.Label label10;
		private System.Data.DataTable dataTable2;
		private System.Data.DataColumn dataColumn3;
		private System.Windows.Forms.DataGrid dataGrid2;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle3;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn3;
		private System.Windows.Forms.Label logicalNamesLabel;
		private System.Windows.Forms.Label propertiesLabel;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Label HWPathlabel;
		private System.Windows.Forms.StatusBarPanel tasks;
		private System.Windows.Forms.Button AddDeviceButton;
		private System.Windows.Forms.Button RemoveButton;
		private System.Windows.Forms.ComboBox DeviceClassCmb;
		private System.Windows.Forms.TextBox NameTxtb;
		private System.Windows.Forms.ComboBox SoNameCmb;
		private System.Windows.Forms.ComboBox PortCmb;
		private System.Windows.Forms.ComboBox BaudCmb;
		private System.Windows.Forms.ComboBox ParityCmb;
		private System.Windows.Forms.ListBox DeviceClassListBox;
		private System.Windows.Forms.ListBox PortListBox;
		private System.Data.DataSet deviceParaDataSet;
		private System.Windows.Forms.ContextMenu RowDeleteContextMenu;
		private System.Windows.Forms.ToolTip HardwarePathToolTip;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button HealthCheckButton;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;
		private System.Windows.Forms.StatusBarPanel statusBarPanel4;
		private System.Windows.Forms.StatusBarPanel statusBarPanel5;
		private System.Windows.Forms.StatusBar statusBar;
		/// <summary>
		/// Maps each property name of the selected device to its value as last read from or written
		/// to WMI; an update compares the grid against it, so it must still hold the pre-edit
		/// values when the update is computed.
		/// </summary>
		private System.Collections.Hashtable PropertiesHashTable = new Hashtable();
		/// <summary>
		/// Logical names of the selected device, filled alongside the Logical Names grid; the
		/// update path compares the grid against this list to find added and removed names.
		/// </summary>
		private System.Collections.ArrayList LogicalNamesAL = new ArrayList();
		/// <summary>
		/// Shared by the UI thread and the worker methods: holds the selected service object's or
		/// device's path, name, type and PnP flags, plus the Added/Deleted change sets that an
		/// update fills before its worker runs.
		/// </summary>
		private POSdeviceClass POSdevice = new POSdeviceClass();
		private System.Windows.Forms.ComboBox CharacterSetCmb;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Stays null until the first service object selection loads the image resource assembly;
		/// after that the images below are reused rather than reloaded.
		/// </summary>
		private System.Reflection.Assembly imageAssembly = null;
		private System.Drawing.Image imagePD302, imagePD2601, imagePD2300UUSC, imageSD300, imagePP7000, imageCR4200, imageCR3100, imagePP5200, imageKB6600, imageSP1200;
		
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Fills the fixed combo lists, collects port names from the registry, makes sure the POS
		/// for .NET configuration file exists, hooks the DataTable events and appends a version to
		/// the window title.
		/// </summary>
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Baud values are stored as strings; AddProperty selects them by the stored property
			// text, so a BaudRate value must equal one of these, e.g. "9600", to be selected.
			BaudCmb.Items.AddRange(new Object[] { 
													"1200", 
													"2400", 
													"4800", 
													"9600", 
													"19200", 
													"38400",
													"115200"});

			// Order matters: CodePageIndex_to_Number and CodePageNumber_to_Index translate list
			// position to code page, so an entry inserted here must be inserted at the same
			// position in both switches.
			CharacterSetCmb.Items.AddRange(new object[]{
														   "CP437: U.S. Standard",
														   "CP737: Greek(DOS)",
														   "CP850: Multilingual(Latin-1)",
														   "CP852: Slavic(Latin-2)",
														   "CP855: Cyrillic(Primarily Russian)",
														   "CP857: Turkish(DOS)",
														   "CP858: Multilingual(Euro)",
														   "CP860: Portuguese",
														   "CP863: Canadian French",
														   "CP865: Nordic",
														   "CP866: Cyrillic(DOS)",							
														   "CP932: Japanese",
														   "CP949: Korean",
														    "CP1251: Cyrillic(Windows)",
														   "CP1253: Greek(Windows)",
														   "CP1254: Turkish(Windows)",
														   "CP1256: Arabic/Farsi(Windows)",
														"CP1257: Baltic(Windows)"});

			// Each value under SERIALCOMM is a port name such as COM1 and is added unchanged.
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM");
			if (rk != null)
			{
				string[] regEntries = rk.GetValueNames();
				foreach(string subKey in regEntries)
				{
					PortCmb.Items.Add(rk.GetValue(subKey));
				}
				rk.Close();
			}
			rk = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\PARALLEL PORTS");
			if(rk != null)
			{
				string[] regEntries = rk.GetValueNames();
				foreach(string subKey in regEntries)
				{
					string port = (string)rk.GetValue(subKey);	// \DosDevices\LPT1
					// Only the text after the last backslash is kept, so the value in the trailing
					// comment becomes LPT1.
					PortCmb.Items.Add(port.Substring(port.LastIndexOf('\\') + 1));
				}				
				rk.Close();
			}

			// If the configured configuration file is missing, a Configuration.xml from the
			// installer folder named in a vendor key is copied there; the copy runs only when no
			// file exists and passes overwrite false.
			rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\POSfor.NET");
			if(rk != null)
			{
				if(rk.GetValue("Configuration") != null)
				{
					string ConfigLocation = (string)rk.GetValue("Configuration");
					if(!File.Exists(ConfigLocation))
					{						
						rk.Close();
						rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Caldanex Inc.\\Caldanex_OPOS.NET_ServiceObjects");
						if(rk != null)
						{
							if(rk.GetValue("InstallerLocation") != null)
							{
								string temp = (string)rk.GetValue("InstallerLocation");
								// The installer location is concatenated directly, so it must end
								// with a path separator for the file to be found.
								temp += "Configuration.xml";
								if(File.Exists(temp))
									File.Copy(temp,ConfigLocation,false);
							}
						}
						
					}
				}
			}
			// rk is the POS for .NET key, the vendor key or null at this point; whichever key is
			// still open is closed here.
			if(rk != null)
				rk.Close();
			// Parity is stored as the displayed words None, Even or Odd, which AddProperty selects
			// by text.
			ParityCmb.Items.AddRange(new Object[]{"None","Even","Odd"});
		
			// These handlers update the row counts in the grid captions; they can only be attached
			// after InitializeComponent has created the tables.
			deviceParaDataSet.Tables["Logical Names"].ColumnChanged += new System.Data.DataColumnChangeEventHandler(this.LogicalNameColumnChanged);
			deviceParaDataSet.Tables["Logical Names"].ColumnChanging += new DataColumnChangeEventHandler(this.LogicalNameColumnChanging);
			deviceParaDataSet.Tables["Logical Names"].RowChanged += new DataRowChangeEventHandler(this.LogicalNameRowChanged);
			deviceParaDataSet.Tables["Logical Names"].RowDeleted += new DataRowChangeEventHandler(this.LogicalNameRowDeleted);
			deviceParaDataSet.Tables["Properties"].RowChanged += new DataRowChangeEventHandler(this.propertyRowChanged);
			deviceParaDataSet.Tables["Properties"].RowDeleted += new DataRowChangeEventHandler(this.propertyRowDeleted);
			deviceParaDataSet.Tables["Properties"].ColumnChanging += new DataColumnChangeEventHandler(this.PropertyColumnChanging);
			String Verstion = this.ProductVersion;
			String[] VersionNumbers = Verstion.Split('.');
			this.Text += " Ver " + VersionNumbers[0] + "." + VersionNumbers[1] + "." + VersionNumbers[2];
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on the Dispose path; the finalizer path leaves
			// them alone.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.dataColumn1 = new System.Data.DataColumn();
			this.dataColumn2 = new System.Data.DataColumn();
			this.RowDeleteContextMenu = new System.Windows.Forms.ContextMenu();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.RemoveButton = new System.Windows.Forms.Button();
			this.AddDeviceButton = new System.Windows.Forms.Button();
			this.BaudCmb = new System.Windows.Forms.ComboBox();
			this.PortCmb = new System.Windows.Forms.ComboBox();
			this.SoNameCmb = new System.Windows.Forms.ComboBox();
			this.DeviceClassCmb = new System.Windows.Forms.ComboBox();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.deviceParaDataSet = new System.Data.DataSet();
			this.dataTable1 = new System.Data.DataTable();
			this.dataTable2 = new System.Data.DataTable();
			this.dataColumn3 = new System.Data.DataColumn();
			this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTextBoxColumn1 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn2 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.PortListBox = new System.Windows.Forms.ListBox();
			this.DeviceClassListBox = new System.Windows.Forms.ListBox();
			this.propertiesLabel = new System.Windows.Forms.Label();
			this.logicalNamesLabel = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.status = new System.Windows.Forms.StatusBarPanel();
			this.tasks = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.Logo = new System.Windows.Forms.StatusBarPanel();
			this.edit = new System.Windows.Forms.GroupBox();
			this.HealthCheckButton = new System.Windows.Forms.Button();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.NameTxtb = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.HWPathlabel = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.ParityCmb = new System.Windows.Forms.ComboBox();
			this.dataGrid2 = new System.Windows.Forms.DataGrid();
			this.dataGridTableStyle3 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTextBoxColumn3 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.info = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.HardwarePathToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel4 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel5 = new System.Windows.Forms.StatusBarPanel();
			this.CharacterSetCmb = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.deviceParaDataSet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.status)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tasks)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Logo)).BeginInit();
			this.edit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid2)).BeginInit();
			this.info.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel5)).BeginInit();
			this.SuspendLayout();
			// 
			// dataColumn1
			// 
			this.dataColumn1.AllowDBNull = false;
			this.dataColumn1.ColumnName = "Property Name";
			this.dataColumn1.DefaultValue = "";
			// 
			// dataColumn2
			// 
			this.dataColumn2.ColumnName = "Property Value";
			this.dataColumn2.DefaultValue = "";
			// 
			// RowDeleteContextMenu
			// 
			this.RowDeleteContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								  this.menuItem2});
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "Delete Row";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// RemoveButton
			// 
			this.RemoveButton.Enabled = false;
			this.RemoveButton.Location = new System.Drawing.Point(504, 192);
			this.RemoveButton.Name = "RemoveButton";
			this.RemoveButton.Size = new System.Drawing.Size(104, 27);
			this.RemoveButton.TabIndex = 45;
			this.RemoveButton.Text = "Remove Device";
			this.RemoveButton.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// AddDeviceButton
			// 
			this.AddDeviceButton.Enabled = false;
			this.AddDeviceButton.Location = new System.Drawing.Point(504, 17);
			this.AddDeviceButton.Name = "AddDeviceButton";
			this.AddDeviceButton.Size = new System.Drawing.Size(104, 27);
			this.AddDeviceButton.TabIndex = 44;
			this.AddDeviceButton.Text = "Add Device";
			this.AddDeviceButton.Click += new System.EventHandler(this.buttonAddDevice_Click);
			// 
			// BaudCmb
			// 
			this.BaudCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.BaudCmb.Enabled = false;
			this.BaudCmb.ItemHeight = 13;
			this.BaudCmb.Location = new System.Drawing.Point(316, 134);
			this.BaudCmb.Name = "BaudCmb";
			this.BaudCmb.Size = new System.Drawing.Size(171, 21);
			this.BaudCmb.TabIndex = 42;
			// 
			// PortCmb
			// 
			this.PortCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.PortCmb.Enabled = false;
			this.PortCmb.ItemHeight = 13;
			this.PortCmb.Location = new System.Drawing.Point(316, 105);
			this.PortCmb.Name = "PortCmb";
			this.PortCmb.Size = new System.Drawing.Size(171, 21);
			this.PortCmb.TabIndex = 41;
			this.PortCmb.SelectedIndexChanged += new System.EventHandler(this.cmbPort_SelectedIndexChanged);
			// 
			// SoNameCmb
			// 
			this.SoNameCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SoNameCmb.Enabled = false;
			this.SoNameCmb.ItemHeight = 13;
			this.SoNameCmb.Location = new System.Drawing.Point(316, 75);
			this.SoNameCmb.Name = "SoNameCmb";
			this.SoNameCmb.Size = new System.Drawing.Size(171, 21);
			this.SoNameCmb.TabIndex = 39;
			this.SoNameCmb.SelectedIndexChanged += new System.EventHandler(this.cmbSoName_SelectedIndexChanged);
			// 
			// DeviceClassCmb
			// 
			this.DeviceClassCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.DeviceClassCmb.ItemHeight = 13;
			this.DeviceClassCmb.Location = new System.Drawing.Point(316, 18);
			this.DeviceClassCmb.Name = "DeviceClassCmb";
			this.DeviceClassCmb.Size = new System.Drawing.Size(171, 21);
			this.DeviceClassCmb.TabIndex = 35;
			this.DeviceClassCmb.SelectedIndexChanged += new System.EventHandler(this.cmbDeviceClass_SelectedIndexChanged);
			// 
			// dataGrid1
			// 
			this.dataGrid1.CaptionBackColor = System.Drawing.SystemColors.Highlight;
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.DataMember = "Properties";
			this.dataGrid1.DataSource = this.deviceParaDataSet;
			this.dataGrid1.Enabled = false;
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.LinkColor = System.Drawing.SystemColors.Window;
			this.dataGrid1.Location = new System.Drawing.Point(168, 65);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.RowHeaderWidth = 30;
			this.dataGrid1.SelectionForeColor = System.Drawing.SystemColors.HotTrack;
			this.dataGrid1.Size = new System.Drawing.Size(256, 184);
			this.dataGrid1.TabIndex = 30;
			this.dataGrid1.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																								  this.dataGridTableStyle1});
			this.dataGrid1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGrid1_MouseUp);
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			this.dataGrid1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dataGrid1_KeyPress);
			// 
			// deviceParaDataSet
			// 
			this.deviceParaDataSet.DataSetName = "NewDataSet";
			this.deviceParaDataSet.Locale = new System.Globalization.CultureInfo("en-US");
			this.deviceParaDataSet.Tables.AddRange(new System.Data.DataTable[] {
																				   this.dataTable1,
																				   this.dataTable2});
			// 
			// dataTable1
			// 
			this.dataTable1.Columns.AddRange(new System.Data.DataColumn[] {
																			  this.dataColumn1,
																			  this.dataColumn2});
			this.dataTable1.Constraints.AddRange(new System.Data.Constraint[] {
																				  new System.Data.UniqueConstraint("Constraint1", new string[] {
																																				   "Property Name"}, true)});
			this.dataTable1.PrimaryKey = new System.Data.DataColumn[] {
																		  this.dataColumn1};
			this.dataTable1.TableName = "Properties";
			// 
			// dataTable2
			// 
			this.dataTable2.Columns.AddRange(new System.Data.DataColumn[] {
																			  this.dataColumn3});
			this.dataTable2.Constraints.AddRange(new System.Data.Constraint[] {
																				  new System.Data.UniqueConstraint("Constraint1", new string[] {
																																				   "Column1"}, true)});
			this.dataTable2.PrimaryKey = new System.Data.DataColumn[] {
																		  this.dataColumn3};
			this.dataTable2.TableName = "Logical Names";
			// 
			// dataColumn3
			// 
			this.dataColumn3.AllowDBNull = false;
			this.dataColumn3.ColumnName = "Column1";
			this.dataColumn3.DefaultValue = "";
			// 
			// dataGridTableStyle1
			// 
			this.dataGridTableStyle1.DataGrid = this.dataGrid1;
			this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																												  this.dataGridTextBoxColumn1,
																												  this.dataGridTextBoxColumn2});
			this.dataGridTableStyle1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridTableStyle1.MappingName = "Properties";
			this.dataGridTableStyle1.PreferredColumnWidth = 10;
			this.dataGridTableStyle1.RowHeaderWidth = 30;
			// 
			// dataGridTextBoxColumn1
			// 
			this.dataGridTextBoxColumn1.Format = "";
			this.dataGridTextBoxColumn1.FormatInfo = null;
			this.dataGridTextBoxColumn1.HeaderText = "Property Name";
			this.dataGridTextBoxColumn1.MappingName = "Property Name";
			this.dataGridTextBoxColumn1.NullText = "";
			this.dataGridTextBoxColumn1.Width = 99;
			// 
			// dataGridTextBoxColumn2
			// 
			this.dataGridTextBoxColumn2.Format = "";
			this.dataGridTextBoxColumn2.FormatInfo = null;
			this.dataGridTextBoxColumn2.HeaderText = "Property Value";
			this.dataGridTextBoxColumn2.MappingName = "Property Value";
			this.dataGridTextBoxColumn2.NullText = "";
			this.dataGridTextBoxColumn2.Width = 122;
			// 
			// PortListBox
			// 
			this.PortListBox.ItemHeight = 12;
			this.PortListBox.Location = new System.Drawing.Point(96, 65);
			this.PortListBox.Name = "PortListBox";
			this.PortListBox.Size = new System.Drawing.Size(64, 184);
			this.PortListBox.TabIndex = 25;
			this.PortListBox.SelectedIndexChanged += new System.EventHandler(this.PortListBox_SelectedIndexChanged);
			this.PortListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PortListBox_MouseMove);
			// 
			// DeviceClassListBox
			// 
			this.DeviceClassListBox.ItemHeight = 12;
			this.DeviceClassListBox.Location = new System.Drawing.Point(8, 65);
			this.DeviceClassListBox.Name = "DeviceClassListBox";
			this.DeviceClassListBox.Size = new System.Drawing.Size(80, 184);
			this.DeviceClassListBox.TabIndex = 23;
			this.DeviceClassListBox.SelectedIndexChanged += new System.EventHandler(this.listBoxDeviceClass_SelectedIndexChanged);
			// 
			// propertiesLabel
			// 
			this.propertiesLabel.Location = new System.Drawing.Point(168, 28);
			this.propertiesLabel.Name = "propertiesLabel";
			this.propertiesLabel.Size = new System.Drawing.Size(248, 27);
			this.propertiesLabel.TabIndex = 22;
			this.propertiesLabel.Text = "Properties";
			// 
			// logicalNamesLabel
			// 
			this.logicalNamesLabel.Location = new System.Drawing.Point(432, 28);
			this.logicalNamesLabel.Name = "logicalNamesLabel";
			this.logicalNamesLabel.Size = new System.Drawing.Size(176, 27);
			this.logicalNamesLabel.TabIndex = 21;
			this.logicalNamesLabel.Text = "Logical Names";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(96, 28);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 27);
			this.label3.TabIndex = 19;
			this.label3.Text = "Port";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(228, 166);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 19);
			this.label1.TabIndex = 0;
			this.label1.Text = "Parity";
			// 
			// status
			// 
			this.status.Name = "status";
			this.status.Width = 222;
			// 
			// tasks
			// 
			this.tasks.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
			this.tasks.Name = "tasks";
			this.tasks.Width = 60;
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.Name = "statusBarPanel1";
			this.statusBarPanel1.Width = 260;
			// 
			// Logo
			// 
			this.Logo.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.Logo.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
			this.Logo.MinWidth = 0;
			this.Logo.Name = "Logo";
			this.Logo.Text = "Caldanex Inc. (c) 2012";
			this.Logo.Width = 120;
			// 
			// edit
			// 
			this.edit.Controls.Add(this.CharacterSetCmb);
			this.edit.Controls.Add(this.label6);
			this.edit.Controls.Add(this.HealthCheckButton);
			this.edit.Controls.Add(this.pictureBox);
			this.edit.Controls.Add(this.NameTxtb);
			this.edit.Controls.Add(this.label2);
			this.edit.Controls.Add(this.RemoveButton);
			this.edit.Controls.Add(this.AddDeviceButton);
			this.edit.Controls.Add(this.BaudCmb);
			this.edit.Controls.Add(this.DeviceClassCmb);
			this.edit.Controls.Add(this.label4);
			this.edit.Controls.Add(this.HWPathlabel);
			this.edit.Controls.Add(this.label8);
			this.edit.Controls.Add(this.label10);
			this.edit.Controls.Add(this.ParityCmb);
			this.edit.Controls.Add(this.SoNameCmb);
			this.edit.Controls.Add(this.PortCmb);
			this.edit.Controls.Add(this.label1);
			this.edit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.edit.Location = new System.Drawing.Point(16, 9);
			this.edit.Name = "edit";
			this.edit.Size = new System.Drawing.Size(624, 231);
			this.edit.TabIndex = 49;
			this.edit.TabStop = false;
			this.edit.Text = "Device Settings";
			// 
			// HealthCheckButton
			// 
			this.HealthCheckButton.Enabled = false;
			this.HealthCheckButton.Location = new System.Drawing.Point(504, 52);
			this.HealthCheckButton.Name = "HealthCheckButton";
			this.HealthCheckButton.Size = new System.Drawing.Size(104, 27);
			this.HealthCheckButton.TabIndex = 50;
			this.HealthCheckButton.Text = "Health Check";
			this.HealthCheckButton.Click += new System.EventHandler(this.HealthCheckButton_Click);
			// 
			// pictureBox
			// 
			this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox.Image")));
			this.pictureBox.Location = new System.Drawing.Point(24, 28);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(168, 184);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox.TabIndex = 49;
			this.pictureBox.TabStop = false;
			// 
			// NameTxtb
			// 
			this.NameTxtb.Enabled = false;
			this.NameTxtb.Location = new System.Drawing.Point(316, 47);
			this.NameTxtb.Name = "NameTxtb";
			this.NameTxtb.Size = new System.Drawing.Size(171, 20);
			this.NameTxtb.TabIndex = 48;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(228, 20);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 18);
			this.label2.TabIndex = 47;
			this.label2.Text = "Device Type";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(228, 78);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(80, 18);
			this.label4.TabIndex = 47;
			this.label4.Text = "Service Object";
			// 
			// HWPathlabel
			// 
			this.HWPathlabel.Location = new System.Drawing.Point(228, 107);
			this.HWPathlabel.Name = "HWPathlabel";
			this.HWPathlabel.Size = new System.Drawing.Size(80, 19);
			this.HWPathlabel.TabIndex = 47;
			this.HWPathlabel.Text = "Hardware Path";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(228, 137);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(80, 18);
			this.label8.TabIndex = 47;
			this.label8.Text = "Baud Rate";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(228, 49);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(40, 19);
			this.label10.TabIndex = 47;
			this.label10.Text = "Name";
			// 
			// ParityCmb
			// 
			this.ParityCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ParityCmb.Enabled = false;
			this.ParityCmb.ItemHeight = 13;
			this.ParityCmb.Location = new System.Drawing.Point(316, 164);
			this.ParityCmb.Name = "ParityCmb";
			this.ParityCmb.Size = new System.Drawing.Size(171, 21);
			this.ParityCmb.TabIndex = 42;
			// 
			// dataGrid2
			// 
			this.dataGrid2.CaptionVisible = false;
			this.dataGrid2.DataMember = "Logical Names";
			this.dataGrid2.DataSource = this.deviceParaDataSet;
			this.dataGrid2.Enabled = false;
			this.dataGrid2.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid2.Location = new System.Drawing.Point(432, 65);
			this.dataGrid2.Name = "dataGrid2";
			this.dataGrid2.Size = new System.Drawing.Size(176, 184);
			this.dataGrid2.TabIndex = 49;
			this.dataGrid2.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																								  this.dataGridTableStyle3});
			this.dataGrid2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGrid2_MouseUp);
			// 
			// dataGridTableStyle3
			// 
			this.dataGridTableStyle3.DataGrid = this.dataGrid2;
			this.dataGridTableStyle3.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																												  this.dataGridTextBoxColumn3});
			this.dataGridTableStyle3.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridTableStyle3.MappingName = "Logical Names";
			this.dataGridTableStyle3.PreferredColumnWidth = 200;
			// 
			// dataGridTextBoxColumn3
			// 
			this.dataGridTextBoxColumn3.Format = "";
			this.dataGridTextBoxColumn3.FormatInfo = null;
			this.dataGridTextBoxColumn3.HeaderText = "Logical Names";
			this.dataGridTextBoxColumn3.MappingName = "Column1";
			this.dataGridTextBoxColumn3.Width = 137;
			// 
			// info
			// 
			this.info.Controls.Add(this.label3);
			this.info.Controls.Add(this.propertiesLabel);
			this.info.Controls.Add(this.logicalNamesLabel);
			this.info.Controls.Add(this.DeviceClassListBox);
			this.info.Controls.Add(this.PortListBox);
			this.info.Controls.Add(this.dataGrid1);
			this.info.Controls.Add(this.dataGrid2);
			this.info.Controls.Add(this.label5);
			this.info.Location = new System.Drawing.Point(16, 258);
			this.info.Name = "info";
			this.info.Size = new System.Drawing.Size(624, 268);
			this.info.TabIndex = 50;
			this.info.TabStop = false;
			this.info.Text = "Device Information";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(10, 28);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(72, 18);
			this.label5.TabIndex = 0;
			this.label5.Text = "Device Class";
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(286, 546);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(254, 18);
			this.progressBar.TabIndex = 51;
			// 
			// HardwarePathToolTip
			// 
			this.HardwarePathToolTip.ShowAlways = true;
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 465);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						 this.statusBarPanel2,
																						 this.statusBarPanel3,
																						 this.statusBarPanel4,
																						 this.statusBarPanel5});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(654, 26);
			this.statusBar.SizingGrip = false;
			this.statusBar.TabIndex = 52;
			// 
			// statusBarPanel2
			// 
			this.statusBarPanel2.Name = "statusBarPanel2";
			this.statusBarPanel2.Width = 222;
			// 
			// statusBarPanel3
			// 
			this.statusBarPanel3.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
			this.statusBarPanel3.Name = "statusBarPanel3";
			this.statusBarPanel3.Width = 60;
			// 
			// statusBarPanel4
			// 
			this.statusBarPanel4.Name = "statusBarPanel4";
			this.statusBarPanel4.Width = 260;
			// 
			// statusBarPanel5
			// 
			this.statusBarPanel5.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanel5.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
			this.statusBarPanel5.MinWidth = 0;
			this.statusBarPanel5.Name = "statusBarPanel5";
			this.statusBarPanel5.Text = "Caldanex Inc. (c) 2012";
			this.statusBarPanel5.Width = 116;
			// 
			// CharacterSetCmb
			// 
			this.CharacterSetCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CharacterSetCmb.Enabled = false;
			this.CharacterSetCmb.ItemHeight = 13;
			this.CharacterSetCmb.Location = new System.Drawing.Point(316, 196);
			this.CharacterSetCmb.Name = "CharacterSetCmb";
			this.CharacterSetCmb.Size = new System.Drawing.Size(171, 21);
			this.CharacterSetCmb.TabIndex = 52;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(228, 198);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(80, 19);
			this.label6.TabIndex = 51;
			this.label6.Text = "Character Set";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.ClientSize = new System.Drawing.Size(654, 491);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.info);
			this.Controls.Add(this.edit);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Caldanex Device Manager";
			this.Load += new System.EventHandler(this.MainForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.deviceParaDataSet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.status)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tasks)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Logo)).EndInit();
			this.edit.ResumeLayout(false);
			this.edit.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid2)).EndInit();
			this.info.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel5)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Application.Run blocks in the message loop until the form closes; Windows Forms
			// needs the single-threaded apartment requested by STAThread.
			Application.Run(new MainForm());
		}

		/// <summary>
		/// Event handler for Main form load which fills the device type list
		/// with the types of all installed service objects
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Runs once before the form appears: enumerates service objects over WMI and fills the
			// device-class combo with their distinct Type values, while a progress window is
			// shown.
			try
			{
				FormInitializing initializeForm = new FormInitializing();				
				initializeForm.Show();
				initializeForm.Update();
				initializeForm.resetProgress();
				initializeForm.addString("Welcome to Caldanex Device Manager");
				initializeForm.addString("Scanning for installed service objects...");
				initializeForm.addString("Please wait...");

				/*
				 * Get Installed Service Objects
				 */
				ManagementObjectSearcher searcher = 
					new ManagementObjectSearcher("root\\MicrosoftPointOfService" , "SELECT Type FROM ServiceObject");
				ManagementObjectCollection collection = searcher.Get();
				// The bar maximum is the number of ServiceObject rows, one increment per row,
				// including rows whose Type is already listed.
				initializeForm.maximum = collection.Count;
				foreach (ManagementObject obj in searcher.Get())
				{
					// Several service objects can share a Type, so only the first occurrence is
					// added; e.g. three printer service objects yield one PosPrinter entry.
					if(DeviceClassCmb.Items.Contains(obj["Type"])==false)
						DeviceClassCmb.Items.Add(obj["Type"]);
					initializeForm.IncrementPrograsBar();				
				}
				initializeForm.addString("Done");
				initializeForm.Close();
				
				//Now the UI and hence the control can be used
				statusBar.Panels[0].Text="Please select a device type";				
				// An empty tooltip registers the tooltip on the port list so PortListBox_MouseMove
				// can later change its text.
				HardwarePathToolTip.SetToolTip(this.PortListBox,"");
			}
			catch (ManagementException mgmtErr)
			{
				// Only ManagementException is handled here; other exceptions propagate out of
				// Load.
				MessageBox.Show(mgmtErr.Message,"WMI Exception",MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
		}

		#region statusBar delegate functions
		/// <summary>
		/// These helpers run on the UI thread through Invoke or BeginInvoke from workers.
		/// ProgressBar throws ArgumentOutOfRangeException when Value passes Maximum, so each worker
		/// sets the maximum to the number of increments it will make.
		/// </summary>
		private void SetPregressBarMax(int ProgressMaxValue)
		{
			this.progressBar.Maximum = ProgressMaxValue;
		}
		
		private void IncPregressBar()
		{
			this.progressBar.Value +=1;
		}
		
		private void SetPregress(int ProgValue)
		{
			this.progressBar.Value = ProgValue;
		}


		/// <summary>
		/// Delegate function used to add a service object name to the list
		/// </summary>
		/// <param name="SoName"></param>
		private void AddSoName(String SoName)
		{						
			// Each service object name is one step of the maximum set in GetDevicesOfType.
			progressBar.Value+=1;					
			SoNameCmb.Items.Add(SoName);
		}

		/// <summary>
		/// Delegate function used to add a device and its 'Hardware Path' to the lists
		/// </summary>
		/// <param name="Type"></param>
		/// <param name="Path"></param>
		private void AddTypeAndPath(String Type, String Path)
		{
			// Devices with an empty path are not listed but still count as a progress step, so the
			// bar ends at its maximum. Both lists grow together, keeping entry i of the service
			// object list paired with entry i of the path list, which later handlers index across.
			if(Path != "")
			{
				DeviceClassListBox.Items.Add(Type);
				PortListBox.Items.Add(Path);
			}			
			progressBar.Value+=1;
		}


		/// <summary>
		/// Panel 0 holds the message and panel 1 the task step such as "Task 2/2"; Update forces an
		/// immediate repaint instead of waiting for the next paint message.
		/// </summary>
		void SetStatus(byte Index, string Status)
		{
			statusBar.Panels[Index].Text = Status;
			statusBar.Update();
		}

		void SetStatusTest()
		{
			statusBar.Panels[1].Text = "Task Test";
			statusBar.Update();
		}

		#endregion

		/// <summary>
		/// Escapes single quotes in a value placed inside a WQL string literal
		/// </summary>
		string EscapeWqlValue(object value)
		{
			// Prefixes each single quote with a backslash so the value cannot end the quoted WQL
			// literal; e.g. it's becomes it\'s. A null value becomes an empty string through
			// Convert.ToString.
			return Convert.ToString(value).Replace("'","\\'");
		}

		//************This block is used to GetAllDevices*************
		#region GetAllDevices
		delegate void GetDeviceDelegate(string queryPara); //Delegate declaration
		delegate void GotDevicesDelegate(); //delegate to return to the caller
		/// <summary>
		/// Worker body run on a thread-pool thread. Every UI change goes through Invoke, which
		/// blocks until the UI thread has applied it, so the lists fill in query order; queryString
		/// is a WHERE clause shared by both queries.
		/// </summary>
		private void GetDevicesOfType(string queryString)
		{
			object[] objArray;

			//Creating two seperate search queries. First to populate the SO just for easy Creation Retreival
			//and the other to retreive the list of supported device classes and device path
			ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\MicrosoftPointOfService", "SELECT Name FROM ServiceObject " + queryString);										
			// The POSDevice query returns the SoName and Path of each registered device of the
			// class; they become the paired entries of the two list boxes.
			ManagementObjectSearcher searcher1 = new ManagementObjectSearcher("root\\MicrosoftPointOfService", "SELECT SoName, Path FROM POSDevice " + queryString);

			//Invoking the Control's Method to set Max Count and kick off ProgressBar
			//Adding both counts to accommodate for the ServiceObject.Name + Hardware path for EACH device
			objArray = new object[]{searcher.Get().Count+searcher1.Get().Count};
			// Example: 2 service objects and 3 devices give a maximum of 5, matching one increment
			// per service object in AddSoName and one per device in AddTypeAndPath.
			progressBar.Invoke(new ProgressMaxDelegate(SetPregressBarMax), objArray);

			foreach(ManagementObject obj in searcher.Get())
			{
				objArray = new object[]{(string)obj["Name"]};
				this.Invoke(new AddSoNamesDelegate(AddSoName), objArray);					
			}

			objArray = new object[]{(byte)0,"Populating device classes and ports"};
			statusBar.Invoke(new SetStatusDelegate(SetStatus), objArray);
			// Reusing the array is possible because Invoke is synchronous and the previous call
			// has already finished with it.
			objArray[0] = (byte)1;
			objArray[1] = "Task 2/2";
			statusBar.Invoke(new SetStatusDelegate(SetStatus), objArray);

			foreach(ManagementObject obj in searcher1.Get())
			{
				objArray = new object[]{(string)obj["SoName"],(string)obj["Path"]};
				this.Invoke(new AddTypeAndPathDelegate(AddTypeAndPath), objArray);
			}
			// GotDevices runs last on the UI thread to re-enable the form; if a query throws
			// first, GetDevicesDone handles the failure instead.
			this.Invoke(new GotDevicesDelegate(this.GotDevices));
			System.Diagnostics.Debug.WriteLine("Finishing worker thread");
		}

		/// <summary>
		/// Callback function to update UI once reading Thread finishes reading info
		/// </summary>
		void GotDevices()
		{
			// Returns the form to the state where only a service object can be chosen: Add and
			// Remove off, the service object combo on, and each field editor and both grids
			// disabled until RedrawUI or GotDeviceProps enables them.
			this.AddDeviceButton.Enabled = false;
			this.RemoveButton.Enabled = false;
			progressBar.Value = 0;
			statusBar.Panels[1].Text = "Done";
			this.AddDeviceButton.Text = "Add Device";
			this.SoNameCmb.Enabled = true;

			// The number of listed devices picks the message; e.g. none found for class PosPrinter
			// shows "No PosPrinters to be found".
			if(this.DeviceClassListBox.Items.Count > 0)
				statusBar.Panels[0].Text = "Found all "+this.DeviceClassCmb.Text+"s";
			else
				statusBar.Panels[0].Text = "No "+this.DeviceClassCmb.Text+"s to be found";				
			edit.Enabled = true;
			edit.Update();
			this.dataGrid1.Enabled = false;
			this.dataGrid2.Enabled = false;
			this.PortCmb.Enabled = false;
			this.BaudCmb.Enabled = false;
			this.ParityCmb.Enabled = false;
			this.NameTxtb.Enabled = false;
			this.CharacterSetCmb.Enabled = false;
			HWPathlabel.ForeColor = Color.Black;
			System.Diagnostics.Debug.WriteLine("UI Update done in UI");
		}

		/// <summary>
		/// Callback for async read of I/O
		/// </summary>
		/// <param name="ar"></param>
		void GetDevicesDone(IAsyncResult ar)
		{
			System.Diagnostics.Debug.WriteLine("In EndInvoke");
			// Runs on the pool thread when the worker ends. EndInvoke rethrows any exception from
			// GetDevicesOfType, so a failed WMI query surfaces here; the UI is then restored
			// through Invoke because this thread may not touch controls.
			GetDeviceDelegate caller = (GetDeviceDelegate)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
			try
			{
				caller.EndInvoke(ar);
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message,"Error While Refreshing Device List",MessageBoxButtons.OK,MessageBoxIcon.Hand);
				this.Invoke(new GotDevicesDelegate(this.GotDevices));
				this.Invoke(new SetStatusDelegate(SetStatus),new object[]{(byte)0,"Device list not refreshed"});
			}
		}

		void refreshDeviceList()
		{
			// Empties both lists, the service object combo and the cached properties and names
			// before querying, so entries of the previous class never mix with the new ones; the
			// query itself runs asynchronously and this method returns before the lists are
			// filled.
			try
			{
				//Clear both the countents of Device and POS combos
				DeviceClassListBox.Items.Clear();
				PortListBox.Items.Clear();
				SoNameCmb.Items.Clear();
				PropertiesHashTable.Clear();
				this.LogicalNamesAL.Clear();
			
				progressBar.Value = 0;
				statusBar.Panels[0].Text="Refreshing device list...";
				statusBar.Panels[1].Text = "Task 1/2";
				//Now fill in the combo and listboxes with associated entries
				String queryPara = "WHERE Type = '" + EscapeWqlValue(DeviceClassCmb.SelectedItem) + "'";
				// Example: class PosPrinter gives WHERE Type = 'PosPrinter', used for both the
				// ServiceObject and the POSDevice query.
				GetDeviceDelegate GetDeviceWorker = new GetDeviceDelegate(GetDevicesOfType);
				// The state argument is null because GetDevicesDone recovers the delegate from the
				// IAsyncResult itself.
				GetDeviceWorker.BeginInvoke(queryPara,new AsyncCallback(this.GetDevicesDone),null);
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message,"Error While Refreshing Device List",MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Event handler to refresh the SO and POSDevice lists
		/// when the device class is changed
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// </summary>
		private void cmbDeviceClass_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The edit group stays disabled until GotDevices enables it again, so no add or update
			// can start while the lists are being rebuilt.
			try
			{
				HealthCheckButton.Enabled = false;
				edit.Enabled = false;
				edit.Update();
				AddDeviceButton.Enabled = false;
				RemoveButton.Enabled = false;
				clearDisplay();
				statusBar.Panels[0].Text = "Searching for "+this.DeviceClassCmb.Text+"s...";
				refreshDeviceList();
			}
			catch(Exception error)
			{
				MessageBox.Show(error.Message,"Error While the Device is being Selected",MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}			
		}	
		#endregion
		
		void clearDisplay()
		{
			// Empties the editors and both tables but leaves PropertiesHashTable and
			// LogicalNamesAL untouched. Setting PortCmb to -1 raises its SelectedIndexChanged,
			// which ignores -1, so RedrawUI does not run from here.
			NameTxtb.Clear();
			NameTxtb.Update();
			deviceParaDataSet.Tables["Properties"].Clear();
			deviceParaDataSet.Tables["Logical Names"].Clear();
			dataGrid1.Update();
			dataGrid2.Update();
			propertiesLabel.Text = "Properties";
			logicalNamesLabel.Text = "Logical Names";
			PortCmb.SelectedIndex = -1;
			BaudCmb.SelectedIndex = -1;
			ParityCmb.SelectedIndex = -1;
			CharacterSetCmb.SelectedIndex = -1;
			HardwarePathToolTip.RemoveAll();
		}
		#region DeviceAdd
		delegate void AddDeviceDelegate(String QueryString);		
		/// <summary>
		/// Worker body for the add path, reading PropertiesHashTable, LogicalNamesAL and POSdevice
		/// as prepared by buttonAddDevice_Click. It calls AddDevice on the ServiceObject instance,
		/// then AddProperty and AddName on the new POSDevice instance, one WMI call per entry; a
		/// failure lands in the catch, which reports it and finishes with success false, while the
		/// calls that already succeeded stay in effect.
		/// </summary>
		void AddDevice(String QueryString)
		{
			try
			{
				ManagementBaseObject inParams,outParams;
				ManagementObject mObj;
				// QueryString is an object path such as ServiceObject.Name='Sample
				// SO',Type='PosPrinter' naming the service object that receives the new device.
				mObj = new ManagementObject("root\\MicrosoftPointOfService" , QueryString , null);
				inParams = mObj.GetMethodParameters("AddDevice");
				inParams["Path"] = POSdevice.Path;
				outParams = mObj.InvokeMethod("AddDevice", inParams, null);

				object[] objArry1 = {(byte)0,"Adding properties..."};				
				// BeginInvoke queues the status text without waiting, so the worker goes on while
				// the UI repaints.
				statusBar.BeginInvoke(new SetStatusDelegate(SetStatus),objArry1);
				objArry1 = new object[]{(byte)1,"Task 2/3"};
				statusBar.BeginInvoke(new SetStatusDelegate(SetStatus),objArry1);
				
				//Yield BackSlashes in the path with a backslash since we are passing it within a query string
				String queryPara = "POSDevice.Path='"+POSdevice.Path.Replace("\\","\\\\")+"',SoName='"+POSdevice.SOname+"',Type='"+POSdevice.Type+"'";
				// Example: path a\b appears as a\\b in the key. The key names the device created
				// by the AddDevice call above, so this must come after it.
				mObj = new ManagementObject("root\\MicrosoftPointOfService",queryPara,null);
				inParams = mObj.GetMethodParameters("AddProperty");
				// Each entry is one progress step: 2 grid rows plus Port, Name, BaudRate, Parity
				// and DefaultCodePage give 7 steps, and 1 logical name adds 1 more, exactly the
				// maximum 2 + 1 + 5 set by the click handler.
				foreach(string str in PropertiesHashTable.Keys)
				{
					inParams["Name"] = str;
					inParams["Value"] = (string)PropertiesHashTable[str];
					mObj.InvokeMethod("AddProperty", inParams, null);
					object[] objArry2 = new object[]{};
					progressBar.BeginInvoke(new ProgressIncDelegate(this.IncPregressBar),objArry2);
				}

				objArry1 = new object[]{(byte)0,"Adding logical names..."};
				statusBar.BeginInvoke(new SetStatusDelegate(SetStatus),objArry1);
				objArry1 = new object[]{(byte)1,"Task 3/3"};
				statusBar.BeginInvoke(new SetStatusDelegate(SetStatus),objArry1);

				inParams = mObj.GetMethodParameters("AddName");
				foreach(String str in this.LogicalNamesAL)
				{
					inParams["Name"] = str;
					mObj.InvokeMethod("AddName", inParams, null);
					object[] objArry2 = new object[]{};
					progressBar.BeginInvoke(new ProgressIncDelegate(this.IncPregressBar),objArry2);
				}

				objArry1 = new object[]{true};
				// Invoke waits for FinishUIAddDevice, so the lists show the new device by the time
				// the worker returns.
				this.Invoke(new FinishUIAddDeviceDelegate(FinishUIAddDevice),objArry1);
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message,"Error while adding a new device",MessageBoxButtons.OK,MessageBoxIcon.Hand);
				object[] objArry = new object[]{false};
				this.Invoke(new FinishUIAddDeviceDelegate(FinishUIAddDevice),objArry);		
			}
		}

		delegate void FinishUIAddDeviceDelegate(bool success);
		/// <summary>
		/// Runs on the UI thread, or directly from the click handler when setup fails. On success
		/// it appends the service object name and path to the two lists at the same index, keeping
		/// the pairing used by every selection handler.
		/// </summary>
		void FinishUIAddDevice(bool success)
		{
			this.progressBar.Value = 0;
			edit.Enabled = true;
			edit.Update();
			info.Enabled = true;
			info.Update();
			statusBar.Panels[1].Text = "Done";
			if(success) //add successful
			{				
				DeviceClassListBox.Items.Add(POSdevice.SOname);
				PortListBox.Items.Add(POSdevice.Path);
				statusBar.Panels[0].Text = "Device added";
			}
			else
			{
				statusBar.Panels[0].Text = "Device not added";
			}
		}

		void DeviceAddDone(IAsyncResult ar)
		{
			AddDeviceDelegate caller = (AddDeviceDelegate)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
			// EndInvoke completes the asynchronous call; AddDevice catches its own exceptions, so
			// nothing is expected to be rethrown here.
			caller.EndInvoke(ar);			
		}
	#endregion
		//***************This block is used to Update a device that is already added to the list***************
		#region DeviceUpdate
		delegate void UpdatePropsAndLogicalNamesDelegate(String QueryString);
		/// <summary>
		/// Worker body for the update path: applies the four change sets in POSdevice to the
		/// POSDevice instance in the order delete properties, delete names, add properties, add
		/// names, mirroring each change into PropertiesHashTable or LogicalNamesAL. Deletes come
		/// first because a changed value is expressed as a delete plus an add of the same name.
		/// </summary>
		void UpdatePropsAndLogicalNames(String QueryString)
		{
			try
			{
				ManagementObject mObj = new ManagementObject("root\\MicrosoftPointOfService" , QueryString , null);
				// Example: one changed property (1 delete, 1 add) and one new logical name give a
				// maximum of 3, one increment per WMI call.
				object[] objArry = {POSdevice.DeletedProps.Count + POSdevice.DeletedLogicalNames.Count + POSdevice.AddedProps.Count + POSdevice.AddedLogicalNames.Count};
				progressBar.Invoke(new ProgressMaxDelegate(this.SetPregressBarMax),objArry);
				objArry = new object[]{(byte)1,"Task 1/4"};
				statusBar.Invoke(new SetStatusDelegate(SetStatus),objArry);
				
				ManagementBaseObject inParams = mObj.GetMethodParameters("DeleteProperty");
				foreach(String str in POSdevice.DeletedProps.Keys)
				{										
					inParams["Name"] = str;					
					mObj.InvokeMethod("DeleteProperty", inParams, null);
					// Keeping the cache in step means a later update compares against the values
					// now stored through WMI.
					PropertiesHashTable.Remove(str);
					objArry = new object[]{};
					progressBar.Invoke(new ProgressIncDelegate(this.IncPregressBar),objArry);										
				}
				ManagementBaseObject inParams2 = mObj.GetMethodParameters("DeleteName");					
				foreach(String str in POSdevice.DeletedLogicalNames)
				{										
					inParams2["Name"] = str;
					mObj.InvokeMethod("DeleteName", inParams2, null);
					LogicalNamesAL.Remove(str);
					objArry = new object[]{};
					progressBar.Invoke(new ProgressIncDelegate(this.IncPregressBar),objArry);
					objArry = new object[]{(byte)1,"Task 2/4"};
					statusBar.BeginInvoke(new SetStatusDelegate(SetStatus),objArry);
				}

				ManagementBaseObject inParams3 = mObj.GetMethodParameters("AddProperty");
				foreach(String str in POSdevice.AddedProps.Keys)
				{					
					inParams3["Name"] = str;					
					inParams3["Value"] = (string)POSdevice.AddedProps[str];
					mObj.InvokeMethod("AddProperty", inParams3, null);						
					// Hashtable.Add throws ArgumentException if the name is still present, so a
					// changed property depends on its DeletedProps entry having removed it above.
					PropertiesHashTable.Add(str,POSdevice.AddedProps[str]);
					objArry = new object[]{};
					progressBar.Invoke(new ProgressIncDelegate(this.IncPregressBar),objArry);
					objArry = new object[]{(byte)1,"Task 3/4"};
					statusBar.BeginInvoke(new SetStatusDelegate(SetStatus),objArry);
				}
				ManagementBaseObject inParams4 = mObj.GetMethodParameters("AddName");
				foreach(String str in POSdevice.AddedLogicalNames)
				{					
					inParams4["Name"] = str;					
					mObj.InvokeMethod("AddName", inParams4, null);
					LogicalNamesAL.Add(str);
					objArry = new object[]{};
					progressBar.Invoke(new ProgressIncDelegate(this.IncPregressBar),objArry);
					objArry = new object[]{(byte)1,"Task 4/4"};
					statusBar.BeginInvoke(new SetStatusDelegate(SetStatus),objArry);
				}
			
				objArry = new object[]{true};
				this.Invoke(new FinishUIUpdateDeviceDelegate(FinishUIUpdateDevice),objArry);		
			}
			catch(Exception e)
			{
				// The failure is reported and FinishUIUpdateDevice(false) copies the backup taken
				// before the worker started over the configuration file.
				MessageBox.Show("Cannot update the device. Device may not be responding.\nError code : "+e.Message,"Error while updating device",MessageBoxButtons.OK,MessageBoxIcon.Hand);
				object[] objArry = new object[]{false};
				this.Invoke(new FinishUIUpdateDeviceDelegate(FinishUIUpdateDevice),objArry);		
			}
		}
		
		delegate void FinishUIUpdateDeviceDelegate(bool success);
		/// <summary>
		/// UI-thread finisher for the update path, also called directly from the click handler's
		/// catch. On failure the selected entry is dropped from both lists, the editors are cleared
		/// and Configuration.bak is copied over the configuration file; the backup is deleted in
		/// both cases. Configuration.bak is a relative path, so it resolves against the current
		/// working directory, as in the click handler.
		/// </summary>
		void FinishUIUpdateDevice(bool success)
		{
			this.progressBar.Value = 0;
			edit.Enabled = true;
			edit.Update();
			info.Enabled = true;
			info.Update();
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\POSfor.NET");
			string ConfigFile = (string) rk.GetValue("Configuration");
			rk.Close();
			if(success)
			{
				statusBar.Panels[0].Text = "Device updated";
			}
			else 
			{				
				// Both lists lose the same entry to stay paired; the -1 selection also makes the
				// reload in UpdatePropsAndLogicalNamesDone do nothing, because that handler needs
				// an index of 0 or more.
				DeviceClassListBox.Items.RemoveAt(DeviceClassListBox.SelectedIndex);
				DeviceClassListBox.SelectedIndex = -1;
				PortListBox.Items.Remove(PortListBox.SelectedItem);
				PortListBox.SelectedIndex = -1;
				this.clearDisplay();
				this.AddDeviceButton.Enabled = false;
				statusBar.Panels[0].Text = "Device not updated";
				File.Copy("Configuration.bak",ConfigFile,true);
			}
			File.Delete("Configuration.bak");
			statusBar.Panels[1].Text = "Done";
		}

		void UpdatePropsAndLogicalNamesDone(IAsyncResult ar)
		{
			UpdatePropsAndLogicalNamesDelegate caller = (UpdatePropsAndLogicalNamesDelegate)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
			caller.EndInvoke(ar);			
			// Re-runs the device-list selection handler on the UI thread with null arguments,
			// which the handler ignores; it reloads the device from WMI so the grids show what was
			// actually stored.
			this.Invoke(new EventHandler(listBoxDeviceClass_SelectedIndexChanged),new object[]{null,null});
		}

		/// <summary>
		/// Records a change for one of the values edited outside the grid. Example: Name stored as
		/// A and typed as B puts Name=A in DeletedProps and Name=B in AddedProps; an equal value
		/// records nothing; a name not yet stored is only added, and only when the new value is
		/// non-empty.
		/// </summary>
		void CheckSpecialPropChanges(String PropName, String NewPropValue)
		{
			// if it exists in the original hash table
			if(PropertiesHashTable.ContainsKey(PropName))
			{
				if((string)PropertiesHashTable[PropName] != NewPropValue)
				{
					POSdevice.DeletedProps.Add(PropName,(string)PropertiesHashTable[PropName]);
					POSdevice.AddedProps.Add(PropName,NewPropValue);
				}
			}
			else if(NewPropValue != "")
			{
				POSdevice.AddedProps.Add(PropName,NewPropValue);
			}
		}

		/// <summary>
		/// Event handler for Add Device button
		/// The function calls other functions in the same module the 
		/// appropriate case that the used chose to either add a new
		/// device or update an existing device
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// </summary>
		void buttonAddDevice_Click(object sender, System.EventArgs e)
		{
			// Disables both groups, then either compares the edits with the cached baseline
			// (update) or builds the full property and name sets (add), and hands the WMI work to
			// a worker; the matching finisher enables the groups again.
			try
			{
				edit.Enabled = false;
				edit.Update();
				info.Enabled = false;
				info.Update();
				this.progressBar.Value = 0;	
				// Configuration holds the path of the POS for .NET configuration file; it is read
				// first because the update branch backs it up and a failed update restores it.
				RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\POSfor.NET");
				string ConfigFileLoc = (string) rk.GetValue("Configuration");
				rk.Close();

				if(AddDeviceButton.Text == "Add Device")
					statusBar.Panels[0].Text = "Adding device...";
				else
					statusBar.Panels[0].Text = "Updating device...";

				// The caption is set to Update Device by listBoxDeviceClass_SelectedIndexChanged
				// and back to Add Device by GotDevices and cmbSoName_SelectedIndexChanged, so it
				// serves as the mode flag.
				if(AddDeviceButton.Text.ToString() == "Update Device")//update
				{
					try
					{
						// The backup is written before any WMI call so that a failed update can be
						// rolled back by FinishUIUpdateDevice.
						File.Copy(ConfigFileLoc,"Configuration.bak",true);
						// The object path names the existing POSDevice by path, service object
						// name and class; backslashes in the path are doubled as in AddDevice.
						String queryPara = "POSDevice.Path='"+PortListBox.SelectedItem.ToString().Replace("\\","\\\\")+"',SoName='"+SoNameCmb.SelectedItem+"',Type='"+DeviceClassCmb.SelectedItem+"'";
						// All four change sets are cleared so that nothing from a previous update
						// is applied again.
						POSdevice.DeletedProps.Clear();
						POSdevice.AddedProps.Clear();
						POSdevice.AddedLogicalNames.Clear();
						POSdevice.DeletedLogicalNames.Clear();
						
						CheckSpecialPropChanges("Name",NameTxtb.Text);					
						if(this.BaudCmb.SelectedIndex >= 0)
							CheckSpecialPropChanges("BaudRate",BaudCmb.SelectedItem.ToString());
						if(this.ParityCmb.SelectedIndex >= 0)
							CheckSpecialPropChanges("Parity",ParityCmb.SelectedItem.ToString());
						if(this.CharacterSetCmb.SelectedIndex >= 0)
						{
							// Example: character-set selection 2 is stored as the string 850.
							String val = CodePageIndex_to_Number(CharacterSetCmb.SelectedIndex).ToString();
							CheckSpecialPropChanges("DefaultCodePage",val);
						}
						// remaining props: check for deletion of props
						foreach(String str in PropertiesHashTable.Keys)
						{
							// A baseline property missing from the grid was deleted by the user;
							// Name, BaudRate and Parity are skipped because
							// CheckSpecialPropChanges has already handled them.
							if(str != "Name" && str != "BaudRate" && str != "Parity")
							{
								DataRow FindProp = deviceParaDataSet.Tables["Properties"].Rows.Find(str);
								if(FindProp == null) //whatever the property is, it is not added in the grid 
								{
									POSdevice.DeletedProps.Add(str,PropertiesHashTable[str]);
								}
							}
						}
						
						//MUST be after previous loop so that if prop value done, different
						//a susbequent delete-add may be catered to
						foreach(DataRow Row in deviceParaDataSet.Tables["Properties"].Rows)
						{
							// A grid name not in the baseline is new and only added; a known name
							// with a new value goes into both sets. Both sets are keyed by name,
							// so a name already queued by the steps above makes Add throw and
							// sends the whole update to the catch.
							String PropName = (string)Row["Property Name"];
							String PropValue = (string)Row["Property Value"];
							//get all remaining props, in all likelyhood all would be new 
							//-- modified props would have been eliminated by now
							if(this.PropertiesHashTable.ContainsKey(PropName))
							{
								if((string)this.PropertiesHashTable[PropName] != PropValue)
								{
									POSdevice.DeletedProps.Add(PropName,PropValue);
									POSdevice.AddedProps.Add(PropName,PropValue);
								}
							}
							else
							{
								POSdevice.AddedProps.Add(PropName,PropValue);
							}
						}
						// A baseline name no longer in the Logical Names table was removed by the
						// user; Rows.Find works because Column1 is that table's primary key.
						foreach(String str in LogicalNamesAL)
						{
							DataRow FindLN = deviceParaDataSet.Tables["Logical Names"].Rows.Find(str);
							if(FindLN == null)
							{
								POSdevice.DeletedLogicalNames.Add(str);
							}
						}
						// A grid name absent from the baseline is new, so a renamed entry shows up
						// as one deletion above and one addition here.
						foreach(DataRow Row in deviceParaDataSet.Tables["Logical Names"].Rows)
						{
							//First compare with the original one for deletion
							//Rows should only be ADDED HERE
							if(!this.LogicalNamesAL.Contains(Row["Column1"]))
							{
								POSdevice.AddedLogicalNames.Add((string)Row["Column1"]);							
							}
						}
						// have ZERO intentions to use method return values for logicalnames addition and deletion!
						UpdatePropsAndLogicalNamesDelegate UpdateDlg = new UpdatePropsAndLogicalNamesDelegate(this.UpdatePropsAndLogicalNames);
						// From here the worker owns the change sets; its callback reloads the
						// device once the WMI calls have ended.
						UpdateDlg.BeginInvoke(queryPara,new AsyncCallback(this.UpdatePropsAndLogicalNamesDone),null);
					}
					catch(Exception err)
					{
						MessageBox.Show(err.Message,"Error While Updating Device ",MessageBoxButtons.OK,MessageBoxIcon.Hand);
						// A failure before the worker starts still restores the backup if one was
						// written, then resets through the same finisher.
						if(File.Exists("Configuration.bak"))
							File.Copy("Configuration.bak",ConfigFileLoc,true);
						this.FinishUIUpdateDevice(false);
					}
				}
				else //add
				{
					try
					{
						statusBar.Panels[0].Text = "Adding device...";
						statusBar.Panels[1].Text = "Task 1/3";
						// One step per grid row plus 5 for Port and the four optional values; see
						// the worked example in AddDevice.
						progressBar.Maximum = deviceParaDataSet.Tables["Logical Names"].Rows.Count + deviceParaDataSet.Tables["Properties"].Rows.Count + 5;
						//Hash Table thats needed to pass on the properties to be set
						PropertiesHashTable.Clear();
						// The caches are rebuilt from the grid, so AddDevice writes exactly what
						// is shown plus the editor fields below.
						LogicalNamesAL.Clear();
						foreach(DataRow Row in deviceParaDataSet.Tables["Properties"].Rows)
						{
							// Hashtable.Add rejects duplicate keys. The grid's primary key already
							// keeps names unique, but a grid row named Port, Name, BaudRate,
							// Parity or DefaultCodePage collides with the additions below and ends
							// in the catch.
							PropertiesHashTable.Add((string)Row["Property Name"],(string)Row["Property Value"]);
						}

						foreach(DataRow Row in deviceParaDataSet.Tables["Logical Names"].Rows)
						{
							this.LogicalNamesAL.Add((string)Row["Column1"]);
						}
						
						// Unlike the update path, the add path addresses the ServiceObject, whose
						// AddDevice method creates the device.
						String queryPara = "ServiceObject.Name='"+SoNameCmb.SelectedItem.ToString()+"',Type='"+DeviceClassCmb.SelectedItem.ToString()+"'";
						// The path comes from the port combo, e.g. COM1, and is also stored as the
						// Port property below.
						POSdevice.Path = PortCmb.SelectedItem.ToString();
						
						POSdevice.SOname = SoNameCmb.SelectedItem.ToString();
						POSdevice.Type = DeviceClassCmb.SelectedItem.ToString();
						PropertiesHashTable.Add("Port",POSdevice.Path);

						//Optionally add these attributes if present
						if(NameTxtb.Text != "")
							PropertiesHashTable.Add("Name",NameTxtb.Text);
						if(this.BaudCmb.SelectedIndex >= 0)
						{
							PropertiesHashTable.Add("BaudRate",BaudCmb.SelectedItem.ToString());
						}
					
						if(this.ParityCmb.SelectedIndex >= 0)
						{
							PropertiesHashTable.Add("Parity",ParityCmb.SelectedItem.ToString());
						}

						if(this.CharacterSetCmb.SelectedIndex >= 0)
						{
							PropertiesHashTable.Add("DefaultCodePage",CodePageIndex_to_Number(CharacterSetCmb.SelectedIndex).ToString());
						}

						AddDeviceDelegate AddDlg = new AddDeviceDelegate(this.AddDevice);
						// The click returns at once; FinishUIAddDevice enables the groups again
						// when the worker ends.
						AddDlg.BeginInvoke(queryPara,new AsyncCallback(this.DeviceAddDone),null);
					}	
					catch(Exception err)
					{
						MessageBox.Show(err.Message,"Error while Adding a New Device",MessageBoxButtons.OK,MessageBoxIcon.Hand);
						// The finisher is called directly here because the handler is already on
						// the UI thread.
						this.FinishUIAddDevice(false);
					}
				}
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message,"Error while adding/updating device",MessageBoxButtons.OK,MessageBoxIcon.Hand);							
			}
		}		
		#endregion
		
		//***************This block is used to remove a device that is already added to the list

		#region REMOVE

		delegate void DeviceRemoveDelegate(String queryString);
		delegate void DeviceRemovedDelegate(bool success);

		/// <summary>
		/// Worker body that calls DeleteDevice on the ServiceObject named by queryString; the
		/// device path is read from PortCmb, which GotDeviceProps set to the selected list entry.
		/// Only ManagementException becomes a false result, and the finisher runs on the UI thread
		/// in both cases.
		/// </summary>
		void DeviceRemove(String queryString)
		{
			try
			{
				ManagementObject mObj = new ManagementObject("root\\MicrosoftPointOfService" , queryString , null);
				ManagementBaseObject inParams = mObj.GetMethodParameters("DeleteDevice");
				inParams["Path"] = this.PortCmb.SelectedItem;
				ManagementBaseObject outParams = mObj.InvokeMethod("DeleteDevice", inParams, null);
				object[] objArry = new object[]{true};
				this.Invoke(new DeviceRemovedDelegate(DeviceRemoved),objArry);
			}
			catch(ManagementException mgmtErr)
			{
				MessageBox.Show("An error occurred while trying to remove device "+mgmtErr.Message);		
				object[] objArry = new object[]{false};
				this.Invoke(new DeviceRemovedDelegate(DeviceRemoved),objArry);
			}
		}

		/// <summary>
		/// On success removes the selected entry from both lists at the same index and returns the
		/// form to the choose-a-service-object state; PropertiesHashTable and LogicalNamesAL are
		/// left unchanged.
		/// </summary>
		void DeviceRemoved(bool success)
		{
			this.edit.Enabled = true;
			edit.Update();
			info.Enabled = true;
			info.Update();
			if(success)
			{
				//Clear the POSDevice Controls
				this.clearDisplay();
				DeviceClassListBox.Items.RemoveAt(DeviceClassListBox.SelectedIndex);
				DeviceClassListBox.SelectedIndex = -1;
				PortListBox.Items.Remove(PortListBox.SelectedItem);
				this.NameTxtb.Enabled = false;
				this.PortCmb.Enabled = false;
				this.BaudCmb.Enabled = false;
				this.ParityCmb.Enabled = false;
				this.CharacterSetCmb.Enabled = false;
				this.AddDeviceButton.Enabled = false;
				this.RemoveButton.Enabled = false;
				this.SoNameCmb.SelectedIndex = -1;
				SoNameCmb.Enabled = true;
				statusBar.Panels[0].Text = "Device successfully removed";
			}
			else
				statusBar.Panels[0].Text = "Device not removed";
		}


		void DeviceRemoveDone(IAsyncResult ar)
		{
			DeviceRemoveDelegate caller = (DeviceRemoveDelegate)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
			// EndInvoke rethrows on this pool thread any exception DeviceRemove did not catch.
			caller.EndInvoke(ar);			
		}

		void buttonRemove_Click(object sender, System.EventArgs e)
		{
			try
			{
				edit.Enabled = false;
				edit.Update();
				info.Enabled = false;
				info.Update();
				// PortListBox is indexed with the other list's selection because the two are
				// index-paired; with no selection the index is -1, Items throws, and the catch
				// reports it before any worker starts.
				statusBar.Panels[0].Text = "Removing " + this.DeviceClassListBox.Text +" @ "+ this.PortListBox.Items[DeviceClassListBox.SelectedIndex] +"...";
			
				String queryPara = "ServiceObject.Name='"+SoNameCmb.SelectedItem.ToString()+"',Type='"+DeviceClassCmb.SelectedItem.ToString()+"'";
				DeviceRemoveDelegate DeviceRemovalWorker = new DeviceRemoveDelegate(this.DeviceRemove);
				DeviceRemovalWorker.BeginInvoke(queryPara,new AsyncCallback(this.DeviceRemoveDone),null);
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message,"Error while removing device",MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}
		}

		#endregion 
		
		#region AddLogicalNames
		delegate void AddLogicalNameDelegate(String LogicalName);
		/// <summary>
		/// UI-thread callback from GetDeviceProps, one call per WMI logical name. A duplicate name
		/// violates the table's primary key, so Rows.Add throws, the message is shown and the name
		/// is neither cached nor counted.
		/// </summary>
		private void AddLogicalName(String LogicalName)
		{
			try
			{
				DataRow RowToAdd = deviceParaDataSet.Tables["Logical Names"].NewRow();
				RowToAdd["Column1"] = LogicalName;
				deviceParaDataSet.Tables["Logical Names"].Rows.Add(RowToAdd);
				LogicalNamesAL.Add(LogicalName);
				// Each name is one step of the maximum set in GetDeviceProps.
				this.progressBar.Value += 1;
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message,"Error while retreiving logical names",MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}
		}
		#endregion

		#region AddProperties
		//Delegate function to be called by the background task so as to sued for operation on UI
		delegate void AddPropertyDelegate(String PropName,String PropValue);
		/// <summary>
		/// UI-thread callback from GetDeviceProps. BaudRate, Name, Parity and DefaultCodePage also
		/// set their editors; e.g. DefaultCodePage 866 selects index 10 of the character-set combo,
		/// and an unknown code page selects -1. Every property, special or not, then becomes a grid
		/// row and a PropertiesHashTable entry.
		/// </summary>
		private void AddProperty(String PropName,String PropValue)
		{
			try
			{
				// Need to add properties on the hashtable for the Update function
				if(PropName == "BaudRate")
				{
					this.BaudCmb.SelectedItem = PropValue;
				}
				else if(PropName == "Name")				
				{
					this.NameTxtb.Text = PropValue;
				}
				else if(PropName == "Parity")
				{
					this.ParityCmb.SelectedItem = PropValue;
				}

				else if(PropName == "DefaultCodePage")				
				{
					// Int32.Parse throws on non-numeric text; the catch then skips both the grid
					// row and the cache entry for this property.
					CharacterSetCmb.SelectedIndex = CodePageNumber_to_Index(Int32.Parse(PropValue));
				}
					
				DataRow RowToAdd = deviceParaDataSet.Tables["Properties"].NewRow();
				RowToAdd["Property Name"] = PropName;
				RowToAdd["Property Value"] = PropValue;
				// A duplicate name fails the table's primary key here, before the hashtable is
				// touched, so the grid and the cache stay consistent.
				deviceParaDataSet.Tables["Properties"].Rows.Add(RowToAdd);

				propertiesLabel.Text = "Properties (" + this.deviceParaDataSet.Tables["Properties"].Rows.Count + ")";
				PropertiesHashTable.Add(PropName,PropValue);
				this.progressBar.Value += 1;				
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message,"Error while retreiving properties",MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}
		}

		delegate void InitUIDelegate();
		/// <summary>
		/// Runs between loading names and loading properties, so the Properties table holds only
		/// the rows AddProperty is about to add.
		/// </summary>
		private void InitUI()
		{
			statusBar.Panels[1].Text = "Task 3/3";
			deviceParaDataSet.Tables["Properties"].Clear();
		}
		#endregion 

		//***************This block is used to Search & Get ALL Devices that are part of POS solution***************
		#region SearchActionsAndRefresh
		delegate void GetDevicePropsDelegate(String QueryString);
		delegate void GotDevicePropsDelegate(bool success);

		/// <summary>
		/// Worker body that loads one device: its POSDevice row into POSdevice, then its logical
		/// names, then its properties, each pushed through Invoke so the UI applies them in order.
		/// All three queries share the WHERE clause from GetFullQueryString.
		/// </summary>
		private void GetDeviceProps(String QueryString)
		{
			try
			{
				ManagementObjectSearcher searcherPOS;
				ManagementObjectSearcher searcherLoc;
				ManagementObjectSearcher searcherProps;
				ManagementObjectCollection collectionPOS ;
				ManagementObjectCollection collectionLoc;
				ManagementObjectCollection collectionProps;

				searcherPOS = new ManagementObjectSearcher("root\\MicrosoftPointOfService", "SELECT * FROM POSDevice "+QueryString);													
				searcherLoc = new ManagementObjectSearcher("root\\MicrosoftPointOfService", "SELECT Name FROM LogicalDevice "+QueryString);												
				searcherProps = new ManagementObjectSearcher("root\\MicrosoftPointOfService", "SELECT Name, Value FROM DeviceProperty "+QueryString);
				collectionPOS = searcherPOS.Get();
				collectionLoc = searcherLoc.Get();
				collectionProps = searcherProps.Get();
				// Example: 1 device row, 2 names and 4 properties give a maximum of 7, one
				// increment per row across the callbacks.
				object[] objArry = new object[]{collectionPOS.Count+collectionLoc.Count+collectionProps.Count};
				progressBar.Invoke(new ProgressMaxDelegate(this.SetPregressBarMax),objArry);

				// getting POSDevice info
				foreach(ManagementObject Obj in searcherPOS.Get())
				{
					// If the query matches several devices, the fields of the last one remain.
					POSdevice.IsPnP = (bool)Obj["IsPlugNPlay"];
					POSdevice.IsLegacy = (bool)Obj["IsLegacy"];
					POSdevice.IsEnabled = (bool)Obj["Enabled"];
					POSdevice.HardwareDescription = (string)Obj["HardwareDescription"];
					POSdevice.Path = (string)Obj["Path"];
					POSdevice.SOname = (string)Obj["SoName"];
					POSdevice.Type = (string)Obj["Type"];					
					object[] objArry1 = new object[]{};
					progressBar.Invoke(new ProgressIncDelegate(this.IncPregressBar),objArry1);
				}

				//get logical names
				//Provide an appropriate status to the user at this stage!				
				this.LogicalNamesAL.Clear();
				objArry = new object[]{(byte)1,"Task 2/3"};
				statusBar.Invoke(new SetStatusDelegate(SetStatus),objArry);
				foreach(ManagementObject Obj in searcherLoc.Get())
				{
					objArry = new object[]{(string)Obj["Name"]};
					this.Invoke(new AddLogicalNameDelegate(AddLogicalName),objArry);
				}
			
				// InitUI and the cache clear below both finish before the first AddProperty
				// because Invoke waits for the UI thread; leftover rows or keys would otherwise
				// make AddProperty's inserts fail.
				this.Invoke(new InitUIDelegate(InitUI));
				// get prop names from DeviceProperty
				this.PropertiesHashTable.Clear();
				foreach(ManagementObject Obj in searcherProps.Get())
				{
					objArry = new object[]{(string)Obj["Name"],(string)Obj["Value"]};
					this.Invoke(new AddPropertyDelegate(this.AddProperty),objArry);
				}

				objArry = new object[]{true};
				this.Invoke(new GotDevicePropsDelegate(this.GotDeviceProps),objArry);
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message,"Error while retreiving device info",MessageBoxButtons.OK,MessageBoxIcon.Hand);
				object[] objArry = new object[]{false};
				// GotDeviceProps runs even on failure so that the groups disabled by the selection
				// handler are enabled again.
				this.Invoke(new GotDevicePropsDelegate(this.GotDeviceProps),objArry);
			}
		}

		private void GotDeviceProps(bool success)
		{
			// Selecting the service object and port in the combos raises their
			// SelectedIndexChanged handlers, which run RedrawUI and set the picture, so the
			// editors end up matching the device's PnP flag.
			AddDeviceButton.Enabled = true;			
			// The device list holds service object names, so its selected text can be selected
			// directly in SoNameCmb.
			this.SoNameCmb.SelectedItem = this.DeviceClassListBox.SelectedItem.ToString();
			this.PortCmb.SelectedItem = this.PortListBox.SelectedItem.ToString();
			this.NameTxtb.Enabled = true; 
			// IF ANYTHING else needs to be enabled is when the OPOSName is actually yeilded
			// by the service objects!!  
			this.dataGrid1.Enabled = true;
			this.dataGrid2.Enabled = true;
			edit.Enabled = true;
			edit.Update();
			info.Enabled = true;
			info.Update();
			progressBar.Value = 0;
			statusBar.Panels[1].Text = "Done";
			if(success)
			{
				statusBar.Panels[0].Text = "Info retrieved from " + this.DeviceClassListBox.Text +" @ "+ this.PortListBox.Items[DeviceClassListBox.SelectedIndex];
			}
			else
				statusBar.Panels[0].Text = "Info not retrieved from " + this.DeviceClassListBox.Text +" @ "+ this.PortListBox.Items[DeviceClassListBox.SelectedIndex];
		}

		void GetDevicePropsDone(IAsyncResult ar)
		{
			System.Diagnostics.Debug.WriteLine("EndInvoke");
			GetDevicePropsDelegate caller = (GetDevicePropsDelegate)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
			caller.EndInvoke(ar);						
		}


		private void RefreshDeviceProperty()
		{
			try
			{
				statusBar.Panels[1].Text = "Task 1/3";
				progressBar.Value = 0;
				GetDevicePropsDelegate GetDevPropsDelegate = new GetDevicePropsDelegate(this.GetDeviceProps);
				// GetFullQueryString reads the list selections, so it is evaluated here on the UI
				// thread before the worker starts.
				GetDevPropsDelegate.BeginInvoke(GetFullQueryString(),new AsyncCallback(this.GetDevicePropsDone),null);
 			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message,"Error while refreshing properties",MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// EventHandler function that is triggered based on a SO device list Object selection change
		/// Retrieves the properties and logical names of the selected device
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// </summary>
		private void listBoxDeviceClass_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A selection switches the add button into update mode and starts the asynchronous
			// load; a cleared selection (-1) does nothing, which also makes the null-argument call
			// from UpdatePropsAndLogicalNamesDone do nothing after a failed update.
			if(DeviceClassListBox.SelectedIndex >= 0)
			{
				AddDeviceButton.Text = "Update Device";
				statusBar.Panels[1].Text = "";
				HealthCheckButton.Enabled = true;
				edit.Enabled = false;
				edit.Update();
				this.info.Enabled = false;
				this.info.Update();
				statusBar.Panels[0].Text = "Retrieving  info from " + this.DeviceClassListBox.Text +" @ "+ this.PortListBox.Items[DeviceClassListBox.SelectedIndex]+"...";
				
				progressBar.Value = 0;												
				clearDisplay();
				// Keeps the path list on the same index; PortListBox_SelectedIndexChanged writes
				// that same index back.
				PortListBox.SelectedIndex = DeviceClassListBox.SelectedIndex;
			
				RefreshDeviceProperty();								
			}
		}

		/// <summary>
		/// Used to get a full query string need tooccess WMI data
		/// </summary>
		/// <returns></returns>
		string GetFullQueryString()
		{
			// Builds the WHERE clause that picks one device by class, service object name and
			// path, e.g. WHERE Type = 'Msr' AND SoName = 'Sample SO' AND Path LIKE 'COM3'.
			String queryPara;
			// A path starting with \\?\ has its leading backslashes doubled for WQL, e.g. \\?\abc
			// becomes \\\\?\\abc. The character at position 41 is then replaced by _, which LIKE
			// matches against any single character; a result shorter than 42 characters makes
			// Remove throw ArgumentOutOfRangeException.
			if(PortListBox.SelectedItem.ToString().StartsWith(@"\\?\"))
			{
				queryPara = @"\\\\?\\" + PortListBox.SelectedItem.ToString().Remove(0,4);
				queryPara = queryPara.Remove(41,1);
				queryPara = queryPara.Insert(41,"_");
			}
			else
				queryPara = PortListBox.SelectedItem.ToString();

			// Each value passes through EscapeWqlValue, and the path is compared with LIKE so that
			// the _ wildcard above takes effect.
			queryPara = "WHERE Type = '" + EscapeWqlValue(DeviceClassCmb.SelectedItem) + "' AND SoName = '" + EscapeWqlValue(DeviceClassListBox.SelectedItem) + "' AND Path LIKE '" +EscapeWqlValue(queryPara)+"'";
			
			return queryPara;
		}

		/// <summary>
		/// Invoked based on SO name selection change
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// </summary>
		private void cmbSoName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// With no listed device selected the form is in add mode. The service object's flags
			// and path are copied into POSdevice so RedrawUI can enable the editors that fit a PnP
			// or non-PnP device.
			if(SoNameCmb.SelectedIndex >=0)
			{
				try
				{
					if(DeviceClassListBox.SelectedIndex == -1)
					{
						this.AddDeviceButton.Text = "Add Device";
					}
					ManagementObjectSearcher searcher = 
						new ManagementObjectSearcher("root\\MicrosoftPointOfService" , "SELECT * FROM ServiceObject  WHERE Name = '"+EscapeWqlValue(SoNameCmb.SelectedItem)+"'");
					foreach(ManagementObject obj in searcher.Get())
					{
						POSdevice.IsPnP = (bool)obj["IsPlugNPlay"];
						POSdevice.IsLegacy = (bool)obj["IsLegacy"];
						POSdevice.HardwareDescription = (string)obj["Description"];
						POSdevice.Path = (string)obj["Path"];
						POSdevice.SOname = (string)obj["Name"];
						POSdevice.Type = (string)obj["Type"];					
					}
					//invoke method to really set devices up! simultaneously position this!
					this.RedrawUI();

					System.Resources.ResourceManager myManager;
			try {
					// The image assembly is loaded from the application folder once; any failure
					// while loading it or reading its resources is rethrown as
					// ApplicationException and reported by the outer catch.
					if (imageAssembly == null)
					{
						imageAssembly = System.Reflection.Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"ImageResx.dll"));
						myManager = new System.Resources.ResourceManager("ImageResx.ImageResx",imageAssembly);
						imagePD302 = ((System.Drawing.Image)(myManager.GetObject("PD302")));
						imagePD2601 = ((System.Drawing.Image)(myManager.GetObject("PD2601")));
						imagePD2300UUSC = ((System.Drawing.Image)(myManager.GetObject("pd2300UUSC")));
						imageSD300 = ((System.Drawing.Image)(myManager.GetObject("SD300")));
						imagePP7000 = ((System.Drawing.Image)(myManager.GetObject("PP7000")));
						imageCR4200 = ((System.Drawing.Image)(myManager.GetObject("CR4200")));
						imageCR3100 = ((System.Drawing.Image)(myManager.GetObject("CR3100")));
						imagePP5200 = ((System.Drawing.Image)(myManager.GetObject("PP5200")));
						imageKB6600 = ((System.Drawing.Image)(myManager.GetObject("KB6600")));
						imageSP1200 = ((System.Drawing.Image)(myManager.GetObject("SP1200")));
					}
			}
			catch (Exception)
			{
				throw new System.ApplicationException("Unable to open the specified file [ImageResx.dll]", new System.ApplicationException());
			}

					// The name is normalized by two string replacements before matching; a name
					// that matches no case leaves the current picture in place.
					switch(SoNameCmb.SelectedItem.ToString().Replace("Posiflex","Caldanex").Replace("Printer Driven","Printer-Driven"))
					{
						case "PD302" :
							pictureBox.Image = imagePD302;
							break;
						case "PD2601" :							
							pictureBox.Image =imagePD2601;
							break;
						case "Caldanex USB Pole Display Series" :
							pictureBox.Image =imagePD2300UUSC;
							break;
						case "Caldanex USB MSR Series":
							pictureBox.Image =imageSD300;
							break;
						case "Caldanex PP7000 USB POS Printer" :
							pictureBox.Image =imagePP7000;
							break;
						case "Caldanex USB Cash Drawer Series":
							pictureBox.Image =imageCR4200;
							break;
						case "Caldanex Printer-Driven Cash Drawer Series":
							pictureBox.Image =imageCR3100;
							break;
						case"Caldanex PP5200 Parallel POS Printer":
							pictureBox.Image =imagePP5200;
							break;
						case"Caldanex KB6600 USB Pos Keyboard Series":
							pictureBox.Image =imageKB6600;
							break;
						case"Caldanex SP1200 Signature Capture Series":
							pictureBox.Image =imageSP1200;
							break;
					}
				}
				catch(Exception err)
				{
					MessageBox.Show(err.Message,"Error While SO Change",MessageBoxButtons.OK,MessageBoxIcon.Hand);
				}
			}
			else
			{
				return;
			}					
		}

		/// <summary>
		/// Invoked based on Port Value Selection
		/// <param name="sender"></param>
		/// <param name="e"></param>
		///</summary>
		private void cmbPort_SelectedIndexChanged(object sender, System.EventArgs e)
		{			
			// Re-evaluates the editors when a port is picked, e.g. turning the Hardware Path label
			// black and enabling Add once both a service object and a port are chosen; the -1 set
			// by clearDisplay is ignored.
			if(PortCmb.SelectedIndex != -1)
				RedrawUI();
			}
		#endregion 

		// Events used to determine modification of grid caption
		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			// Moving to another cell enables the shared Delete item again; typing disables it
			// until the current cell changes.
			RowDeleteContextMenu.MenuItems[0].Enabled = true;
		}

		private void dataGrid1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			RowDeleteContextMenu.MenuItems[0].Enabled = false;
		}

		private void dataGrid1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a right click on a row header opens the menu. The item is enabled only when the
			// current row is an existing row, so the new-row placeholder at index Count fails the
			// check; the caption set here tells menuItem2_Click which grid to act on.
			DataGrid.HitTestInfo Location = dataGrid1.HitTest(e.X,e.Y);
			if(e.Button == MouseButtons.Right && Location.Type == DataGrid.HitTestType.RowHeader)
			{			
				if(dataGrid1.CurrentRowIndex < this.deviceParaDataSet.Tables["Properties"].Rows.Count && dataGrid1.CurrentRowIndex >= 0)
					RowDeleteContextMenu.MenuItems[0].Enabled = true;
				else
					RowDeleteContextMenu.MenuItems[0].Enabled = false;

				Point P = new Point(e.X,e.Y);
				RowDeleteContextMenu.MenuItems[0].Text = "Delete property";
				RowDeleteContextMenu.Show(dataGrid1,P);
			}
		}
			
		private void propertyDelete_Click()
		{
			// The index check excludes the new-row placeholder at index Count, so only a stored
			// property row is removed.
			if(dataGrid1.CurrentRowIndex < this.deviceParaDataSet.Tables["Properties"].Rows.Count)
			{		
				deviceParaDataSet.Tables["Properties"].Rows.RemoveAt(dataGrid1.CurrentRowIndex);
			}		
		}

		private void dataGrid2_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DataGrid.HitTestInfo Location = dataGrid2.HitTest(e.X,e.Y);
			if(e.Button == MouseButtons.Right && Location.Type == DataGrid.HitTestType.RowHeader)
			{				
				if(dataGrid2.CurrentRowIndex < this.deviceParaDataSet.Tables["Logical Names"].Rows.Count  && dataGrid2.CurrentRowIndex >= 0)
					this.RowDeleteContextMenu.MenuItems[0].Enabled = true;
				else
					this.RowDeleteContextMenu.MenuItems[0].Enabled = false;
				Point P = new Point(e.X,e.Y);
				this.RowDeleteContextMenu.MenuItems[0].Text = "Delete logical name";
				this.RowDeleteContextMenu.Show(dataGrid2,P);
			}
		}

		private void logicalNameDelete_Click()
		{
			try
			{
				// As in propertyDelete_Click, the placeholder row is excluded; other RemoveAt
				// failures are reported by the catch.
				if(dataGrid2.CurrentRowIndex < this.deviceParaDataSet.Tables["Logical Names"].Rows.Count)
				{
					deviceParaDataSet.Tables["Logical Names"].Rows.RemoveAt(dataGrid2.CurrentRowIndex);
					this.dataGrid1.Update();
				}
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message,"Error while Deleting a Logical Name",MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			// One menu item serves both grids; the caption last set by a MouseUp handler decides
			// whether a property or a logical name is deleted.
			if(this.RowDeleteContextMenu.MenuItems[0].Text == "Delete property")
				this.propertyDelete_Click();
			else
				this.logicalNameDelete_Click();
		}

		void LogicalNameColumnChanging(Object sender,DataColumnChangeEventArgs args)
		{
			string temp = args.ProposedValue.ToString();
			temp = args.Row.ItemArray[0].ToString();
		}

		void LogicalNameColumnChanged(Object sender,DataColumnChangeEventArgs args)
		{
		}

		void LogicalNameRowChanged(Object sender,DataRowChangeEventArgs e)
		{
			// Only additions update the caption count, e.g. the third row added shows Logical
			// Names (3); edits leave the count unchanged.
			if(e.Action == DataRowAction.Add) //this gets called after typing _ANY_ value
			{				
				logicalNamesLabel.Text = "Logical Names (" + e.Row.Table.Rows.Count + ")";
			}
			else if(e.Action == DataRowAction.Change)
			{
				return;
			}			
			else if(e.Action == DataRowAction.Delete)
			{}
		}

		void LogicalNameRowDeleted(Object sender, DataRowChangeEventArgs e)
		{
			// Refreshes the caption count after a row leaves the table through Rows.RemoveAt.
			logicalNamesLabel.Text = "Logical Names (" + e.Row.Table.Rows.Count + ")";
		}

		void PropertyColumnChanging(Object sender,DataColumnChangeEventArgs args)		{
			string temp = args.ProposedValue.ToString();
			temp = args.Row.ItemArray[0].ToString();
			temp = args.Row.ItemArray[1].ToString();	
		}

		//Responds to only to value modification and not deletion of props
		void propertyRowChanged(object sender,System.Data.DataRowChangeEventArgs e)
		{

			// As in LogicalNameRowChanged, only Add updates the count in the Properties caption.
			if(e.Action == DataRowAction.Add) //this gets called after typing _ANY_ value
			{
				propertiesLabel.Text = "Properties (" + e.Row.Table.Rows.Count + ")";
			}
			else if(e.Action == DataRowAction.Change)
			{
				return;
			}
			else if(e.Action == DataRowAction.Delete)
			{

			}
		}

		//Responds only to deletions of props
		void propertyRowDeleted(object sender, System.Data.DataRowChangeEventArgs e)
		{
			propertiesLabel.Text = "Properties (" + e.Row.Table.Rows.Count + ")";
		}

		//***************This block is the main panel that enables/disables controls
		//all over the app depending on whether the device is PnP or not!!***************
		#region EnableDisableUI
		private void RedrawUI()
		{
			// Decides which editors are usable from POSdevice.IsPnP and the button caption. For a
			// PnP device port, parity and name stay locked and Remove is off; for a non-PnP device
			// everything is editable, Remove is on in update mode, and Add needs both a service
			// object and a port selected, which overrides the earlier enable.
			try
			{
				SoNameCmb.Enabled = false;
				if(POSdevice.IsPnP)
				{
					RemoveButton.Enabled = false;
					if(AddDeviceButton.Text == "Update Device")
						AddDeviceButton.Enabled = true;
					else
					{
						PortCmb.SelectedIndex = -1;
						AddDeviceButton.Enabled = false;
					}
					HWPathlabel.ForeColor = Color.Black;
					PortCmb.Enabled = false;												
					ParityCmb.Enabled = false;					
					// For PnP, baud rate is enabled only when a value was already loaded or for
					// one specific service object name; otherwise it keeps its previous state.
					if(BaudCmb.SelectedIndex >=0)
					{
						BaudCmb.Enabled = true;
					}
					else if(SoNameCmb.Text=="Caldanex PP8000 USB POS Printer")
					{			
						BaudCmb.Enabled = true;
					}
					// The character set applies only to the PosPrinter and LineDisplay classes.
					if(DeviceClassCmb.SelectedItem.ToString()=="PosPrinter"||DeviceClassCmb.SelectedItem.ToString()=="LineDisplay")
					{
						CharacterSetCmb.Enabled=true;
					}
					NameTxtb.Enabled = false;
				}
				else
				{
					// A red Hardware Path label shows that a port still has to be chosen.
					if(this.PortCmb.SelectedIndex ==-1)
						this.HWPathlabel.ForeColor = Color.Red;
					else
						this.HWPathlabel.ForeColor = Color.Black;
					this.AddDeviceButton.Enabled = true;
					if(this.AddDeviceButton.Text == "Update Device")
						this.RemoveButton.Enabled = true;
					this.PortCmb.Enabled = true;
					this.NameTxtb.Enabled = true;
					this.ParityCmb.Enabled = true;					
					this.BaudCmb.Enabled = true;
					if(DeviceClassCmb.SelectedItem.ToString()=="PosPrinter"||DeviceClassCmb.SelectedItem.ToString()=="LineDisplay")
					{
						CharacterSetCmb.Enabled=true;
					}
					if(this.SoNameCmb.SelectedIndex!=-1 && this.PortCmb.SelectedIndex !=-1)
						this.AddDeviceButton.Enabled = true;
					else
						this.AddDeviceButton.Enabled = false;															
				}			
				// Both grids become editable whichever branch ran.
				dataGrid1.Enabled = true;
				dataGrid2.Enabled = true;
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message,"Error While Checking Device Validity",MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}
		}
		
		private void PortListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Mirrors the selection to the service object list, whose handler does the loading.
			if(PortListBox.SelectedIndex >=0)
				DeviceClassListBox.SelectedIndex  = PortListBox.SelectedIndex; 
		}

		private void PortListBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The list is only 64 pixels wide, so the full path under the pointer is shown as a
			// tooltip; off any item the tooltip is removed.
			int UnderIndex = PortListBox.IndexFromPoint(e.X,e.Y);
			if(UnderIndex >=  0)
				this.HardwarePathToolTip.SetToolTip(this.PortListBox,(String)PortListBox.Items[UnderIndex]);
			else
				this.HardwarePathToolTip.RemoveAll();
		}
		#endregion
	
		private void HealthCheckButton_Click(object sender, System.EventArgs e)
		{
			// Runs synchronously on the UI thread: finds the POS for .NET device whose
			// HardwarePath equals the selected path, opens it, claims it for up to 5000 ms,
			// enables it, runs CheckHealth and shows CheckHealthText.
			PosExplorer posExplorer = new PosExplorer();
			PosCommon device = null;
			HealthCheckButton.Enabled = false;
			
			DeviceCollection deviceCollection =
				posExplorer.GetDevices(DeviceClassCmb.SelectedItem.ToString());

			try
			{
				// Look for the specified device
				foreach (DeviceInfo deviceInfo in deviceCollection)
				{					
					// If no device matches, device stays null and the Open call below throws
					// NullReferenceException, which the catch reports as Device not present.
					if (deviceInfo.HardwarePath == PortListBox.SelectedItem.ToString())
					{
						device = (PosCommon)posExplorer.CreateInstance(deviceInfo);					
						break;
					}
				}

				statusBar.Panels[0].Text = "Opening device...";
				device.Open();
				try
				{
					statusBar.Panels[0].Text = "Claiming device...";
					// A failed claim is only shown; the health check continues.
					device.Claim(5000);
				}
				catch(Exception err)
				{
					MessageBox.Show(err.Message, "Exception while claiming");
				}
				device.DeviceEnabled = true;
				statusBar.Panels[0].Text = "Checking device health...";
				// External level for LineDisplay, PosPrinter and CashDrawer, Internal for Msr,
				// PosKeyboard and SignatureCapture; any other class skips CheckHealth and shows
				// whatever CheckHealthText holds.
				switch(DeviceClassCmb.SelectedItem.ToString())
				{
					case "LineDisplay":
						device.CheckHealth(HealthCheckLevel.External);
						break;
					case "PosPrinter":
						device.CheckHealth(HealthCheckLevel.External);
						break;
					case "Msr":						
						device.CheckHealth(HealthCheckLevel.Internal);
						break;
					case "CashDrawer":
						device.CheckHealth(HealthCheckLevel.External);
						break;
					case "PosKeyboard":				
						device.CheckHealth(HealthCheckLevel.Internal);
						break;
					case "SignatureCapture":
						device.CheckHealth(HealthCheckLevel.Internal);
						break;
				}

				//It is the app's responsibility to display appropriate messages to user beforehand!!!	
				MessageBox.Show(device.CheckHealthText, "Health Check Result", MessageBoxButtons.OK, MessageBoxIcon.Information);						
				device.Release();
				device.Close();
				HealthCheckButton.Enabled = true;
				statusBar.Panels[0].Text = "Done";
			}
			catch(Exception err)
			{
				// POS errors are shown with their ErrorCode and ErrorCodeExtended.
				if(err is PosControlException)
				{
					PosControlException poserr = (PosControlException)err;
					MessageBox.Show( "POSControlException ErrorCode :" + poserr.ErrorCode.ToString()
						+ " ExtendedErrorCode :" + poserr.ErrorCodeExtended.ToString()
						+ " occurred: " + poserr.Message, "Error While Checking Health");
				}
				else
				{
					// The null-device case is recognized by the exception's message text.
					if(err.Message.Equals("Object reference not set to an instance of an object."))
						MessageBox.Show("Device not present", "Error While Checking Health", 
							MessageBoxButtons.OK,MessageBoxIcon.Hand);
					else
						MessageBox.Show(err.Message, "Error While Checking Health", MessageBoxButtons.OK,
							MessageBoxIcon.Hand);
				}
				statusBar.Panels[0].Text = "Check health failed!!";
			}
			finally
			{
				// Runs after success and failure alike: a device still open is closed and the
				// button is enabled again.
				if(device != null && device.State != ControlState.Closed)
					device.Close();
				HealthCheckButton.Enabled = true;
			}
		}

		private int CodePageIndex_to_Number(int index)
		{
			int codepage;
			// Maps the character-set combo's current selection to a code page in the order of the
			// list built in the constructor, e.g. selection 3 gives 852; any other selection
			// clears the combo and returns -1.
			switch(CharacterSetCmb.SelectedIndex)
			{
				case 0:  codepage = 437;   break;
				case 1:  codepage = 737;   break;
				case 2:  codepage = 850;   break;
				case 3:  codepage = 852;   break;
				case 4:  codepage = 855;   break;
				case 5:  codepage = 857;   break;
				case 6:  codepage = 858;   break;
				case 7:  codepage = 860;   break;
				case 8:  codepage = 863;   break;
				case 9:  codepage = 865;   break;
				case 10: codepage = 866;   break;
				case 11: codepage = 932;   break;
				case 12: codepage = 949;   break;
				case 13: codepage = 1251;  break;
				case 14: codepage = 1253;  break;
				case 15: codepage = 1254;  break;
				case 16: codepage = 1256;  break;
				case 17: codepage = 1257;  break;
				default : CharacterSetCmb.SelectedIndex=-1;
					return -1;
			}
			return codepage;
		}

		private int CodePageNumber_to_Index(int CodePage)
		{
			int index;
			// Inverse of CodePageIndex_to_Number, e.g. 1251 gives 13; a code page not in the list
			// gives -1, which clears the combo when assigned to SelectedIndex.
			switch(CodePage)
			{
				case 437:   index=0; break;
				case 737:   index=1; break;
				case 850:   index=2; break;
				case 852:   index=3; break;
				case 855:   index=4; break;
				case 857:   index=5; break;
				case 858:   index=6; break;
				case 860:   index=7; break;
				case 863:   index=8; break;
				case 865:   index=9; break;
				case 866:   index=10;break;
				case 932:   index=11;break;
				case 949:   index=12;break;
				case 1251:  index=13;break;
				case 1253:  index=14;break;
				case 1254:  index=15;break;
				case 1256:  index=16;break;
				case 1257:  index=17;break;
				default : index=-1;
				break;
			}
			return index;
		}
	}
}
