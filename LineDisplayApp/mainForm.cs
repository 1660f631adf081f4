/*
 * Windows Forms test panel that drives line display devices through the Microsoft.PointOfService
 * library. On load, a PosExplorer lists line displays and keeps those whose hardware ID contains a
 * fixed vendor-ID substring, showing them in a tree; the explorer's device added and removed
 * events rebuild that tree. Open turns the selected node's DeviceInfo into the shared
 * selectedLineDisplay, which every later handler uses, and starts a timer that polls its status
 * into read-only boxes. Buttons are enabled step by step so the order Open, Claim, then Device
 * Enabled is followed. Text, window, marquee, glyph, code page and DirectIO controls forward their
 * values to the device, and each call shows any exception in a message box.
 */
#pragma warning disable 1591

namespace LineDisplayApp
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Microsoft.PointOfService;

    public class mainForm : System.Windows.Forms.Form
    {
		#region Declaration part

		/// <summary>
		/// Created once in mainForm_Load; it enumerates devices, raises the hot-plug events and
		/// creates device instances from DeviceInfo entries.
		/// </summary>
		private PosExplorer                     posExpl;
		/// <summary>
		/// Result of the latest GetDevices call, replaced on every PopulateDeviceTree run.
		/// </summary>
		private DeviceCollection                posDevicesInfo;
		/// <summary>
		/// Device opened by btnOpen_Click; every later handler reads or writes it, and it keeps
		/// referring to the last opened device even after Close or a tree rebuild.
		/// </summary>
		private LineDisplay                     selectedLineDisplay;
		private System.Windows.Forms.Button     btnOpen;
		private System.Windows.Forms.Button     btnClaim;
		private System.Windows.Forms.Button     btnRelease;
		private System.Windows.Forms.Button     btnClose;
		private System.Windows.Forms.CheckBox   chkDeviceEnabled;
		private System.Windows.Forms.TextBox    txtState;
		private System.Windows.Forms.Label      lblState;
		private System.Windows.Forms.Label      lblSvcObjDesc;
		private System.Windows.Forms.TextBox    txtSvcObjDesc;
		private System.Windows.Forms.Label      lblSvcObjVer;
		private System.Windows.Forms.TextBox    txtSvcObjVer;
		private System.Windows.Forms.Label      lblDeviceDesc;
		private System.Windows.Forms.TextBox    txtDeviceDesc;
		private System.Windows.Forms.Label      lblDeviceName;
		private System.Windows.Forms.TextBox    txtDeviceName;
		private System.Windows.Forms.Button     btnCheckHealth;
		private System.Windows.Forms.Button     btnStatistics;
		/// <summary>
		/// Ticks every 200 ms while a device is open, so the status boxes follow state and claim
		/// changes made elsewhere.
		/// </summary>
		private System.Windows.Forms.Timer      tmrDataRefresh;
		private System.Windows.Forms.Button     btnProperties;
		private System.Windows.Forms.Button     btnDisplayText;
		private System.Windows.Forms.TextBox    txtDisplayText;
		private System.Windows.Forms.ComboBox   comBoxDisplayText;
		private System.Windows.Forms.Button     btnClearText;
		private System.Windows.Forms.Label      lblX;
		private System.Windows.Forms.TextBox    txtX;
		private System.Windows.Forms.Label      lblY;
		private System.Windows.Forms.TextBox    txtY;
		private System.Windows.Forms.Label      lblICW;
		private System.Windows.Forms.TextBox    txtICW;
		private System.Windows.Forms.Label      lblBR;
		private System.Windows.Forms.TextBox    txtBR;
		private System.Windows.Forms.Button     btnScrollText;
		private System.Windows.Forms.Button     btnCreateWindow;
		private System.Windows.Forms.TextBox    txtUnit;
		private System.Windows.Forms.Label      label1;
		private System.Windows.Forms.TextBox    txtviewportRow;
		private System.Windows.Forms.TextBox    txtViewportColumn;
		private System.Windows.Forms.TextBox    txtViewportHeight;
		private System.Windows.Forms.TextBox    txtViewportWidth;
		private System.Windows.Forms.TextBox    txtWindowHeight;
		private System.Windows.Forms.TextBox    txtWindowWidth;
		private System.Windows.Forms.Button     btnReadCharAtCursor;
		private System.Windows.Forms.Button     btnRefreshWindow;
		private System.Windows.Forms.Label      lblMarqueeType;
		private System.Windows.Forms.Label      lblUWait;
		private System.Windows.Forms.TextBox    txtUWait;
		private System.Windows.Forms.TextBox    txtRWait;
		private System.Windows.Forms.Label      lblRWait;
		private System.Windows.Forms.Button     btnDirectIO;
		private System.Windows.Forms.Button     btnDestroyWindow;
		private System.Windows.Forms.Label      lblDirection;
		private System.Windows.Forms.ComboBox   comBoxDirection;
		private System.Windows.Forms.Button     btnDefineGlyph;
		private System.Windows.Forms.ComboBox   comBoxCreateWindow;
		private System.Windows.Forms.Button     btnDisplayTextAt;
		private System.Windows.Forms.Label      lblCheckHealthText;
		private System.Windows.Forms.TextBox    txtCheckHealthText;
		private System.Windows.Forms.Label      lblDisplayTextMode;
		private System.Windows.Forms.Label      lblBlinkRate;
		private System.Windows.Forms.TextBox    txtBlinkRate;
		private System.Windows.Forms.GroupBox   groupDisplayProperties;
		private System.Windows.Forms.GroupBox   groupWindowProperties;
		private System.Windows.Forms.Label      lblLocation;
		private System.Windows.Forms.Label      lblViewPortsize;
		private System.Windows.Forms.Label      lblWindowSize;
		private System.Windows.Forms.Label      lblCurrentWindow;
		private System.Windows.Forms.Label      lblOutCharacter;
		private System.Windows.Forms.TextBox    txtOutCharacter;
		private System.Windows.Forms.Label      lblMarqueeFormat;
		private System.Windows.Forms.GroupBox   groupDirectIO;
		private System.Windows.Forms.ComboBox   comboDirectIOCommand;
		private System.Windows.Forms.TextBox    txtParam1;
		private System.Windows.Forms.Label      lblDirectIOCommand;
		private System.Windows.Forms.TextBox    txtParam2;
		private System.Windows.Forms.Label      lblParam1;
		private System.Windows.Forms.Label      lblParameter2;
		private System.Windows.Forms.GroupBox   groupGlyph;
		private System.Windows.Forms.TextBox    txtGlyphCode;
		private System.Windows.Forms.Label      lblGlyphCode;
		private System.Windows.Forms.ComboBox   comBoxMarqueeType;
		private System.Windows.Forms.ComboBox   comBoxMarqueeFormat;
		/// <summary>
		/// Glyph editor grid named GlyphChkBox&lt;row&gt;_&lt;column&gt;: 7 rows laid out top to
		/// bottom and 5 columns left to right, read in btnDefineGlyph_Click.
		/// </summary>
		private System.Windows.Forms.CheckBox   GlyphChkBox7_5;
		private System.Windows.Forms.CheckBox   GlyphChkBox7_4;
		private System.Windows.Forms.CheckBox   GlyphChkBox7_3;
		private System.Windows.Forms.CheckBox   GlyphChkBox7_2;
		private System.Windows.Forms.CheckBox   GlyphChkBox7_1;
		private System.Windows.Forms.CheckBox   GlyphChkBox6_5;
		private System.Windows.Forms.CheckBox   GlyphChkBox6_4;
		private System.Windows.Forms.CheckBox   GlyphChkBox6_3;
		private System.Windows.Forms.CheckBox   GlyphChkBox6_2;
		private System.Windows.Forms.CheckBox   GlyphChkBox6_1;
		private System.Windows.Forms.CheckBox   GlyphChkBox5_5;
		private System.Windows.Forms.CheckBox   GlyphChkBox5_4;
		private System.Windows.Forms.CheckBox   GlyphChkBox5_3;
		private System.Windows.Forms.CheckBox   GlyphChkBox5_2;
		private System.Windows.Forms.CheckBox   GlyphChkBox5_1;
		private System.Windows.Forms.CheckBox   GlyphChkBox4_5;
		private System.Windows.Forms.CheckBox   GlyphChkBox4_4;
		private System.Windows.Forms.CheckBox   GlyphChkBox4_3;
		private System.Windows.Forms.CheckBox   GlyphChkBox4_2;
		private System.Windows.Forms.CheckBox   GlyphChkBox4_1;
		private System.Windows.Forms.CheckBox   GlyphChkBox3_5;
		private System.Windows.Forms.CheckBox   GlyphChkBox3_4;
		private System.Windows.Forms.CheckBox   GlyphChkBox3_3;
		private System.Windows.Forms.CheckBox   GlyphChkBox3_2;
		private System.Windows.Forms.CheckBox   GlyphChkBox3_1;
		private System.Windows.Forms.CheckBox   GlyphChkBox2_5;
		private System.Windows.Forms.CheckBox   GlyphChkBox2_4;
		private System.Windows.Forms.CheckBox   GlyphChkBox2_3;
		private System.Windows.Forms.CheckBox   GlyphChkBox2_2;
		private System.Windows.Forms.CheckBox   GlyphChkBox2_1;
		private System.Windows.Forms.CheckBox   GlyphChkBox1_5;
		private System.Windows.Forms.CheckBox   GlyphChkBox1_4;
		private System.Windows.Forms.CheckBox   GlyphChkBox1_3;
		private System.Windows.Forms.CheckBox   GlyphChkBox1_2;
		private System.Windows.Forms.CheckBox   GlyphChkBox1_1;
		private System.Windows.Forms.TextBox    txtClaim;
		private System.Windows.Forms.Label      lblClaim;
		private System.Windows.Forms.TreeView   trvLineDisplay;
		private System.Windows.Forms.Label      lblLineDisplayList;
		private System.Windows.Forms.ComboBox   comCharList;

		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components;


		#endregion Declaration part
        #region Constructor, Destructor

        /// <summary>
        /// Only builds the controls; the device work starts in mainForm_Load.
        /// </summary>
        public mainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the designer container, which owns the refresh timer, before the base form
        /// disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mainForm));
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnClaim = new System.Windows.Forms.Button();
            this.btnRelease = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.trvLineDisplay = new System.Windows.Forms.TreeView();
            this.lblLineDisplayList = new System.Windows.Forms.Label();
            this.chkDeviceEnabled = new System.Windows.Forms.CheckBox();
            this.txtState = new System.Windows.Forms.TextBox();
            this.lblState = new System.Windows.Forms.Label();
            this.lblSvcObjDesc = new System.Windows.Forms.Label();
            this.txtSvcObjDesc = new System.Windows.Forms.TextBox();
            this.lblSvcObjVer = new System.Windows.Forms.Label();
            this.txtSvcObjVer = new System.Windows.Forms.TextBox();
            this.lblDeviceDesc = new System.Windows.Forms.Label();
            this.txtDeviceDesc = new System.Windows.Forms.TextBox();
            this.lblDeviceName = new System.Windows.Forms.Label();
            this.txtDeviceName = new System.Windows.Forms.TextBox();
            this.btnCheckHealth = new System.Windows.Forms.Button();
            this.btnStatistics = new System.Windows.Forms.Button();
            this.tmrDataRefresh = new System.Windows.Forms.Timer(this.components);
            this.btnProperties = new System.Windows.Forms.Button();
            this.btnDisplayText = new System.Windows.Forms.Button();
            this.txtDisplayText = new System.Windows.Forms.TextBox();
            this.comBoxDisplayText = new System.Windows.Forms.ComboBox();
            this.btnClearText = new System.Windows.Forms.Button();
            this.lblX = new System.Windows.Forms.Label();
            this.txtX = new System.Windows.Forms.TextBox();
            this.lblY = new System.Windows.Forms.Label();
            this.txtY = new System.Windows.Forms.TextBox();
            this.lblICW = new System.Windows.Forms.Label();
            this.txtICW = new System.Windows.Forms.TextBox();
            this.lblBR = new System.Windows.Forms.Label();
            this.txtBR = new System.Windows.Forms.TextBox();
            this.btnScrollText = new System.Windows.Forms.Button();
            this.btnCreateWindow = new System.Windows.Forms.Button();
            this.btnDestroyWindow = new System.Windows.Forms.Button();
            this.txtUnit = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtviewportRow = new System.Windows.Forms.TextBox();
            this.txtViewportColumn = new System.Windows.Forms.TextBox();
            this.txtViewportHeight = new System.Windows.Forms.TextBox();
            this.txtViewportWidth = new System.Windows.Forms.TextBox();
            this.txtWindowHeight = new System.Windows.Forms.TextBox();
            this.txtWindowWidth = new System.Windows.Forms.TextBox();
            this.btnReadCharAtCursor = new System.Windows.Forms.Button();
            this.btnRefreshWindow = new System.Windows.Forms.Button();
            this.comBoxCreateWindow = new System.Windows.Forms.ComboBox();
            this.lblMarqueeType = new System.Windows.Forms.Label();
            this.comBoxMarqueeType = new System.Windows.Forms.ComboBox();
            this.comBoxMarqueeFormat = new System.Windows.Forms.ComboBox();
            this.lblUWait = new System.Windows.Forms.Label();
            this.txtUWait = new System.Windows.Forms.TextBox();
            this.txtRWait = new System.Windows.Forms.TextBox();
            this.lblRWait = new System.Windows.Forms.Label();
            this.btnDirectIO = new System.Windows.Forms.Button();
            this.lblDirection = new System.Windows.Forms.Label();
            this.comBoxDirection = new System.Windows.Forms.ComboBox();
            this.btnDefineGlyph = new System.Windows.Forms.Button();
            this.lblCheckHealthText = new System.Windows.Forms.Label();
            this.txtCheckHealthText = new System.Windows.Forms.TextBox();
            this.btnDisplayTextAt = new System.Windows.Forms.Button();
            this.lblDisplayTextMode = new System.Windows.Forms.Label();
            this.lblBlinkRate = new System.Windows.Forms.Label();
            this.txtBlinkRate = new System.Windows.Forms.TextBox();
            this.groupDisplayProperties = new System.Windows.Forms.GroupBox();
            this.txtOutCharacter = new System.Windows.Forms.TextBox();
            this.lblOutCharacter = new System.Windows.Forms.Label();
            this.groupWindowProperties = new System.Windows.Forms.GroupBox();
            this.lblCurrentWindow = new System.Windows.Forms.Label();
            this.lblWindowSize = new System.Windows.Forms.Label();
            this.lblViewPortsize = new System.Windows.Forms.Label();
            this.lblLocation = new System.Windows.Forms.Label();
            this.lblMarqueeFormat = new System.Windows.Forms.Label();
            this.groupDirectIO = new System.Windows.Forms.GroupBox();
            this.lblParameter2 = new System.Windows.Forms.Label();
            this.lblParam1 = new System.Windows.Forms.Label();
            this.txtParam2 = new System.Windows.Forms.TextBox();
            this.lblDirectIOCommand = new System.Windows.Forms.Label();
            this.txtParam1 = new System.Windows.Forms.TextBox();
            this.comboDirectIOCommand = new System.Windows.Forms.ComboBox();
            this.groupGlyph = new System.Windows.Forms.GroupBox();
            this.lblGlyphCode = new System.Windows.Forms.Label();
            this.txtGlyphCode = new System.Windows.Forms.TextBox();
            this.GlyphChkBox7_5 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox7_4 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox7_3 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox7_2 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox7_1 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox6_5 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox6_4 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox6_3 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox6_2 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox6_1 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox5_5 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox5_4 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox5_3 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox5_2 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox5_1 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox4_5 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox4_4 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox4_3 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox4_2 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox4_1 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox3_5 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox3_4 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox3_3 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox3_2 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox3_1 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox2_5 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox2_4 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox2_3 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox2_2 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox2_1 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox1_5 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox1_4 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox1_3 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox1_2 = new System.Windows.Forms.CheckBox();
            this.GlyphChkBox1_1 = new System.Windows.Forms.CheckBox();
            this.txtClaim = new System.Windows.Forms.TextBox();
            this.lblClaim = new System.Windows.Forms.Label();
            this.comCharList = new System.Windows.Forms.ComboBox();
            this.groupDisplayProperties.SuspendLayout();
            this.groupWindowProperties.SuspendLayout();
            this.groupDirectIO.SuspendLayout();
            this.groupGlyph.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOpen
            // 
            this.btnOpen.Enabled = false;
            this.btnOpen.Location = new System.Drawing.Point(120, 9);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(80, 27);
            this.btnOpen.TabIndex = 0;
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnClaim
            // 
            this.btnClaim.Enabled = false;
            this.btnClaim.Location = new System.Drawing.Point(208, 9);
            this.btnClaim.Name = "btnClaim";
            this.btnClaim.Size = new System.Drawing.Size(80, 27);
            this.btnClaim.TabIndex = 1;
            this.btnClaim.Text = "Claim";
            this.btnClaim.Click += new System.EventHandler(this.btnClaim_Click);
            // 
            // btnRelease
            // 
            this.btnRelease.Enabled = false;
            this.btnRelease.Location = new System.Drawing.Point(120, 46);
            this.btnRelease.Name = "btnRelease";
            this.btnRelease.Size = new System.Drawing.Size(80, 27);
            this.btnRelease.TabIndex = 2;
            this.btnRelease.Text = "Release";
            this.btnRelease.Click += new System.EventHandler(this.btnRelease_Click);
            // 
            // btnClose
            // 
            this.btnClose.Enabled = false;
            this.btnClose.Location = new System.Drawing.Point(208, 46);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(80, 27);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // trvLineDisplay
            // 
            this.trvLineDisplay.Location = new System.Drawing.Point(8, 46);
            this.trvLineDisplay.Name = "trvLineDisplay";
            this.trvLineDisplay.Size = new System.Drawing.Size(104, 102);
            this.trvLineDisplay.TabIndex = 4;
            // 
            // lblLineDisplayList
            // 
            this.lblLineDisplayList.Location = new System.Drawing.Point(16, 9);
            this.lblLineDisplayList.Name = "lblLineDisplayList";
            this.lblLineDisplayList.Size = new System.Drawing.Size(100, 27);
            this.lblLineDisplayList.TabIndex = 5;
            this.lblLineDisplayList.Text = "Available Devices";
            // 
            // chkDeviceEnabled
            // 
            this.chkDeviceEnabled.Enabled = false;
            this.chkDeviceEnabled.Location = new System.Drawing.Point(296, 0);
            this.chkDeviceEnabled.Name = "chkDeviceEnabled";
            this.chkDeviceEnabled.Size = new System.Drawing.Size(104, 28);
            this.chkDeviceEnabled.TabIndex = 7;
            this.chkDeviceEnabled.Text = "Device Enabled";
            this.chkDeviceEnabled.Click += new System.EventHandler(this.chkDeviceEnabled_Click);
            // 
            // txtState
            // 
            this.txtState.Location = new System.Drawing.Point(136, 330);
            this.txtState.Name = "txtState";
            this.txtState.ReadOnly = true;
            this.txtState.Size = new System.Drawing.Size(144, 22);
            this.txtState.TabIndex = 45;
            // 
            // lblState
            // 
            this.lblState.Location = new System.Drawing.Point(8, 331);
            this.lblState.Name = "lblState";
            this.lblState.Size = new System.Drawing.Size(32, 27);
            this.lblState.TabIndex = 46;
            this.lblState.Text = "State";
            // 
            // lblSvcObjDesc
            // 
            this.lblSvcObjDesc.Location = new System.Drawing.Point(8, 232);
            this.lblSvcObjDesc.Name = "lblSvcObjDesc";
            this.lblSvcObjDesc.Size = new System.Drawing.Size(112, 26);
            this.lblSvcObjDesc.TabIndex = 47;
            this.lblSvcObjDesc.Text = "Service Object Desc";
            // 
            // txtSvcObjDesc
            // 
            this.txtSvcObjDesc.Location = new System.Drawing.Point(136, 232);
            this.txtSvcObjDesc.Name = "txtSvcObjDesc";
            this.txtSvcObjDesc.ReadOnly = true;
            this.txtSvcObjDesc.Size = new System.Drawing.Size(144, 22);
            this.txtSvcObjDesc.TabIndex = 48;
            // 
            // lblSvcObjVer
            // 
            this.lblSvcObjVer.Location = new System.Drawing.Point(8, 264);
            this.lblSvcObjVer.Name = "lblSvcObjVer";
            this.lblSvcObjVer.Size = new System.Drawing.Size(120, 27);
            this.lblSvcObjVer.TabIndex = 49;
            this.lblSvcObjVer.Text = "Service Object Version";
            // 
            // txtSvcObjVer
            // 
            this.txtSvcObjVer.Location = new System.Drawing.Point(136, 264);
            this.txtSvcObjVer.Name = "txtSvcObjVer";
            this.txtSvcObjVer.ReadOnly = true;
            this.txtSvcObjVer.Size = new System.Drawing.Size(144, 22);
            this.txtSvcObjVer.TabIndex = 50;
            // 
            // lblDeviceDesc
            // 
            this.lblDeviceDesc.Location = new System.Drawing.Point(8, 200);
            this.lblDeviceDesc.Name = "lblDeviceDesc";
            this.lblDeviceDesc.Size = new System.Drawing.Size(72, 26);
            this.lblDeviceDesc.TabIndex = 51;
            this.lblDeviceDesc.Text = "Device Desc";
            // 
            // txtDeviceDesc
            // 
            this.txtDeviceDesc.Location = new System.Drawing.Point(136, 200);
            this.txtDeviceDesc.Name = "txtDeviceDesc";
            this.txtDeviceDesc.ReadOnly = true;
            this.txtDeviceDesc.Size = new System.Drawing.Size(144, 22);
            this.txtDeviceDesc.TabIndex = 52;
            // 
            // lblDeviceName
            // 
            this.lblDeviceName.Location = new System.Drawing.Point(8, 166);
            this.lblDeviceName.Name = "lblDeviceName";
            this.lblDeviceName.Size = new System.Drawing.Size(100, 27);
            this.lblDeviceName.TabIndex = 53;
            this.lblDeviceName.Text = "Device Name";
            // 
            // txtDeviceName
            // 
            this.txtDeviceName.Location = new System.Drawing.Point(136, 166);
            this.txtDeviceName.Name = "txtDeviceName";
            this.txtDeviceName.ReadOnly = true;
            this.txtDeviceName.Size = new System.Drawing.Size(144, 22);
            this.txtDeviceName.TabIndex = 54;
            // 
            // btnCheckHealth
            // 
            this.btnCheckHealth.Enabled = false;
            this.btnCheckHealth.Location = new System.Drawing.Point(120, 120);
            this.btnCheckHealth.Name = "btnCheckHealth";
            this.btnCheckHealth.Size = new System.Drawing.Size(80, 27);
            this.btnCheckHealth.TabIndex = 69;
            this.btnCheckHealth.Text = "Check Health";
            this.btnCheckHealth.Click += new System.EventHandler(this.btnCheckHealth_Click);
            // 
            // btnStatistics
            // 
            this.btnStatistics.Enabled = false;
            this.btnStatistics.Location = new System.Drawing.Point(120, 83);
            this.btnStatistics.Name = "btnStatistics";
            this.btnStatistics.Size = new System.Drawing.Size(80, 27);
            this.btnStatistics.TabIndex = 70;
            this.btnStatistics.Text = "Statistics";
            this.btnStatistics.Click += new System.EventHandler(this.btnStatistics_Click);
            // 
            // tmrDataRefresh
            // 
            this.tmrDataRefresh.Interval = 200;
            this.tmrDataRefresh.Tick += new System.EventHandler(this.tmrDataRefresh_Tick);
            // 
            // btnProperties
            // 
            this.btnProperties.Enabled = false;
            this.btnProperties.Location = new System.Drawing.Point(208, 83);
            this.btnProperties.Name = "btnProperties";
            this.btnProperties.Size = new System.Drawing.Size(80, 27);
            this.btnProperties.TabIndex = 72;
            this.btnProperties.Text = "Properties";
            this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
            // 
            // btnDisplayText
            // 
            this.btnDisplayText.Enabled = false;
            this.btnDisplayText.Location = new System.Drawing.Point(544, 83);
            this.btnDisplayText.Name = "btnDisplayText";
            this.btnDisplayText.Size = new System.Drawing.Size(112, 27);
            this.btnDisplayText.TabIndex = 78;
            this.btnDisplayText.Text = "Display Text";
            this.btnDisplayText.Click += new System.EventHandler(this.btnDisplayText_Click);
            // 
            // txtDisplayText
            // 
            this.txtDisplayText.Enabled = false;
            this.txtDisplayText.Location = new System.Drawing.Point(296, 37);
            this.txtDisplayText.Name = "txtDisplayText";
            this.txtDisplayText.Size = new System.Drawing.Size(264, 22);
            this.txtDisplayText.TabIndex = 79;
            this.txtDisplayText.Text = "CALDANEX INC.";
            this.txtDisplayText.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // comBoxDisplayText
            // 
            this.comBoxDisplayText.Enabled = false;
            this.comBoxDisplayText.Items.AddRange(new object[] {
            "Blink",
            "BlinkReverse",
            "Normal",
            "Reverse"});
            this.comBoxDisplayText.Location = new System.Drawing.Point(136, 166);
            this.comBoxDisplayText.Name = "comBoxDisplayText";
            this.comBoxDisplayText.Size = new System.Drawing.Size(88, 20);
            this.comBoxDisplayText.TabIndex = 80;
            this.comBoxDisplayText.Text = "Normal";
            // 
            // btnClearText
            // 
            this.btnClearText.Enabled = false;
            this.btnClearText.Location = new System.Drawing.Point(544, 157);
            this.btnClearText.Name = "btnClearText";
            this.btnClearText.Size = new System.Drawing.Size(112, 26);
            this.btnClearText.TabIndex = 81;
            this.btnClearText.Text = "Clear Text";
            this.btnClearText.Click += new System.EventHandler(this.btnClearText_Click);
            // 
            // lblX
            // 
            this.lblX.Location = new System.Drawing.Point(16, 28);
            this.lblX.Name = "lblX";
            this.lblX.Size = new System.Drawing.Size(56, 27);
            this.lblX.TabIndex = 82;
            this.lblX.Text = "X Position";
            // 
            // txtX
            // 
            this.txtX.Location = new System.Drawing.Point(72, 28);
            this.txtX.Name = "txtX";
            this.txtX.Size = new System.Drawing.Size(40, 22);
            this.txtX.TabIndex = 83;
            this.txtX.Text = "0";
            this.txtX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblY
            // 
            this.lblY.Location = new System.Drawing.Point(128, 28);
            this.lblY.Name = "lblY";
            this.lblY.Size = new System.Drawing.Size(56, 18);
            this.lblY.TabIndex = 84;
            this.lblY.Text = "Y Position";
            // 
            // txtY
            // 
            this.txtY.Location = new System.Drawing.Point(192, 28);
            this.txtY.Name = "txtY";
            this.txtY.Size = new System.Drawing.Size(41, 22);
            this.txtY.TabIndex = 85;
            this.txtY.Text = "0";
            this.txtY.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblICW
            // 
            this.lblICW.Location = new System.Drawing.Point(16, 65);
            this.lblICW.Name = "lblICW";
            this.lblICW.Size = new System.Drawing.Size(112, 27);
            this.lblICW.TabIndex = 86;
            this.lblICW.Text = "Inter Character Wait";
            // 
            // txtICW
            // 
            this.txtICW.Location = new System.Drawing.Point(136, 55);
            this.txtICW.Name = "txtICW";
            this.txtICW.Size = new System.Drawing.Size(40, 22);
            this.txtICW.TabIndex = 87;
            this.txtICW.Text = "0";
            this.txtICW.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtICW.TextChanged += new System.EventHandler(this.txtICW_TextChanged);
            // 
            // lblBR
            // 
            this.lblBR.Location = new System.Drawing.Point(16, 102);
            this.lblBR.Name = "lblBR";
            this.lblBR.Size = new System.Drawing.Size(88, 27);
            this.lblBR.TabIndex = 88;
            this.lblBR.Text = "Brightness Level";
            // 
            // txtBR
            // 
            this.txtBR.Location = new System.Drawing.Point(136, 92);
            this.txtBR.Name = "txtBR";
            this.txtBR.Size = new System.Drawing.Size(40, 22);
            this.txtBR.TabIndex = 89;
            this.txtBR.Text = "100";
            this.txtBR.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtBR.TextChanged += new System.EventHandler(this.txtBR_TextChanged);
            // 
            // btnScrollText
            // 
            this.btnScrollText.Enabled = false;
            this.btnScrollText.Location = new System.Drawing.Point(544, 194);
            this.btnScrollText.Name = "btnScrollText";
            this.btnScrollText.Size = new System.Drawing.Size(112, 26);
            this.btnScrollText.TabIndex = 92;
            this.btnScrollText.Text = "Scroll Text";
            this.btnScrollText.Click += new System.EventHandler(this.btnScrollText_Click);
            // 
            // btnCreateWindow
            // 
            this.btnCreateWindow.Enabled = false;
            this.btnCreateWindow.Location = new System.Drawing.Point(544, 268);
            this.btnCreateWindow.Name = "btnCreateWindow";
            this.btnCreateWindow.Size = new System.Drawing.Size(112, 26);
            this.btnCreateWindow.TabIndex = 93;
            this.btnCreateWindow.Text = "Create Window";
            this.btnCreateWindow.Click += new System.EventHandler(this.btnCreateWindow_Click);
            // 
            // btnDestroyWindow
            // 
            this.btnDestroyWindow.Enabled = false;
            this.btnDestroyWindow.Location = new System.Drawing.Point(544, 314);
            this.btnDestroyWindow.Name = "btnDestroyWindow";
            this.btnDestroyWindow.Size = new System.Drawing.Size(112, 26);
            this.btnDestroyWindow.TabIndex = 94;
            this.btnDestroyWindow.Text = "Destroy Window";
            this.btnDestroyWindow.Click += new System.EventHandler(this.btnDestroyWindow_Click);
            // 
            // txtUnit
            // 
            this.txtUnit.Location = new System.Drawing.Point(136, 203);
            this.txtUnit.Name = "txtUnit";
            this.txtUnit.Size = new System.Drawing.Size(64, 22);
            this.txtUnit.TabIndex = 97;
            this.txtUnit.Text = "1";
            this.txtUnit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 203);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 28);
            this.label1.TabIndex = 98;
            this.label1.Text = "Scroll Units";
            // 
            // txtviewportRow
            // 
            this.txtviewportRow.Location = new System.Drawing.Point(112, 28);
            this.txtviewportRow.Name = "txtviewportRow";
            this.txtviewportRow.Size = new System.Drawing.Size(32, 22);
            this.txtviewportRow.TabIndex = 99;
            this.txtviewportRow.Text = "0";
            this.txtviewportRow.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtViewportColumn
            // 
            this.txtViewportColumn.Location = new System.Drawing.Point(152, 28);
            this.txtViewportColumn.Name = "txtViewportColumn";
            this.txtViewportColumn.Size = new System.Drawing.Size(32, 22);
            this.txtViewportColumn.TabIndex = 100;
            this.txtViewportColumn.Text = "3";
            this.txtViewportColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtViewportHeight
            // 
            this.txtViewportHeight.Location = new System.Drawing.Point(112, 65);
            this.txtViewportHeight.Name = "txtViewportHeight";
            this.txtViewportHeight.Size = new System.Drawing.Size(32, 22);
            this.txtViewportHeight.TabIndex = 101;
            this.txtViewportHeight.Text = "2";
            this.txtViewportHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtViewportWidth
            // 
            this.txtViewportWidth.Location = new System.Drawing.Point(152, 65);
            this.txtViewportWidth.Name = "txtViewportWidth";
            this.txtViewportWidth.Size = new System.Drawing.Size(32, 22);
            this.txtViewportWidth.TabIndex = 102;
            this.txtViewportWidth.Text = "3";
            this.txtViewportWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtWindowHeight
            // 
            this.txtWindowHeight.Location = new System.Drawing.Point(112, 92);
            this.txtWindowHeight.Name = "txtWindowHeight";
            this.txtWindowHeight.Size = new System.Drawing.Size(32, 22);
            this.txtWindowHeight.TabIndex = 103;
            this.txtWindowHeight.Text = "2";
            this.txtWindowHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtWindowWidth
            // 
            this.txtWindowWidth.Location = new System.Drawing.Point(152, 92);
            this.txtWindowWidth.Name = "txtWindowWidth";
            this.txtWindowWidth.Size = new System.Drawing.Size(32, 22);
            this.txtWindowWidth.TabIndex = 104;
            this.txtWindowWidth.Text = "5";
            this.txtWindowWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btnReadCharAtCursor
            // 
            this.btnReadCharAtCursor.Enabled = false;
            this.btnReadCharAtCursor.Location = new System.Drawing.Point(544, 231);
            this.btnReadCharAtCursor.Name = "btnReadCharAtCursor";
            this.btnReadCharAtCursor.Size = new System.Drawing.Size(112, 26);
            this.btnReadCharAtCursor.TabIndex = 105;
            this.btnReadCharAtCursor.Text = "ReadCharAtCursor";
            this.btnReadCharAtCursor.Click += new System.EventHandler(this.btnReadCharAtCursor_Click);
            // 
            // btnRefreshWindow
            // 
            this.btnRefreshWindow.Enabled = false;
            this.btnRefreshWindow.Location = new System.Drawing.Point(544, 351);
            this.btnRefreshWindow.Name = "btnRefreshWindow";
            this.btnRefreshWindow.Size = new System.Drawing.Size(112, 26);
            this.btnRefreshWindow.TabIndex = 114;
            this.btnRefreshWindow.Text = "Refresh Window";
            this.btnRefreshWindow.Click += new System.EventHandler(this.btnRefreshWindow_Click);
            // 
            // comBoxCreateWindow
            // 
            this.comBoxCreateWindow.Items.AddRange(new object[] {
            "0"});
            this.comBoxCreateWindow.Location = new System.Drawing.Point(112, 129);
            this.comBoxCreateWindow.Name = "comBoxCreateWindow";
            this.comBoxCreateWindow.Size = new System.Drawing.Size(72, 20);
            this.comBoxCreateWindow.TabIndex = 115;
            this.comBoxCreateWindow.Text = "0";
            this.comBoxCreateWindow.SelectedIndexChanged += new System.EventHandler(this.comBoxCreateWindow_SelectedIndexChanged);
            // 
            // lblMarqueeType
            // 
            this.lblMarqueeType.Location = new System.Drawing.Point(8, 175);
            this.lblMarqueeType.Name = "lblMarqueeType";
            this.lblMarqueeType.Size = new System.Drawing.Size(96, 19);
            this.lblMarqueeType.TabIndex = 116;
            this.lblMarqueeType.Text = "Marquee Type";
            // 
            // comBoxMarqueeType
            // 
            this.comBoxMarqueeType.Items.AddRange(new object[] {
            "None",
            "Init",
            "Up",
            "Down",
            "Left",
            "Right"});
            this.comBoxMarqueeType.Location = new System.Drawing.Point(112, 166);
            this.comBoxMarqueeType.Name = "comBoxMarqueeType";
            this.comBoxMarqueeType.Size = new System.Drawing.Size(72, 20);
            this.comBoxMarqueeType.TabIndex = 117;
            this.comBoxMarqueeType.Text = "None";
            this.comBoxMarqueeType.SelectedIndexChanged += new System.EventHandler(this.comBoxMarqueeType1_SelectedIndexChanged);
            // 
            // comBoxMarqueeFormat
            // 
            this.comBoxMarqueeFormat.Items.AddRange(new object[] {
            "Walk",
            "Place"});
            this.comBoxMarqueeFormat.Location = new System.Drawing.Point(112, 203);
            this.comBoxMarqueeFormat.Name = "comBoxMarqueeFormat";
            this.comBoxMarqueeFormat.Size = new System.Drawing.Size(72, 20);
            this.comBoxMarqueeFormat.TabIndex = 118;
            this.comBoxMarqueeFormat.Text = "walk";
            this.comBoxMarqueeFormat.SelectedIndexChanged += new System.EventHandler(this.comBoxMarqueeFormat_SelectedIndexChanged);
            // 
            // lblUWait
            // 
            this.lblUWait.Location = new System.Drawing.Point(8, 249);
            this.lblUWait.Name = "lblUWait";
            this.lblUWait.Size = new System.Drawing.Size(64, 19);
            this.lblUWait.TabIndex = 119;
            this.lblUWait.Text = "Unit Wait";
            // 
            // txtUWait
            // 
            this.txtUWait.Location = new System.Drawing.Point(112, 240);
            this.txtUWait.Name = "txtUWait";
            this.txtUWait.Size = new System.Drawing.Size(40, 22);
            this.txtUWait.TabIndex = 120;
            this.txtUWait.Text = "0";
            this.txtUWait.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtUWait.TextChanged += new System.EventHandler(this.txtUWait_TextChanged);
            // 
            // txtRWait
            // 
            this.txtRWait.Location = new System.Drawing.Point(112, 277);
            this.txtRWait.Name = "txtRWait";
            this.txtRWait.Size = new System.Drawing.Size(40, 22);
            this.txtRWait.TabIndex = 122;
            this.txtRWait.Text = "0";
            this.txtRWait.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRWait.TextChanged += new System.EventHandler(this.txtRWait_TextChanged);
            // 
            // lblRWait
            // 
            this.lblRWait.Location = new System.Drawing.Point(8, 286);
            this.lblRWait.Name = "lblRWait";
            this.lblRWait.Size = new System.Drawing.Size(72, 19);
            this.lblRWait.TabIndex = 121;
            this.lblRWait.Text = "Repeat Wait";
            // 
            // btnDirectIO
            // 
            this.btnDirectIO.Location = new System.Drawing.Point(8, 28);
            this.btnDirectIO.Name = "btnDirectIO";
            this.btnDirectIO.Size = new System.Drawing.Size(88, 27);
            this.btnDirectIO.TabIndex = 123;
            this.btnDirectIO.Text = "Direct IO";
            this.btnDirectIO.Click += new System.EventHandler(this.btnDirectIO_Click);
            // 
            // lblDirection
            // 
            this.lblDirection.Location = new System.Drawing.Point(16, 240);
            this.lblDirection.Name = "lblDirection";
            this.lblDirection.Size = new System.Drawing.Size(80, 28);
            this.lblDirection.TabIndex = 124;
            this.lblDirection.Text = "Scroll Direction";
            // 
            // comBoxDirection
            // 
            this.comBoxDirection.Items.AddRange(new object[] {
            "Left",
            "Right",
            "Up",
            "Down"});
            this.comBoxDirection.Location = new System.Drawing.Point(136, 240);
            this.comBoxDirection.Name = "comBoxDirection";
            this.comBoxDirection.Size = new System.Drawing.Size(88, 20);
            this.comBoxDirection.TabIndex = 125;
            this.comBoxDirection.Text = "Right";
            // 
            // btnDefineGlyph
            // 
            this.btnDefineGlyph.Location = new System.Drawing.Point(8, 37);
            this.btnDefineGlyph.Name = "btnDefineGlyph";
            this.btnDefineGlyph.Size = new System.Drawing.Size(96, 28);
            this.btnDefineGlyph.TabIndex = 126;
            this.btnDefineGlyph.Text = "Define Glyph";
            this.btnDefineGlyph.Click += new System.EventHandler(this.btnDefineGlyph_Click);
            // 
            // lblCheckHealthText
            // 
            this.lblCheckHealthText.Location = new System.Drawing.Point(8, 298);
            this.lblCheckHealthText.Name = "lblCheckHealthText";
            this.lblCheckHealthText.Size = new System.Drawing.Size(128, 27);
            this.lblCheckHealthText.TabIndex = 76;
            this.lblCheckHealthText.Text = "CheckHealthText";
            // 
            // txtCheckHealthText
            // 
            this.txtCheckHealthText.BackColor = System.Drawing.SystemColors.Control;
            this.txtCheckHealthText.Enabled = false;
            this.txtCheckHealthText.Location = new System.Drawing.Point(136, 298);
            this.txtCheckHealthText.Name = "txtCheckHealthText";
            this.txtCheckHealthText.ReadOnly = true;
            this.txtCheckHealthText.Size = new System.Drawing.Size(144, 22);
            this.txtCheckHealthText.TabIndex = 75;
            // 
            // btnDisplayTextAt
            // 
            this.btnDisplayTextAt.Enabled = false;
            this.btnDisplayTextAt.Location = new System.Drawing.Point(544, 120);
            this.btnDisplayTextAt.Name = "btnDisplayTextAt";
            this.btnDisplayTextAt.Size = new System.Drawing.Size(112, 27);
            this.btnDisplayTextAt.TabIndex = 127;
            this.btnDisplayTextAt.Text = "Display Text At";
            this.btnDisplayTextAt.Click += new System.EventHandler(this.btnDisplayTextAt_Click);
            // 
            // lblDisplayTextMode
            // 
            this.lblDisplayTextMode.Location = new System.Drawing.Point(16, 166);
            this.lblDisplayTextMode.Name = "lblDisplayTextMode";
            this.lblDisplayTextMode.Size = new System.Drawing.Size(104, 28);
            this.lblDisplayTextMode.TabIndex = 129;
            this.lblDisplayTextMode.Text = "Display Text Mode";
            // 
            // lblBlinkRate
            // 
            this.lblBlinkRate.Location = new System.Drawing.Point(16, 138);
            this.lblBlinkRate.Name = "lblBlinkRate";
            this.lblBlinkRate.Size = new System.Drawing.Size(104, 28);
            this.lblBlinkRate.TabIndex = 130;
            this.lblBlinkRate.Text = "Blink Rate";
            // 
            // txtBlinkRate
            // 
            this.txtBlinkRate.Location = new System.Drawing.Point(136, 129);
            this.txtBlinkRate.Name = "txtBlinkRate";
            this.txtBlinkRate.Size = new System.Drawing.Size(40, 22);
            this.txtBlinkRate.TabIndex = 131;
            this.txtBlinkRate.Text = "0";
            this.txtBlinkRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtBlinkRate.TextChanged += new System.EventHandler(this.txtBlinkRate_TextChanged);
            // 
            // groupDisplayProperties
            // 
            this.groupDisplayProperties.Controls.Add(this.txtOutCharacter);
            this.groupDisplayProperties.Controls.Add(this.lblOutCharacter);
            this.groupDisplayProperties.Controls.Add(this.lblX);
            this.groupDisplayProperties.Controls.Add(this.txtX);
            this.groupDisplayProperties.Controls.Add(this.lblY);
            this.groupDisplayProperties.Controls.Add(this.txtY);
            this.groupDisplayProperties.Controls.Add(this.lblICW);
            this.groupDisplayProperties.Controls.Add(this.txtICW);
            this.groupDisplayProperties.Controls.Add(this.lblBR);
            this.groupDisplayProperties.Controls.Add(this.txtBR);
            this.groupDisplayProperties.Controls.Add(this.lblBlinkRate);
            this.groupDisplayProperties.Controls.Add(this.lblDisplayTextMode);
            this.groupDisplayProperties.Controls.Add(this.comBoxDisplayText);
            this.groupDisplayProperties.Controls.Add(this.txtBlinkRate);
            this.groupDisplayProperties.Controls.Add(this.label1);
            this.groupDisplayProperties.Controls.Add(this.txtUnit);
            this.groupDisplayProperties.Controls.Add(this.lblDirection);
            this.groupDisplayProperties.Controls.Add(this.comBoxDirection);
            this.groupDisplayProperties.Enabled = false;
            this.groupDisplayProperties.Location = new System.Drawing.Point(296, 74);
            this.groupDisplayProperties.Name = "groupDisplayProperties";
            this.groupDisplayProperties.Size = new System.Drawing.Size(240, 314);
            this.groupDisplayProperties.TabIndex = 132;
            this.groupDisplayProperties.TabStop = false;
            this.groupDisplayProperties.Text = "Display Properties";
            // 
            // txtOutCharacter
            // 
            this.txtOutCharacter.Location = new System.Drawing.Point(136, 277);
            this.txtOutCharacter.Name = "txtOutCharacter";
            this.txtOutCharacter.Size = new System.Drawing.Size(32, 22);
            this.txtOutCharacter.TabIndex = 133;
            // 
            // lblOutCharacter
            // 
            this.lblOutCharacter.Location = new System.Drawing.Point(16, 277);
            this.lblOutCharacter.Name = "lblOutCharacter";
            this.lblOutCharacter.Size = new System.Drawing.Size(100, 18);
            this.lblOutCharacter.TabIndex = 132;
            this.lblOutCharacter.Text = "Out Character";
            // 
            // groupWindowProperties
            // 
            this.groupWindowProperties.Controls.Add(this.lblCurrentWindow);
            this.groupWindowProperties.Controls.Add(this.lblWindowSize);
            this.groupWindowProperties.Controls.Add(this.lblViewPortsize);
            this.groupWindowProperties.Controls.Add(this.lblLocation);
            this.groupWindowProperties.Controls.Add(this.txtviewportRow);
            this.groupWindowProperties.Controls.Add(this.txtViewportColumn);
            this.groupWindowProperties.Controls.Add(this.txtViewportHeight);
            this.groupWindowProperties.Controls.Add(this.txtViewportWidth);
            this.groupWindowProperties.Controls.Add(this.txtWindowHeight);
            this.groupWindowProperties.Controls.Add(this.txtWindowWidth);
            this.groupWindowProperties.Controls.Add(this.comBoxCreateWindow);
            this.groupWindowProperties.Controls.Add(this.lblMarqueeType);
            this.groupWindowProperties.Controls.Add(this.lblMarqueeFormat);
            this.groupWindowProperties.Controls.Add(this.lblUWait);
            this.groupWindowProperties.Controls.Add(this.lblRWait);
            this.groupWindowProperties.Controls.Add(this.comBoxMarqueeType);
            this.groupWindowProperties.Controls.Add(this.comBoxMarqueeFormat);
            this.groupWindowProperties.Controls.Add(this.txtUWait);
            this.groupWindowProperties.Controls.Add(this.txtRWait);
            this.groupWindowProperties.Enabled = false;
            this.groupWindowProperties.Location = new System.Drawing.Point(664, 74);
            this.groupWindowProperties.Name = "groupWindowProperties";
            this.groupWindowProperties.Size = new System.Drawing.Size(192, 314);
            this.groupWindowProperties.TabIndex = 133;
            this.groupWindowProperties.TabStop = false;
            this.groupWindowProperties.Text = "Window Properties";
            // 
            // lblCurrentWindow
            // 
            this.lblCurrentWindow.Location = new System.Drawing.Point(8, 138);
            this.lblCurrentWindow.Name = "lblCurrentWindow";
            this.lblCurrentWindow.Size = new System.Drawing.Size(100, 19);
            this.lblCurrentWindow.TabIndex = 116;
            this.lblCurrentWindow.Text = "Current Window";
            // 
            // lblWindowSize
            // 
            this.lblWindowSize.Location = new System.Drawing.Point(8, 102);
            this.lblWindowSize.Name = "lblWindowSize";
            this.lblWindowSize.Size = new System.Drawing.Size(100, 18);
            this.lblWindowSize.TabIndex = 2;
            this.lblWindowSize.Text = "Window Size(h,w)";
            // 
            // lblViewPortsize
            // 
            this.lblViewPortsize.Location = new System.Drawing.Point(8, 65);
            this.lblViewPortsize.Name = "lblViewPortsize";
            this.lblViewPortsize.Size = new System.Drawing.Size(100, 18);
            this.lblViewPortsize.TabIndex = 1;
            this.lblViewPortsize.Text = "ViewPort Size(h,w)";
            // 
            // lblLocation
            // 
            this.lblLocation.Location = new System.Drawing.Point(8, 28);
            this.lblLocation.Name = "lblLocation";
            this.lblLocation.Size = new System.Drawing.Size(100, 18);
            this.lblLocation.TabIndex = 0;
            this.lblLocation.Text = "Location(X,Y)";
            // 
            // lblMarqueeFormat
            // 
            this.lblMarqueeFormat.Location = new System.Drawing.Point(8, 212);
            this.lblMarqueeFormat.Name = "lblMarqueeFormat";
            this.lblMarqueeFormat.Size = new System.Drawing.Size(88, 19);
            this.lblMarqueeFormat.TabIndex = 118;
            this.lblMarqueeFormat.Text = "Marquee Format";
            // 
            // groupDirectIO
            // 
            this.groupDirectIO.Controls.Add(this.lblParameter2);
            this.groupDirectIO.Controls.Add(this.lblParam1);
            this.groupDirectIO.Controls.Add(this.txtParam2);
            this.groupDirectIO.Controls.Add(this.lblDirectIOCommand);
            this.groupDirectIO.Controls.Add(this.txtParam1);
            this.groupDirectIO.Controls.Add(this.comboDirectIOCommand);
            this.groupDirectIO.Controls.Add(this.btnDirectIO);
            this.groupDirectIO.Enabled = false;
            this.groupDirectIO.Location = new System.Drawing.Point(296, 397);
            this.groupDirectIO.Name = "groupDirectIO";
            this.groupDirectIO.Size = new System.Drawing.Size(560, 138);
            this.groupDirectIO.TabIndex = 134;
            this.groupDirectIO.TabStop = false;
            this.groupDirectIO.Text = "Direct IO";
            // 
            // lblParameter2
            // 
            this.lblParameter2.Location = new System.Drawing.Point(112, 102);
            this.lblParameter2.Name = "lblParameter2";
            this.lblParameter2.Size = new System.Drawing.Size(128, 18);
            this.lblParameter2.TabIndex = 129;
            this.lblParameter2.Text = "Parameter 2 (byte array)";
            // 
            // lblParam1
            // 
            this.lblParam1.Location = new System.Drawing.Point(112, 65);
            this.lblParam1.Name = "lblParam1";
            this.lblParam1.Size = new System.Drawing.Size(100, 18);
            this.lblParam1.TabIndex = 128;
            this.lblParam1.Text = "Parameter 1";
            // 
            // txtParam2
            // 
            this.txtParam2.Location = new System.Drawing.Point(240, 102);
            this.txtParam2.Name = "txtParam2";
            this.txtParam2.Size = new System.Drawing.Size(304, 22);
            this.txtParam2.TabIndex = 127;
            this.txtParam2.Text = "27,64";
            // 
            // lblDirectIOCommand
            // 
            this.lblDirectIOCommand.Location = new System.Drawing.Point(112, 28);
            this.lblDirectIOCommand.Name = "lblDirectIOCommand";
            this.lblDirectIOCommand.Size = new System.Drawing.Size(104, 26);
            this.lblDirectIOCommand.TabIndex = 126;
            this.lblDirectIOCommand.Text = "DirectIO Command";
            // 
            // txtParam1
            // 
            this.txtParam1.Location = new System.Drawing.Point(240, 65);
            this.txtParam1.Name = "txtParam1";
            this.txtParam1.Size = new System.Drawing.Size(88, 22);
            this.txtParam1.TabIndex = 125;
            this.txtParam1.Text = "0";
            // 
            // comboDirectIOCommand
            // 
            this.comboDirectIOCommand.Items.AddRange(new object[] {
            "MOVE_CURSER_LEFT",
            "MOVE_CURSER_RIGHT",
            "MOVE_CURSER_DOWN",
            "MOVE_CURSER_HOME",
            "CLEAR_SCREEN",
            "MOVE_CURSER_LEFT_MOST",
            "CLR_CURSER_LINE",
            "PHP_OR_COMMAND_MODE",
            "INIT_DISPLAY",
            "EURO_DOLLAR_ENABLE",
            "OVERWRITE_MODE",
            "V_SCROLL_MODE",
            "H_SCROLL_MODE",
            "MOVE_CURSER_UP",
            "MOVE_CURSER_RIGHT_MOST",
            "MOVE_CURSER_SPECIFIED",
            "SHOW_VERSION",
            "MOVE_CURSER_BOTTOM",
            "MOVE_CURSER_ON",
            "MOVE_CURSER_OFF",
            "BLINK_DISPLAY",
            "BYTE_ARRAY",
            "MARK_COMMA",
            "MARK_PERIOD",
            "MARK_SEMICOLON",
            "CLEAR_MARK",
            "SET_DISPLAY_COUNTER",
            "DISPLAY_COUNTER",
            "INTERNATIONAL_CHAR_SET",
            "BRIGHTNESS_ADJ",
            "SET_USRDEF_CHAR",
            "CANCEL_USRDEF_CHAR",
            "DEFINE_USRDEF_CHAR",
            "DELETE_USRDEF_CHAR",
            "SET_CODE_PAGE",
            "EURO_DOLLAR_DISABLE"});
            this.comboDirectIOCommand.Location = new System.Drawing.Point(240, 28);
            this.comboDirectIOCommand.Name = "comboDirectIOCommand";
            this.comboDirectIOCommand.Size = new System.Drawing.Size(304, 20);
            this.comboDirectIOCommand.TabIndex = 124;
            this.comboDirectIOCommand.Text = "Select a DirectIO command";
            this.comboDirectIOCommand.SelectedIndexChanged += new System.EventHandler(this.comboDirectIOCommand_SelectedIndexChanged);
            // 
            // groupGlyph
            // 
            this.groupGlyph.Controls.Add(this.lblGlyphCode);
            this.groupGlyph.Controls.Add(this.txtGlyphCode);
            this.groupGlyph.Controls.Add(this.GlyphChkBox7_5);
            this.groupGlyph.Controls.Add(this.GlyphChkBox7_4);
            this.groupGlyph.Controls.Add(this.GlyphChkBox7_3);
            this.groupGlyph.Controls.Add(this.GlyphChkBox7_2);
            this.groupGlyph.Controls.Add(this.GlyphChkBox7_1);
            this.groupGlyph.Controls.Add(this.GlyphChkBox6_5);
            this.groupGlyph.Controls.Add(this.GlyphChkBox6_4);
            this.groupGlyph.Controls.Add(this.GlyphChkBox6_3);
            this.groupGlyph.Controls.Add(this.GlyphChkBox6_2);
            this.groupGlyph.Controls.Add(this.GlyphChkBox6_1);
            this.groupGlyph.Controls.Add(this.GlyphChkBox5_5);
            this.groupGlyph.Controls.Add(this.GlyphChkBox5_4);
            this.groupGlyph.Controls.Add(this.GlyphChkBox5_3);
            this.groupGlyph.Controls.Add(this.GlyphChkBox5_2);
            this.groupGlyph.Controls.Add(this.GlyphChkBox5_1);
            this.groupGlyph.Controls.Add(this.GlyphChkBox4_5);
            this.groupGlyph.Controls.Add(this.GlyphChkBox4_4);
            this.groupGlyph.Controls.Add(this.GlyphChkBox4_3);
            this.groupGlyph.Controls.Add(this.GlyphChkBox4_2);
            this.groupGlyph.Controls.Add(this.GlyphChkBox4_1);
            this.groupGlyph.Controls.Add(this.GlyphChkBox3_5);
            this.groupGlyph.Controls.Add(this.GlyphChkBox3_4);
            this.groupGlyph.Controls.Add(this.GlyphChkBox3_3);
            this.groupGlyph.Controls.Add(this.GlyphChkBox3_2);
            this.groupGlyph.Controls.Add(this.GlyphChkBox3_1);
            this.groupGlyph.Controls.Add(this.GlyphChkBox2_5);
            this.groupGlyph.Controls.Add(this.GlyphChkBox2_4);
            this.groupGlyph.Controls.Add(this.GlyphChkBox2_3);
            this.groupGlyph.Controls.Add(this.GlyphChkBox2_2);
            this.groupGlyph.Controls.Add(this.GlyphChkBox2_1);
            this.groupGlyph.Controls.Add(this.GlyphChkBox1_5);
            this.groupGlyph.Controls.Add(this.GlyphChkBox1_4);
            this.groupGlyph.Controls.Add(this.GlyphChkBox1_3);
            this.groupGlyph.Controls.Add(this.GlyphChkBox1_2);
            this.groupGlyph.Controls.Add(this.GlyphChkBox1_1);
            this.groupGlyph.Controls.Add(this.btnDefineGlyph);
            this.groupGlyph.Enabled = false;
            this.groupGlyph.Location = new System.Drawing.Point(8, 388);
            this.groupGlyph.Name = "groupGlyph";
            this.groupGlyph.Size = new System.Drawing.Size(272, 147);
            this.groupGlyph.TabIndex = 135;
            this.groupGlyph.TabStop = false;
            this.groupGlyph.Text = "Glyph Definition";
            // 
            // lblGlyphCode
            // 
            this.lblGlyphCode.Location = new System.Drawing.Point(8, 111);
            this.lblGlyphCode.Name = "lblGlyphCode";
            this.lblGlyphCode.Size = new System.Drawing.Size(64, 27);
            this.lblGlyphCode.TabIndex = 128;
            this.lblGlyphCode.Text = "Glyph Code";
            // 
            // txtGlyphCode
            // 
            this.txtGlyphCode.Location = new System.Drawing.Point(96, 111);
            this.txtGlyphCode.Name = "txtGlyphCode";
            this.txtGlyphCode.Size = new System.Drawing.Size(56, 22);
            this.txtGlyphCode.TabIndex = 127;
            this.txtGlyphCode.Text = "65";
            // 
            // GlyphChkBox7_5
            // 
            this.GlyphChkBox7_5.Location = new System.Drawing.Point(248, 120);
            this.GlyphChkBox7_5.Name = "GlyphChkBox7_5";
            this.GlyphChkBox7_5.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox7_5.TabIndex = 69;
            this.GlyphChkBox7_5.Text = "checkBox21";
            // 
            // GlyphChkBox7_4
            // 
            this.GlyphChkBox7_4.Location = new System.Drawing.Point(232, 120);
            this.GlyphChkBox7_4.Name = "GlyphChkBox7_4";
            this.GlyphChkBox7_4.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox7_4.TabIndex = 68;
            this.GlyphChkBox7_4.Text = "checkBox22";
            // 
            // GlyphChkBox7_3
            // 
            this.GlyphChkBox7_3.Location = new System.Drawing.Point(216, 120);
            this.GlyphChkBox7_3.Name = "GlyphChkBox7_3";
            this.GlyphChkBox7_3.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox7_3.TabIndex = 67;
            this.GlyphChkBox7_3.Text = "checkBox23";
            // 
            // GlyphChkBox7_2
            // 
            this.GlyphChkBox7_2.Location = new System.Drawing.Point(200, 120);
            this.GlyphChkBox7_2.Name = "GlyphChkBox7_2";
            this.GlyphChkBox7_2.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox7_2.TabIndex = 66;
            this.GlyphChkBox7_2.Text = "checkBox24";
            // 
            // GlyphChkBox7_1
            // 
            this.GlyphChkBox7_1.Location = new System.Drawing.Point(184, 120);
            this.GlyphChkBox7_1.Name = "GlyphChkBox7_1";
            this.GlyphChkBox7_1.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox7_1.TabIndex = 65;
            this.GlyphChkBox7_1.Text = "checkBox25";
            // 
            // GlyphChkBox6_5
            // 
            this.GlyphChkBox6_5.Location = new System.Drawing.Point(248, 102);
            this.GlyphChkBox6_5.Name = "GlyphChkBox6_5";
            this.GlyphChkBox6_5.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox6_5.TabIndex = 64;
            this.GlyphChkBox6_5.Text = "checkBox26";
            // 
            // GlyphChkBox6_4
            // 
            this.GlyphChkBox6_4.Location = new System.Drawing.Point(232, 102);
            this.GlyphChkBox6_4.Name = "GlyphChkBox6_4";
            this.GlyphChkBox6_4.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox6_4.TabIndex = 63;
            this.GlyphChkBox6_4.Text = "checkBox27";
            // 
            // GlyphChkBox6_3
            // 
            this.GlyphChkBox6_3.Location = new System.Drawing.Point(216, 102);
            this.GlyphChkBox6_3.Name = "GlyphChkBox6_3";
            this.GlyphChkBox6_3.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox6_3.TabIndex = 62;
            this.GlyphChkBox6_3.Text = "checkBox28";
            // 
            // GlyphChkBox6_2
            // 
            this.GlyphChkBox6_2.Location = new System.Drawing.Point(200, 102);
            this.GlyphChkBox6_2.Name = "GlyphChkBox6_2";
            this.GlyphChkBox6_2.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox6_2.TabIndex = 61;
            this.GlyphChkBox6_2.Text = "checkBox29";
            // 
            // GlyphChkBox6_1
            // 
            this.GlyphChkBox6_1.Location = new System.Drawing.Point(184, 102);
            this.GlyphChkBox6_1.Name = "GlyphChkBox6_1";
            this.GlyphChkBox6_1.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox6_1.TabIndex = 60;
            this.GlyphChkBox6_1.Text = "checkBox30";
            // 
            // GlyphChkBox5_5
            // 
            this.GlyphChkBox5_5.Location = new System.Drawing.Point(248, 83);
            this.GlyphChkBox5_5.Name = "GlyphChkBox5_5";
            this.GlyphChkBox5_5.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox5_5.TabIndex = 59;
            this.GlyphChkBox5_5.Text = "checkBox31";
            // 
            // GlyphChkBox5_4
            // 
            this.GlyphChkBox5_4.Location = new System.Drawing.Point(232, 83);
            this.GlyphChkBox5_4.Name = "GlyphChkBox5_4";
            this.GlyphChkBox5_4.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox5_4.TabIndex = 58;
            this.GlyphChkBox5_4.Text = "checkBox32";
            // 
            // GlyphChkBox5_3
            // 
            this.GlyphChkBox5_3.Location = new System.Drawing.Point(216, 83);
            this.GlyphChkBox5_3.Name = "GlyphChkBox5_3";
            this.GlyphChkBox5_3.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox5_3.TabIndex = 57;
            this.GlyphChkBox5_3.Text = "checkBox33";
            // 
            // GlyphChkBox5_2
            // 
            this.GlyphChkBox5_2.Location = new System.Drawing.Point(200, 83);
            this.GlyphChkBox5_2.Name = "GlyphChkBox5_2";
            this.GlyphChkBox5_2.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox5_2.TabIndex = 56;
            this.GlyphChkBox5_2.Text = "checkBox34";
            // 
            // GlyphChkBox5_1
            // 
            this.GlyphChkBox5_1.Location = new System.Drawing.Point(184, 83);
            this.GlyphChkBox5_1.Name = "GlyphChkBox5_1";
            this.GlyphChkBox5_1.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox5_1.TabIndex = 55;
            this.GlyphChkBox5_1.Text = "checkBox35";
            // 
            // GlyphChkBox4_5
            // 
            this.GlyphChkBox4_5.Location = new System.Drawing.Point(248, 65);
            this.GlyphChkBox4_5.Name = "GlyphChkBox4_5";
            this.GlyphChkBox4_5.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox4_5.TabIndex = 54;
            this.GlyphChkBox4_5.Text = "checkBox11";
            // 
            // GlyphChkBox4_4
            // 
            this.GlyphChkBox4_4.Location = new System.Drawing.Point(232, 65);
            this.GlyphChkBox4_4.Name = "GlyphChkBox4_4";
            this.GlyphChkBox4_4.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox4_4.TabIndex = 53;
            this.GlyphChkBox4_4.Text = "checkBox12";
            // 
            // GlyphChkBox4_3
            // 
            this.GlyphChkBox4_3.Location = new System.Drawing.Point(216, 65);
            this.GlyphChkBox4_3.Name = "GlyphChkBox4_3";
            this.GlyphChkBox4_3.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox4_3.TabIndex = 52;
            this.GlyphChkBox4_3.Text = "checkBox13";
            // 
            // GlyphChkBox4_2
            // 
            this.GlyphChkBox4_2.Location = new System.Drawing.Point(200, 65);
            this.GlyphChkBox4_2.Name = "GlyphChkBox4_2";
            this.GlyphChkBox4_2.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox4_2.TabIndex = 51;
            this.GlyphChkBox4_2.Text = "checkBox14";
            // 
            // GlyphChkBox4_1
            // 
            this.GlyphChkBox4_1.Location = new System.Drawing.Point(184, 65);
            this.GlyphChkBox4_1.Name = "GlyphChkBox4_1";
            this.GlyphChkBox4_1.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox4_1.TabIndex = 50;
            this.GlyphChkBox4_1.Text = "checkBox15";
            // 
            // GlyphChkBox3_5
            // 
            this.GlyphChkBox3_5.Location = new System.Drawing.Point(248, 46);
            this.GlyphChkBox3_5.Name = "GlyphChkBox3_5";
            this.GlyphChkBox3_5.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox3_5.TabIndex = 49;
            this.GlyphChkBox3_5.Text = "checkBox16";
            // 
            // GlyphChkBox3_4
            // 
            this.GlyphChkBox3_4.Location = new System.Drawing.Point(232, 46);
            this.GlyphChkBox3_4.Name = "GlyphChkBox3_4";
            this.GlyphChkBox3_4.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox3_4.TabIndex = 48;
            this.GlyphChkBox3_4.Text = "checkBox17";
            // 
            // GlyphChkBox3_3
            // 
            this.GlyphChkBox3_3.Location = new System.Drawing.Point(216, 46);
            this.GlyphChkBox3_3.Name = "GlyphChkBox3_3";
            this.GlyphChkBox3_3.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox3_3.TabIndex = 47;
            this.GlyphChkBox3_3.Text = "checkBox18";
            // 
            // GlyphChkBox3_2
            // 
            this.GlyphChkBox3_2.Location = new System.Drawing.Point(200, 46);
            this.GlyphChkBox3_2.Name = "GlyphChkBox3_2";
            this.GlyphChkBox3_2.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox3_2.TabIndex = 46;
            this.GlyphChkBox3_2.Text = "checkBox19";
            // 
            // GlyphChkBox3_1
            // 
            this.GlyphChkBox3_1.Location = new System.Drawing.Point(184, 46);
            this.GlyphChkBox3_1.Name = "GlyphChkBox3_1";
            this.GlyphChkBox3_1.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox3_1.TabIndex = 45;
            this.GlyphChkBox3_1.Text = "checkBox20";
            // 
            // GlyphChkBox2_5
            // 
            this.GlyphChkBox2_5.Location = new System.Drawing.Point(248, 28);
            this.GlyphChkBox2_5.Name = "GlyphChkBox2_5";
            this.GlyphChkBox2_5.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox2_5.TabIndex = 44;
            this.GlyphChkBox2_5.Text = "checkBox6";
            // 
            // GlyphChkBox2_4
            // 
            this.GlyphChkBox2_4.Location = new System.Drawing.Point(232, 28);
            this.GlyphChkBox2_4.Name = "GlyphChkBox2_4";
            this.GlyphChkBox2_4.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox2_4.TabIndex = 43;
            this.GlyphChkBox2_4.Text = "checkBox7";
            // 
            // GlyphChkBox2_3
            // 
            this.GlyphChkBox2_3.Location = new System.Drawing.Point(216, 28);
            this.GlyphChkBox2_3.Name = "GlyphChkBox2_3";
            this.GlyphChkBox2_3.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox2_3.TabIndex = 42;
            this.GlyphChkBox2_3.Text = "checkBox8";
            // 
            // GlyphChkBox2_2
            // 
            this.GlyphChkBox2_2.Location = new System.Drawing.Point(200, 28);
            this.GlyphChkBox2_2.Name = "GlyphChkBox2_2";
            this.GlyphChkBox2_2.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox2_2.TabIndex = 41;
            this.GlyphChkBox2_2.Text = "checkBox9";
            // 
            // GlyphChkBox2_1
            // 
            this.GlyphChkBox2_1.Location = new System.Drawing.Point(184, 28);
            this.GlyphChkBox2_1.Name = "GlyphChkBox2_1";
            this.GlyphChkBox2_1.Size = new System.Drawing.Size(16, 18);
            this.GlyphChkBox2_1.TabIndex = 40;
            this.GlyphChkBox2_1.Text = "checkBox10";
            // 
            // GlyphChkBox1_5
            // 
            this.GlyphChkBox1_5.Location = new System.Drawing.Point(248, 9);
            this.GlyphChkBox1_5.Name = "GlyphChkBox1_5";
            this.GlyphChkBox1_5.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox1_5.TabIndex = 39;
            this.GlyphChkBox1_5.Text = "checkBox5";
            // 
            // GlyphChkBox1_4
            // 
            this.GlyphChkBox1_4.Location = new System.Drawing.Point(232, 9);
            this.GlyphChkBox1_4.Name = "GlyphChkBox1_4";
            this.GlyphChkBox1_4.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox1_4.TabIndex = 38;
            this.GlyphChkBox1_4.Text = "checkBox4";
            // 
            // GlyphChkBox1_3
            // 
            this.GlyphChkBox1_3.Location = new System.Drawing.Point(216, 9);
            this.GlyphChkBox1_3.Name = "GlyphChkBox1_3";
            this.GlyphChkBox1_3.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox1_3.TabIndex = 37;
            this.GlyphChkBox1_3.Text = "checkBox3";
            // 
            // GlyphChkBox1_2
            // 
            this.GlyphChkBox1_2.Location = new System.Drawing.Point(200, 9);
            this.GlyphChkBox1_2.Name = "GlyphChkBox1_2";
            this.GlyphChkBox1_2.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox1_2.TabIndex = 36;
            this.GlyphChkBox1_2.Text = "checkBox2";
            // 
            // GlyphChkBox1_1
            // 
            this.GlyphChkBox1_1.Location = new System.Drawing.Point(184, 9);
            this.GlyphChkBox1_1.Name = "GlyphChkBox1_1";
            this.GlyphChkBox1_1.Size = new System.Drawing.Size(16, 19);
            this.GlyphChkBox1_1.TabIndex = 35;
            this.GlyphChkBox1_1.Text = "checkBox1";
            // 
            // txtClaim
            // 
            this.txtClaim.Location = new System.Drawing.Point(136, 360);
            this.txtClaim.Name = "txtClaim";
            this.txtClaim.ReadOnly = true;
            this.txtClaim.Size = new System.Drawing.Size(144, 22);
            this.txtClaim.TabIndex = 136;
            // 
            // lblClaim
            // 
            this.lblClaim.Location = new System.Drawing.Point(8, 360);
            this.lblClaim.Name = "lblClaim";
            this.lblClaim.Size = new System.Drawing.Size(104, 18);
            this.lblClaim.TabIndex = 137;
            this.lblClaim.Text = "Claimed";
            // 
            // comCharList
            // 
            this.comCharList.Items.AddRange(new object[] {
            "CP437: U.S. Standard",
            "CP737: Greek(DOS)",
            "CP850: Multilingual(Latin-1)",
            "CP852: Slavic(Latin-2)",
            "CP857: Turkish(DOS)",
            "CP858: Multilingual(Euro)",
            "CP860: Portuguese",
            "CP863: Canadian French",
            "CP865: Nordic",
            "CP866: Cyrillic(DOS)",
            "CP932: Japanese",
            "CP1253: Greek(Windows)",
            "CP1254: Turkish(Windows)",
            "CP1257: Baltic(Windows)"});
            this.comCharList.Location = new System.Drawing.Point(632, 39);
            this.comCharList.Name = "comCharList";
            this.comCharList.Size = new System.Drawing.Size(224, 20);
            this.comCharList.TabIndex = 138;
            this.comCharList.Text = "CharacterSet";
            this.comCharList.SelectedIndexChanged += new System.EventHandler(this.comCharList_SelectedIndexChanged);
            // 
            // mainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
            this.ClientSize = new System.Drawing.Size(864, 544);
            this.Controls.Add(this.comCharList);
            this.Controls.Add(this.lblClaim);
            this.Controls.Add(this.txtClaim);
            this.Controls.Add(this.groupGlyph);
            this.Controls.Add(this.groupDirectIO);
            this.Controls.Add(this.groupWindowProperties);
            this.Controls.Add(this.groupDisplayProperties);
            this.Controls.Add(this.btnDisplayTextAt);
            this.Controls.Add(this.btnRefreshWindow);
            this.Controls.Add(this.btnReadCharAtCursor);
            this.Controls.Add(this.btnDestroyWindow);
            this.Controls.Add(this.btnCreateWindow);
            this.Controls.Add(this.btnScrollText);
            this.Controls.Add(this.btnClearText);
            this.Controls.Add(this.txtDisplayText);
            this.Controls.Add(this.txtCheckHealthText);
            this.Controls.Add(this.txtDeviceName);
            this.Controls.Add(this.txtDeviceDesc);
            this.Controls.Add(this.txtSvcObjVer);
            this.Controls.Add(this.txtSvcObjDesc);
            this.Controls.Add(this.txtState);
            this.Controls.Add(this.btnDisplayText);
            this.Controls.Add(this.lblCheckHealthText);
            this.Controls.Add(this.btnProperties);
            this.Controls.Add(this.btnStatistics);
            this.Controls.Add(this.btnCheckHealth);
            this.Controls.Add(this.lblDeviceName);
            this.Controls.Add(this.lblDeviceDesc);
            this.Controls.Add(this.lblSvcObjVer);
            this.Controls.Add(this.lblSvcObjDesc);
            this.Controls.Add(this.lblState);
            this.Controls.Add(this.chkDeviceEnabled);
            this.Controls.Add(this.lblLineDisplayList);
            this.Controls.Add(this.trvLineDisplay);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnRelease);
            this.Controls.Add(this.btnClaim);
            this.Controls.Add(this.btnOpen);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "mainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Caldanex - Line Display";
            this.Load += new System.EventHandler(this.mainForm_Load);
            this.groupDisplayProperties.ResumeLayout(false);
            this.groupDisplayProperties.PerformLayout();
            this.groupWindowProperties.ResumeLayout(false);
            this.groupWindowProperties.PerformLayout();
            this.groupDirectIO.ResumeLayout(false);
            this.groupDirectIO.PerformLayout();
            this.groupGlyph.ResumeLayout(false);
            this.groupGlyph.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
		#endregion Constructor, Destructor

        #region Main program

		/// <summary>
		/// STAThread is required because Windows Forms needs a single-threaded apartment on the UI
		/// thread.
		/// </summary>
		[STAThread] static void Main() 
		{
			Application.Run(new mainForm());
		}
		#endregion Main program

		/// <summary>
		/// The event handlers are attached before the first listing, so a device plugged in right
		/// after load still triggers a rebuild.
		/// </summary>
		private void mainForm_Load(object sender, System.EventArgs e)
		{
			posExpl = new PosExplorer();
			posExpl.DeviceAddedEvent += new DeviceChangedEventHandler(posExpl_DeviceAddedEvent);
			posExpl.DeviceRemovedEvent += new DeviceChangedEventHandler(posExpl_DeviceRemovedEvent);
			PopulateDeviceTree();
		}

		/// <summary>
		/// Find Line Display devices and show them as a tree list
		/// </summary>
		private void PopulateDeviceTree()
		{
			// Re-reads the explorer's list each time; after a hot-plug event the explorer is
			// refreshed first so this list is current.
			posDevicesInfo = posExpl.GetDevices(DeviceType.LineDisplay);

			// Clearing first means a rebuild never shows duplicates; existing nodes and any
			// selection are discarded.
			trvLineDisplay.Nodes.Clear();
			for (int i = 0; i < posDevicesInfo.Count; i++)
			{
				// Only entries whose hardware ID contains the vendor-ID substring are shown; all
				// other line displays are skipped.
				string hwid = posDevicesInfo[i].HardwareId;
				//get vendor ID
				if (hwid.IndexOf("Vid_0d3a") != -1)
				{
					TreeNode node = new TreeNode(posDevicesInfo[i].ServiceObjectName);
					// The DeviceInfo is kept in the node's Tag so btnOpen_Click can create the
					// device from the selected node.
					node.Tag = posDevicesInfo[i];
					trvLineDisplay.Nodes.Add(node);

					// Open becomes available as soon as one matching device is found.
					btnOpen.Enabled = true;
				}
			}

			if(trvLineDisplay.Nodes.Count == 0)
			{
				// With no matching device, every device control is turned off, including those an
				// earlier Open had turned on.
				MessageBox.Show("There is no Caldanex Line Display in your system", "Caldanex - LineDisplay");
				// Disable all buttons
				btnOpen.Enabled			= false;
				btnClaim.Enabled		= false;
				btnRelease.Enabled		= false;
				btnClose.Enabled		= false;
				btnStatistics.Enabled	= false;
				btnProperties.Enabled	= false;
				btnCheckHealth.Enabled	= false;
				groupGlyph.Enabled = false;
				groupWindowProperties.Enabled = false;
				groupDisplayProperties.Enabled = false;
				txtDisplayText.Enabled = false;
				groupDisplayProperties.Enabled = false;
                btnDisplayText.Enabled = false;
                btnClearText.Enabled = false;
                btnScrollText.Enabled = false;
				btnCreateWindow.Enabled = false;
				btnDestroyWindow.Enabled = false;
				btnReadCharAtCursor.Enabled = false;
				btnRefreshWindow.Enabled = false;
				btnDirectIO.Enabled = false;
				btnDefineGlyph.Enabled = false;
				btnDisplayTextAt.Enabled = false;
				groupGlyph.Enabled = false;
				groupDirectIO.Enabled = false;
				txtCheckHealthText.Enabled = false;

            }
            else
            {
				if(trvLineDisplay.Nodes.Count > 1)
					btnOpen.Enabled = true;   
             	// Open was already enabled inside the loop whenever a node was added; giving the
             	// tree focus lets a node be picked right away.
             	trvLineDisplay.Select();
            }			
		}

		private void btnStatistics_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The statistics form receives the shared device object and is shown without
				// blocking this form.
				StatisticsForm	 statForm = new StatisticsForm(selectedLineDisplay);
				statForm.Show();
				btnStatistics.FindForm();			    
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");  
			} 
		}

		private void posExpl_DeviceAddedEvent(object sender, DeviceChangedEventArgs e)
		{
			// Device events may arrive off the UI thread, so the handler re-posts itself with
			// BeginInvoke and returns; only the UI-thread run touches the tree.
			if (InvokeRequired) { BeginInvoke(new DeviceChangedEventHandler(posExpl_DeviceAddedEvent), sender, e); return; }
			// Refresh updates the explorer's device list before PopulateDeviceTree reads it again.
			posExpl.Refresh();
			PopulateDeviceTree();
		}

		private void posExpl_DeviceRemovedEvent(object sender, DeviceChangedEventArgs e)
		{
			// Same marshalling as the added event: the tree is rebuilt only on the UI thread.
			if (InvokeRequired) { BeginInvoke(new DeviceChangedEventHandler(posExpl_DeviceRemovedEvent), sender, e); return; }
			posExpl.Refresh();
			PopulateDeviceTree();
		}

		private void btnOpen_Click(object sender, System.EventArgs e)
		{
			try 
			{
				if (trvLineDisplay.SelectedNode.Index != -1)
				{
				    // CreateInstance returns a common POS object that is cast to LineDisplay; the
				    // Tag holds the DeviceInfo stored by PopulateDeviceTree.
				    selectedLineDisplay = (LineDisplay) posExpl.CreateInstance((DeviceInfo) trvLineDisplay.SelectedNode.Tag);
					// Open must succeed before any property can be read, so RefreshData and the
					// enabling below come after it; if it throws, the catch leaves the controls
					// unchanged.
					selectedLineDisplay.Open();
                
                    RefreshData();

                    btnOpen.Enabled = false;
                    btnClaim.Enabled = true;
                    btnClose.Enabled = true;
                    btnProperties.Enabled = true;
                    // Starting the timer here makes RefreshData repeat every 200 ms until
                    // btnClose_Click stops it.
                    tmrDataRefresh.Enabled = true;

					txtDisplayText.Enabled = true;
					groupDisplayProperties.Enabled = true;
                    btnDisplayText.Enabled = true;
                    btnClearText.Enabled = true;
                    btnScrollText.Enabled = true;
					btnCreateWindow.Enabled = true;
					btnDestroyWindow.Enabled = true;
					btnReadCharAtCursor.Enabled = true;
					btnRefreshWindow.Enabled = true;
					btnDirectIO.Enabled = true;
					btnDefineGlyph.Enabled = true;
					btnDisplayTextAt.Enabled = true;
					groupGlyph.Enabled = true;
					groupDirectIO.Enabled = true;
					comBoxDisplayText.Enabled = true;

					txtCheckHealthText.Enabled = true;

					txtDeviceDesc.Enabled = true;
					txtDeviceName.Enabled = true;
					txtState.Enabled = true;
					txtCheckHealthText.Enabled = true;
					txtSvcObjVer.Enabled = true;
					txtSvcObjDesc.Enabled = true;
					// Device Enabled stays off after Open and is turned on only in btnClaim_Click
					// once the device reports it is claimed.
					chkDeviceEnabled.Enabled = false;
 				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		private void btnClaim_Click(object sender, System.EventArgs e)
		{
			try
			{
                // Waits up to 2000 milliseconds for exclusive access; a timeout or refusal shows
                // as the exception message.
                selectedLineDisplay.Claim(2000);

			}
			catch (Exception ex)
			{
                MessageBox.Show(ex.Message, "Caldanex - Exception");
			}

			// Checked even after a failed Claim, so the controls follow the device's actual claim
			// state and not whether the call threw.
			if (selectedLineDisplay.Claimed)
			{
				// Shows the device's current enabled state instead of assuming it is off after a
				// claim.
				chkDeviceEnabled.Checked = selectedLineDisplay.DeviceEnabled;
				btnRelease.Enabled = true;
				btnCheckHealth.Enabled = true;
				btnStatistics.Enabled = true;
				chkDeviceEnabled.Enabled = true;
				// Window properties become editable only once the device is claimed.
				groupWindowProperties.Enabled = true;
			}
		}

		private void btnRelease_Click(object sender, System.EventArgs e)
		{
			try
			{
				selectedLineDisplay.Release();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}

			// As with Claim, the device's reported state decides whether the claim-only controls
			// are turned off.
			if (!selectedLineDisplay.Claimed)
			{
				chkDeviceEnabled.Enabled = false;
				btnRelease.Enabled = false;
				btnCheckHealth.Enabled = false;
				btnStatistics.Enabled = false;
			}
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			try
			{
                // If Close throws, the statements after it are skipped, so the controls stay as
                // they were and the device can still be used.
                selectedLineDisplay.Close();

                btnOpen.Enabled = true;
                btnClaim.Enabled = false;
                btnRelease.Enabled = false;
                btnClose.Enabled = false;
                btnCheckHealth.Enabled = false;
                btnStatistics.Enabled = false;
                btnProperties.Enabled = false;
                chkDeviceEnabled.Enabled = false;
                // Stopping the timer here keeps RefreshData from polling a closed device.
                tmrDataRefresh.Enabled = false;
				txtDisplayText.Enabled = false;
				groupDisplayProperties.Enabled = false;
                btnDisplayText.Enabled = false;
                btnClearText.Enabled = false;
                btnScrollText.Enabled = false;
				btnCreateWindow.Enabled = false;
				btnDestroyWindow.Enabled = false;
				btnReadCharAtCursor.Enabled = false;
				btnRefreshWindow.Enabled = false;
				btnDirectIO.Enabled = false;
				btnDefineGlyph.Enabled = false;
				btnDisplayTextAt.Enabled = false;
				groupGlyph.Enabled = false;
				groupDirectIO.Enabled = false;
				groupWindowProperties.Enabled = false;

            }
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		private void btnCheckHealth_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Runs the External level check, then shows the text the service object left in
				// CheckHealthText.
				selectedLineDisplay.CheckHealth(HealthCheckLevel.External);
				txtCheckHealthText.Text = selectedLineDisplay.CheckHealthText;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		private void btnProperties_Click(object sender, System.EventArgs e)
		{
			try
			{
				PropertiesForm propForm = new PropertiesForm(selectedLineDisplay);
				propForm.Show();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}

		}

		/// <summary>
		/// Turns each byte into the char with the same code, so {72, 105} gives "Hi"; an empty
		/// array gives "".
		/// </summary>
		private static String ConvertToString(byte[] data)
		{
			string strTmp = "";

			for (int i = 0; i < data.Length; i++)
				strTmp += Convert.ToChar(data[i]);

			return strTmp;
		}


		private void chkDeviceEnabled_Click(object sender, System.EventArgs e)
		{
			// The checkbox state is written straight to DeviceEnabled; a refused change throws
			// here, and this handler has no catch.
			selectedLineDisplay.DeviceEnabled = chkDeviceEnabled.Checked;
			if(selectedLineDisplay.DeviceEnabled)
			{
				// Syncs the code page list with the device; a code page not in the list maps to
				// -1, which clears the selection. Setting the index raises
				// comCharList_SelectedIndexChanged, which writes the same code page back.
				comCharList.SelectedIndex = CodePageNumber_to_Index(selectedLineDisplay.CharacterSet);
			}

		}

		/// <summary>
		/// Reads only status values, so it can run on every timer tick.
		/// </summary>
		private void RefreshData()
		{
			txtCheckHealthText.Text = selectedLineDisplay.CheckHealthText;
			txtState.Text = selectedLineDisplay.State.ToString();
			txtSvcObjDesc.Text = selectedLineDisplay.ServiceObjectDescription;
			txtSvcObjVer.Text = selectedLineDisplay.ServiceObjectVersion.ToString();
			txtDeviceDesc.Text = selectedLineDisplay.DeviceDescription;
			txtDeviceName.Text = selectedLineDisplay.DeviceName;
			txtClaim.Text = selectedLineDisplay.Claimed.ToString();
		}

		private void tmrDataRefresh_Tick(object sender, System.EventArgs e)
		{			
            RefreshData();
		}


		private void btnDestroyWindow_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The number is read before DestroyWindow because it names the window being
				// removed from the list.
				string window = selectedLineDisplay.CurrentWindow.ToString();
				selectedLineDisplay.DestroyWindow();
				// Matches by string, the same form btnCreateWindow_Click adds; removing a string
				// that is not in the list does nothing.
				comBoxCreateWindow.Items.Remove(window);	
				// Reloads the window and marquee boxes from whatever window the device now reports
				// as current.
				UpdateLineDisplay();	
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");

			}
			
		}

		/// <summary>
		/// Copies the current window's settings into the controls. Changing a text box's Text
		/// raises its TextChanged handler, which writes the value back to the device, so this
		/// method also pushes those values.
		/// </summary>
		private void UpdateLineDisplay()
		{
			comBoxCreateWindow.Text = selectedLineDisplay.CurrentWindow.ToString();
			txtICW.Text = selectedLineDisplay.InterCharacterWait.ToString();
			txtBlinkRate.Text = selectedLineDisplay.BlinkRate.ToString();
			txtUWait.Text = selectedLineDisplay.MarqueeUnitWait.ToString();
			txtRWait.Text = selectedLineDisplay.MarqueeRepeatWait.ToString();
			// Each marquee type is tested separately; a value outside these six leaves the combo
			// text as it was.
			if(selectedLineDisplay.MarqueeType == DisplayMarqueeType.Down)
				comBoxMarqueeType.Text = "Down";
			if(selectedLineDisplay.MarqueeType == DisplayMarqueeType.Up)
				comBoxMarqueeType.Text = "Up";
			if(selectedLineDisplay.MarqueeType == DisplayMarqueeType.Left)
				comBoxMarqueeType.Text = "Left";
			if(selectedLineDisplay.MarqueeType == DisplayMarqueeType.Right)
				comBoxMarqueeType.Text = "Right";
			if(selectedLineDisplay.MarqueeType == DisplayMarqueeType.Init)
				comBoxMarqueeType.Text = "Init";
			if(selectedLineDisplay.MarqueeType == DisplayMarqueeType.None)
				comBoxMarqueeType.Text = "None";
			// Any format other than Place is shown as Walk.
			if(selectedLineDisplay.MarqueeFormat == DisplayMarqueeFormat.Place)
				comBoxMarqueeFormat.Text = "Place";
			else
				comBoxMarqueeFormat.Text = "Walk";
		}

		private void btnCreateWindow_Click(object sender, System.EventArgs e)
		{
			try
			{		
				// Each box must hold an integer; Convert.ToInt32 throws FormatException on text
				// such as "" or "a", and the catch reports it before CreateWindow is called.
				int viewportRow = Convert.ToInt32(txtviewportRow.Text);
				int viewportColumn = Convert.ToInt32(txtViewportColumn.Text);
				int viewportHeight = Convert.ToInt32(txtViewportHeight.Text);
				int viewportWidth = Convert.ToInt32(txtViewportWidth.Text);
				int windowHeight = Convert.ToInt32(txtWindowHeight.Text);
				int windowWidth = Convert.ToInt32(txtWindowWidth.Text);

				// With the default boxes this asks for a viewport at row 0, column 3 that is 2
				// high and 3 wide, over a window 2 rows by 5 columns.
				selectedLineDisplay.CreateWindow(viewportRow, viewportColumn, viewportHeight,
					viewportWidth, windowHeight, windowWidth);

				// The new window's number is read after CreateWindow and added to the selector,
				// which starts with only window 0.
				comBoxCreateWindow.Items.Add(selectedLineDisplay.CurrentWindow.ToString());
				UpdateLineDisplay();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
			
		}

	
		private void btnDisplayText_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Normal is the fallback; any combo text other than Blink, Reverse or BlinkReverse
				// keeps it.
				DisplayTextMode mode = DisplayTextMode.Normal;
				if(comBoxDisplayText.Text == "Blink")
					mode = DisplayTextMode.Blink;
				if(comBoxDisplayText.Text == "Reverse")
					mode = DisplayTextMode.Reverse;
				if(comBoxDisplayText.Text == "BlinkReverse")
					mode = DisplayTextMode.BlinkReverse;


				// Needed to pass special characters to the LineDisplay
				// Backslashes should need no special consideration.
				string Text = txtDisplayText.Text.Replace("ESC", ((char)(27)).ToString()).
							  Replace("CRLF",((char)(10)).ToString()).
						      Replace("CR", ((char)(13)).ToString());

				// The typed markers become control characters before sending: ESC becomes char 27,
				// CRLF a single char 10, and CR char 13. CRLF is replaced before CR so that, for
				// example, "ACRLFB" becomes "A", char 10, "B" and not char 13 followed by "LF".
				selectedLineDisplay.DisplayText(Text, mode);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");

			}	
		}

		private void btnDisplayTextAt_Click(object sender, System.EventArgs e)
		{	
			try
			{
				DisplayTextMode mode = DisplayTextMode.Normal;
				// The X box supplies the column and the Y box the row; DisplayTextAt takes the row
				// first.
				int column = Convert.ToInt32(txtX.Text);
				int row = Convert.ToInt32(txtY.Text);
				if(comBoxDisplayText.Text == "Blink")
					mode = DisplayTextMode.Blink;
				if(comBoxDisplayText.Text == "Reverse")
					mode = DisplayTextMode.Reverse;
				if(comBoxDisplayText.Text == "BlinkReverse")
					mode = DisplayTextMode.BlinkReverse;

				// Same marker replacement, in the same order, as btnDisplayText_Click.
				string Text = txtDisplayText.Text.Replace("ESC", ((char)(27)).ToString()).
					Replace("CRLF",((char)(10)).ToString()).
					Replace("CR", ((char)(13)).ToString());

				selectedLineDisplay.DisplayTextAt(row, column, Text, mode);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}	
		}

		private void btnClearText_Click(object sender, System.EventArgs e)
		{
			try
			{
				selectedLineDisplay.ClearText();	
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}	
		}

		private void btnScrollText_Click(object sender, System.EventArgs e)
		{
			// Left is the fallback when the combo text matches none of the four directions.
			DisplayScrollText scrollDirection = DisplayScrollText.Left;

			try
			{
				// Compared in lower case, so "UP" and "Up" both select Up.
				if(comBoxDirection.Text.ToLower() == "up")
					scrollDirection = DisplayScrollText.Up;
				else
					if(comBoxDirection.Text.ToLower() == "down")
						scrollDirection = DisplayScrollText.Down;
				else
					if(comBoxDirection.Text.ToLower() == "left")
						scrollDirection = DisplayScrollText.Left;
				else
					if(comBoxDirection.Text.ToLower() == "right")
						scrollDirection = DisplayScrollText.Right;
					
				// The unit count comes from the Scroll Units box; non-numeric text throws and is
				// reported by the catch.
				selectedLineDisplay.ScrollText(scrollDirection,Convert.ToInt32(txtUnit.Text));
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}				
		}


		private void btnRefreshWindow_Click(object sender, System.EventArgs e)
		{
			try
			{	
				string window = selectedLineDisplay.CurrentWindow.ToString();
				// Refreshes the device's current window, going through its string form back to an
				// int.
				selectedLineDisplay.RefreshWindow(int.Parse(window));
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}	
		}

		/// <summary>
		/// Packs the flags into bits: flag b sets bit b of a 64-bit value, and the low 7 bytes are
		/// returned least significant first, so byte k holds flags 8k to 8k+7. Flags above index 55
		/// are not copied into the result. Example: only flag 4 set gives byte 0 = 16 and the rest
		/// 0.
		/// </summary>
		private byte[] GetByte(bool[] RowData)
		{
			byte[] sendData = new byte[7];
			ulong result = 0x0000000000000000;

			for(int b = 0; b < RowData.Length; b++)				
				if(RowData[b] == true)  
					result = result + ((ulong)1 <<  b); 

			// Each step masks one byte of the value and shifts it down to the bottom eight bits.
			sendData[0] = (byte)(result & (ulong)0x00000000000000FF); 
			sendData[1] = (byte)((result & (ulong)0x000000000000FF00) >> 8); 
			sendData[2] = (byte)((result & (ulong)0x0000000000FF0000) >> 16); 
			sendData[3] = (byte)((result & (ulong)0x00000000FF000000) >> 24); 
			sendData[4] = (byte)((result & (ulong)0x000000FF00000000) >> 32); 
			sendData[5] = (byte)((result & (ulong)0x0000FF0000000000) >> 40);
			sendData[6] = (byte)((result & (ulong)0x00FF000000000000) >> 48);

			return sendData;

		}
	
		private void btnDefineGlyph_Click(object sender, System.EventArgs e)
		{
			// Seven rows of eight flags, one byte per glyph row after GetByte. In each row, column
			// 5 goes to bit 0 and column 1 to bit 4, and the top three bits are always clear.
			// Example: in row 1, ticking only GlyphChkBox1_1 makes the first byte 16, and ticking
			// only GlyphChkBox1_5 makes it 1.
			bool[] RowData = new bool[56] {
			GlyphChkBox1_5.Checked, GlyphChkBox1_4.Checked, GlyphChkBox1_3.Checked, GlyphChkBox1_2.Checked, 
			GlyphChkBox1_1.Checked, false, false, false, 
			GlyphChkBox2_5.Checked, GlyphChkBox2_4.Checked, GlyphChkBox2_3.Checked, GlyphChkBox2_2.Checked, 
			GlyphChkBox2_1.Checked, false, false, false, 
			GlyphChkBox3_5.Checked, GlyphChkBox3_4.Checked, GlyphChkBox3_3.Checked, GlyphChkBox3_2.Checked, 
			GlyphChkBox3_1.Checked, false, false, false, 
			GlyphChkBox4_5.Checked, GlyphChkBox4_4.Checked, GlyphChkBox4_3.Checked, GlyphChkBox4_2.Checked, 
			GlyphChkBox4_1.Checked, false, false, false, 
			GlyphChkBox5_5.Checked, GlyphChkBox5_4.Checked, GlyphChkBox5_3.Checked, GlyphChkBox5_2.Checked, 
			GlyphChkBox5_1.Checked, false, false, false, 
			GlyphChkBox6_5.Checked, GlyphChkBox6_4.Checked, GlyphChkBox6_3.Checked, GlyphChkBox6_2.Checked, 
			GlyphChkBox6_1.Checked, false, false, false, 
			GlyphChkBox7_5.Checked, GlyphChkBox7_4.Checked, GlyphChkBox7_3.Checked, GlyphChkBox7_2.Checked, 
			GlyphChkBox7_1.Checked, false, false, false
			};

			try
			{
				// The character code is taken from the Glyph Code box, "65" by default, and the
				// seven row bytes define its pattern.
				selectedLineDisplay.DefineGlyph(Convert.ToInt32(txtGlyphCode.Text),GetByte(RowData));
				
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}		

		}

		private void btnReadCharAtCursor_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The returned character code is shown as a decimal number, not as a character.
				int Data = selectedLineDisplay.ReadCharacterAtCursor();
				string Text = Convert.ToString(Data);
				txtOutCharacter.Text = Text;

			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}				
			
		}

		/// <summary>
		/// Runs on every edit, so each keystroke is sent to the device; an empty box throws
		/// FormatException and shows a message before the next digit is typed.
		/// </summary>
		private void txtBlinkRate_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				selectedLineDisplay.BlinkRate = Convert.ToInt32(txtBlinkRate.Text);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}	
		}

		/// <summary>
		/// Same per-keystroke write as the blink rate, here for the inter-character wait.
		/// </summary>
		private void txtICW_TextChanged(object sender, System.EventArgs e)
		{

			try
			{
				selectedLineDisplay.InterCharacterWait = Convert.ToInt32(txtICW.Text);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}


		private void comBoxMarqueeType1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				// None is the fallback, so an unmatched text, including "None", sets None.
				DisplayMarqueeType combType = DisplayMarqueeType.None;
				if(comBoxMarqueeType.Text == "Init")
					combType = DisplayMarqueeType.Init;
				else
					if(comBoxMarqueeType.Text == "Up")
						combType = DisplayMarqueeType.Up;
				else
					if(comBoxMarqueeType.Text == "Down")
						combType = DisplayMarqueeType.Down;
				else
					if(comBoxMarqueeType.Text == "Left")
						combType = DisplayMarqueeType.Left;
				else
					if(comBoxMarqueeType.Text == "Right")
						combType = DisplayMarqueeType.Right;

				selectedLineDisplay.MarqueeType = combType;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}	
		}

		private void comBoxMarqueeFormat_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Any text other than exactly "Place" sets Walk, including the initial "walk".
				if(comBoxMarqueeFormat.Text == "Place")
					selectedLineDisplay.MarqueeFormat = DisplayMarqueeFormat.Place;
				else
					selectedLineDisplay.MarqueeFormat = DisplayMarqueeFormat.Walk;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}	
		}

		private void comBoxCreateWindow_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A removed window can leave no item selected; without this return, int.Parse would
			// run on text that no longer names a listed window.
			if (comBoxCreateWindow.SelectedIndex == -1)	// Mono: removing the selected (destroyed) window selects nothing
				return;
			// Selects the chosen window on the device, then reloads its settings into the boxes.
			selectedLineDisplay.CurrentWindow = int.Parse(comBoxCreateWindow.Text);
			UpdateLineDisplay();
		}
	
		/// <summary>
		/// int.Parse throws on empty or non-numeric text, so clearing the box shows a message until
		/// a number is typed.
		/// </summary>
		private void txtUWait_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				selectedLineDisplay.MarqueeUnitWait = int.Parse(txtUWait.Text);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}	
		}

		/// <summary>
		/// Same handling as the unit wait, for the repeat wait.
		/// </summary>
		private void txtRWait_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				selectedLineDisplay.MarqueeRepeatWait = int.Parse(txtRWait.Text);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}	
		}

		/// <summary>
		/// Enables the two parameter boxes according to what btnDirectIO_Click reads for each
		/// command: Parameter 1 for indexes 7, 15, 20, 21, 28, 29, 32, 33 and 34, and Parameter 2
		/// for 15, 21, 26 and 32. With no selection (-1), no case matches and the boxes keep their
		/// state.
		/// </summary>
		private void comboDirectIOCommand_SelectedIndexChanged(object sender, System.EventArgs e)
		{		
			//if Parameter1, Parameter2 is really necessary and parameter format
			switch(comboDirectIOCommand.SelectedIndex)
			{
					//MOVE_CURSER_LEFT
				case 0:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MOVE_CURSER_RIGHT
				case 1:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MOVE_CURSER_DOWN
				case 2:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MOVE_CURSER_HOME
				case 3:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//CLEAR_SCREEN
				case 4:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MOVE_CURSER_LEFT_MOST
				case 5:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//CLR_CURSER_LINE
				case 6:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//PHP_OR_COMMAND_MODE
				case 7:
					txtParam1.Enabled = true;
					txtParam2.Enabled = false;
					break;
					//INIT_DISPLAY
				case 8:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//EURO_DOLLAR_ENABLE
				case 9:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//OVERWRITE_MODE
				case 10:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//V_SCROLL_MODE
				case 11:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//H_SCROLL_MODE
				case 12:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MOVE_CURSER_UP
				case 13:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MOVE_CURSER_RIGHT_MOST
				case 14:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MOVE_CURSER_SPECIFIED
				case 15:
					txtParam1.Enabled = true;
					txtParam2.Enabled = true;
					break;
					//SHOW_VERSION
				case 16:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MOVE_CURSER_BOTTOM
				case 17:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MOVE_CURSER_ON
				case 18:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MOVE_CURSER_OFF
				case 19:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//BLINK_DISPLAY
				case 20:
					txtParam1.Enabled = true;
					txtParam2.Enabled = false;
					break;
					//BYTE_ARRAY
				case 21:
					txtParam1.Enabled = true;
					txtParam2.Enabled = true;
					break;
					//MARK_COMMA
				case 22:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MARK_PERIOD
				case 23:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//MARK_SEMICOLON
				case 24:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//CLEAR_MARK
				case 25:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//SET_DISPLAY_COUNTER
				case 26:
					txtParam1.Enabled = false;
					txtParam2.Enabled = true;
					break;
					//DISPLAY_COUNTER
				case 27:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//INTERNATIONAL_CHAR_SET
				case 28:
					txtParam1.Enabled = true;
					txtParam2.Enabled = false;
					break;
					//BRIGHTNESS_ADJ
				case 29:
					txtParam1.Enabled = true;
					txtParam2.Enabled = false;
					break;
					//SET_USRDEF_CHAR
				case 30:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//CANCEL_USRDEF_CHAR
				case 31:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
					//DEFINE_USRDEF_CHAR
				case 32:
					txtParam1.Enabled = true;
					txtParam2.Enabled = true;
					break;
					//DELETE_USRDEF_CHAR
				case 33:
					txtParam1.Enabled = true;
					txtParam2.Enabled = false;
					break;
					//SET_CODE_PAGE
				case 34:
					txtParam1.Enabled = true;
					txtParam2.Enabled = false;
					break;
					//EURO_DOLLAR_DISABLE
				case 35:
					txtParam1.Enabled = false;
					txtParam2.Enabled = false;
					break;
			}
		}

		/// <summary>
		/// if format is not corrected, Convert.ToInt16 will throw error 
		/// </summary>
		/// <returns></returns>
		private byte[] GetDataArray()
		{
			// Parses Parameter 2 as comma-separated numbers, so the default "27,64" gives {27,
			// 64}. Spaces around a number are accepted, but an empty entry such as in "27,,64" or
			// an empty box throws FormatException. Values are parsed as 16-bit and then truncated
			// to 8 bits, so 300 becomes 44 and -1 becomes 255.
			string tempStr = txtParam2.Text;
			string[] SplitText =null;
			SplitText = tempStr.Split(',');
			byte[] data = new byte[SplitText.Length];

			for(int i = 0; i < SplitText.Length; i++)
				data[i] = (byte)(Convert.ToInt16(SplitText[i]));

			return data;
			
		}

		private void txtBR_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Written on each keystroke, as with the other property boxes; the box starts at
				// 100.
				selectedLineDisplay.DeviceBrightness = int.Parse(txtBR.Text);

			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex -Exception");
			}	
		}


		/// <summary>
		/// Inverse of the table in comCharList_SelectedIndexChanged; the returned index must match
		/// the order of the code page list. An unknown code page returns -1.
		/// </summary>
		private int CodePageNumber_to_Index(int CodePage)
		{
			switch(CodePage)
			{
				case 437:
					return 0;

				case 737:
					return 1;

				case 850:
					return 2;

				case 852:
					return 3;

				case 857:
					return 4;

				case 858:
					return 5;

				case 860:
					return 6;

				case 863:
					return 7;

				case 865:
					return 8;

				case 866:
					return 9;

				case 932:
					return 10;

				case 1253:
					return 11;

				case 1254:
					return 12;

				case 1257:
					return 13;

				default:
					return -1;
			}
		}



		/// <summary>
		/// Maps the list position to a code page number in the same order as the list items, for
		/// example index 2 to 850.
		/// </summary>
		private void comCharList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int code_page;
			switch(comCharList.SelectedIndex)
			{
				case 0:
					code_page = 437;
					break;

				case 1:
					code_page = 737;
					break;

				case 2:
					code_page = 850;
					break;

				case 3:
					code_page = 852;
					break;

				case 4:
					code_page = 857;
					break;

				case 5:
					code_page = 858;
					break;

				case 6:
					code_page = 860;
					break;

				case 7:
					code_page = 863;
					break;

				case 8:
					code_page = 865;
					break;

				case 9:
					code_page = 866;
					break;

				case 10:
					code_page = 932;
					break;

				case 11:
					code_page = 1253;
					break;

				case 12:
					code_page = 1254;
					break;

				case 13:
					code_page = 1257;
					break;
				default:
					// No selection or an index outside the table leaves the device unchanged;
					// setting -1 again raises no further change.
					comCharList.SelectedIndex = -1;
					return;
			}

			try
			{
				// If the device refuses the code page, the selection is cleared so the list does
				// not show a code page that was not applied.
				selectedLineDisplay.CharacterSet = code_page;
			}
			catch (Exception ex)
			{
				comCharList.SelectedIndex = -1;
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}


		private void btnDirectIO_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Each list entry sends DirectIO command number index + 1, so index 0 sends 1 and
				// index 35 sends 36. The numeric argument and byte array differ per command as
				// each case shows.
				switch(comboDirectIOCommand.SelectedIndex)
				{
					case 0:	//MOVE_CURSER_LEFT
						selectedLineDisplay.DirectIO(1,0,null);
						break;
					case 1:	//MOVE_CURSER_RIGHT
						selectedLineDisplay.DirectIO(2,0,null);
						break;
					case 2:	//MOVE_CURSER_DOWN
						selectedLineDisplay.DirectIO(3,0,null);
						break;
					case 3:	//MOVE_CURSER_HOME
						selectedLineDisplay.DirectIO(4,0,null);
						break;
					case 4: //CLEAR_SCREEN
						selectedLineDisplay.DirectIO(5,0,null);
						break;
					case 5:	//MOVE_CURSER_LEFT_MOST
						selectedLineDisplay.DirectIO(6,0,null);
						break;
					case 6:	//CLR_CURSER_LINE
						selectedLineDisplay.DirectIO(7,0,null);
						break;
					case 7:	//PHP_OR_COMMAND_MODE
						selectedLineDisplay.DirectIO(8,Convert.ToInt32(txtParam1.Text),null);
						break;
					case 8:	//INIT_DISPLAY
						selectedLineDisplay.DirectIO(9,0,null);
						break;
					case 9:	//EURO_DOLLAR_ENABLE
						selectedLineDisplay.DirectIO(10,0,null);
						break;
					case 10: //OVERWRITE_MODE
						selectedLineDisplay.DirectIO(11,0,null);
						break;
					case 11: //V_SCROLL_MODE
						selectedLineDisplay.DirectIO(12,0,null);
						break;
					case 12: //H_SCROLL_MODE
						selectedLineDisplay.DirectIO(13,0,null);
						break;
					case 13: //MOVE_CURSER_UP
						selectedLineDisplay.DirectIO(14,0,null);
						break;
					case 14: //MOVE_CURSER_RIGHT_MOST
						selectedLineDisplay.DirectIO(15,0,null);
						break;
					case 15: //MOVE_CURSER_SPECIFIED
						// Sends 2 as the numeric argument together with the bytes parsed from
						// Parameter 2.
						selectedLineDisplay.DirectIO(16,2,GetDataArray());
						break;
					case 16: //SHOW_VERSION
						selectedLineDisplay.DirectIO(17,0,null);
						break;
					case 17:	//MOVE_CURSER_BOTTOM
						selectedLineDisplay.DirectIO(18,0,null);
						break;
					case 18: //MOVE_CURSER_ON
						selectedLineDisplay.DirectIO(19,0,null);
						break;
					case 19: //MOVE_CURSER_OFF
						selectedLineDisplay.DirectIO(20,0,null);
						break;
					case 20: //BLINK_DISPLAY
						selectedLineDisplay.DirectIO(21,Convert.ToInt32(txtParam1.Text),null);
						break;
					case 21: //BYTE_ARRAY
						// Sends the parsed Parameter 2 bytes with their count; GetDataArray runs
						// twice, so both calls parse the same text.
						selectedLineDisplay.DirectIO(22, GetDataArray().Length, GetDataArray());
						break;
					case 22: //MARK_COMMA
						selectedLineDisplay.DirectIO(23,0,null);
						break;
					case 23:	//MARK_PERIOD
						selectedLineDisplay.DirectIO(24,0,null);
						break;
					case 24:	//MARK_SEMICOLON
						selectedLineDisplay.DirectIO(25,0,null);
						break;
					case 25:	//CLEAR_MARK
						selectedLineDisplay.DirectIO(26,0,null);
						break;
					case 26:	//SET_DISPLAY_COUNTER
						// Sends the parsed Parameter 2 bytes with 0 as the numeric argument.
						selectedLineDisplay.DirectIO(27,0,GetDataArray());
						break;
					case 27:	//DISPLAY_COUNTER
						selectedLineDisplay.DirectIO(28,0,null);
						break;
					case 28:	//INTERNATIONAL_CHAR_SET
						selectedLineDisplay.DirectIO(29,Convert.ToInt32(txtParam1.Text),null);
						break;
					case 29: //BRIGHTNESS_ADJ
						selectedLineDisplay.DirectIO(30,Convert.ToInt32(txtParam1.Text),null);
						break;
					case 30: //SET_USRDEF_CHAR
						selectedLineDisplay.DirectIO(31,0,null);
						break;
					case 31: //CANCEL_USRDEF_CHAR
						selectedLineDisplay.DirectIO(32,0,null);
						break;
					case 32: //DEFINE_USRDEF_CHAR
						// Sends the number in Parameter 1 together with the bytes from Parameter
						// 2.
						selectedLineDisplay.DirectIO(33,Convert.ToInt32(txtParam1.Text), GetDataArray());
						break;
					case 33: //DELETE_USRDEF_CHAR
						selectedLineDisplay.DirectIO(34,Convert.ToInt32(txtParam1.Text),null);
						break;
					case 34: //SET_CODE_PAGE
						selectedLineDisplay.DirectIO(35,Convert.ToInt32(txtParam1.Text),null);
						break;
					case 35: //EURO_DOLLAR_DISABLE
						selectedLineDisplay.DirectIO(36,0,null);
						break;

				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}	
		}
	}
}
