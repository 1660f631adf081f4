/*
 * A Windows Forms window that finds cash drawers through POS for .NET, opens one, and drives it.
 * On load, a PosExplorer fills the tree with cash drawers whose hardware id matches, and it
 * rebuilds the tree whenever devices are added or removed. Opening the selected node creates the
 * CashDrawer held in selectedCaDr, which every later handler and the timer use. Buttons are
 * enabled step by step along Open, Claim, operate, Release and Close. While a device is open, a
 * one-second timer copies its properties into read-only boxes, and any exception from a device
 * call is shown in a message box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.PointOfService;

namespace CashDrawerApp
{
	/// <summary>
	/// Form for handling most functionalities of the cash drawer
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Created once in MainForm_Load. It supplies the device list, creates CashDrawer instances
		/// and raises the hot-plug events.
		/// </summary>
		private PosExplorer posExpl;
		/// <summary>
		/// Snapshot from the last GetDevices call, replaced on each tree rebuild. Tree node tags
		/// point at its entries.
		/// </summary>
		private DeviceCollection posDevicesInfo;
		/// <summary>
		/// Set by btnOpen_Click. The other device handlers and the timer read it, so their controls
		/// start disabled and are only enabled once a device has been opened.
		/// </summary>
		private CashDrawer selectedCaDr;
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.Button btnClaim;
		private System.Windows.Forms.Button btnRelease;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Label lblCheckHealthText;
		private System.Windows.Forms.TextBox txtCheckHealthText;
		private System.Windows.Forms.TextBox txt;
		private System.Windows.Forms.Label lblSvcObjDesc;
		private System.Windows.Forms.TextBox txtSvcObjDesc;
		private System.Windows.Forms.Label lblSvcObjVer;
		private System.Windows.Forms.TextBox txtSvcObjVer;
		private System.Windows.Forms.Label lblDeviceDesc;
		private System.Windows.Forms.TextBox txtDeviceDesc;
		private System.Windows.Forms.Label lblDeviceName;
		private System.Windows.Forms.TextBox txtDeviceName;
		private System.Windows.Forms.Button btnCheckHealth;
		private System.Windows.Forms.Button btnStatistics;
		private System.Windows.Forms.Timer tmrDataRefresh;
		private System.Windows.Forms.Button btnProperties;
		private System.Windows.Forms.TreeView trvCaDr;
		private System.Windows.Forms.Button btnOpenDrawer;
		private System.Windows.Forms.CheckBox chkDeviceEnabled;
		private System.Windows.Forms.TextBox txtTimeOut;
		private System.Windows.Forms.Label lblTimeOut;
		private System.Windows.Forms.Label lblBeepFrq;
		private System.Windows.Forms.TextBox txtBeepFrq;
		private System.Windows.Forms.Label lblBeepDuration;
		private System.Windows.Forms.TextBox txtBeepDuration;
		private System.Windows.Forms.TextBox txtBeepDelay;
		private System.Windows.Forms.Label lblBeepDelay;
		private System.Windows.Forms.Button btnWait4DrClose;
		private System.Windows.Forms.Label lblCashdrawerList;
		private System.Windows.Forms.Button btnExternalCheck;
		private System.Windows.Forms.Label lblExternalCkeck;
		private System.Windows.Forms.TextBox txtExternalHelth;
		private System.Windows.Forms.TextBox txtState;
		private System.Windows.Forms.TextBox txtClimed;
		private System.Windows.Forms.Label lblState;
		private System.Windows.Forms.Label lblClimed;
		private System.Windows.Forms.Label lblOpen;
		private System.Windows.Forms.TextBox txtOpen;
		private System.Windows.Forms.Panel pnlSeperator;
		
		//required designer variable
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor of the form
		/// </summary>
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		// <summary>
		// Clean up any resources being used.
		// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are disposed only on an explicit Dispose, not when called from the
			// finalizer.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Of the device buttons, only Open starts enabled. The timer ticks every 1000 ms but stays
		/// off until a device is opened. The wait fields default to 1000, 1000, 500 and 500.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.btnOpen = new System.Windows.Forms.Button();
			this.btnClaim = new System.Windows.Forms.Button();
			this.btnRelease = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.trvCaDr = new System.Windows.Forms.TreeView();
			this.lblCashdrawerList = new System.Windows.Forms.Label();
			this.lblCheckHealthText = new System.Windows.Forms.Label();
			this.txtCheckHealthText = new System.Windows.Forms.TextBox();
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
			this.btnOpenDrawer = new System.Windows.Forms.Button();
			this.chkDeviceEnabled = new System.Windows.Forms.CheckBox();
			this.txtTimeOut = new System.Windows.Forms.TextBox();
			this.lblTimeOut = new System.Windows.Forms.Label();
			this.lblBeepFrq = new System.Windows.Forms.Label();
			this.txtBeepFrq = new System.Windows.Forms.TextBox();
			this.lblBeepDuration = new System.Windows.Forms.Label();
			this.txtBeepDuration = new System.Windows.Forms.TextBox();
			this.txtBeepDelay = new System.Windows.Forms.TextBox();
			this.lblBeepDelay = new System.Windows.Forms.Label();
			this.btnWait4DrClose = new System.Windows.Forms.Button();
			this.txtExternalHelth = new System.Windows.Forms.TextBox();
			this.btnExternalCheck = new System.Windows.Forms.Button();
			this.lblExternalCkeck = new System.Windows.Forms.Label();
			this.txtState = new System.Windows.Forms.TextBox();
			this.txtClimed = new System.Windows.Forms.TextBox();
			this.lblState = new System.Windows.Forms.Label();
			this.lblClimed = new System.Windows.Forms.Label();
			this.lblOpen = new System.Windows.Forms.Label();
			this.txtOpen = new System.Windows.Forms.TextBox();
			this.pnlSeperator = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// btnOpen
			// 
			this.btnOpen.Location = new System.Drawing.Point(168, 16);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(96, 23);
			this.btnOpen.TabIndex = 0;
			this.btnOpen.Text = "Open";
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// btnClaim
			// 
			this.btnClaim.Enabled = false;
			this.btnClaim.Location = new System.Drawing.Point(264, 16);
			this.btnClaim.Name = "btnClaim";
			this.btnClaim.Size = new System.Drawing.Size(96, 23);
			this.btnClaim.TabIndex = 1;
			this.btnClaim.Text = "Claim";
			this.btnClaim.Click += new System.EventHandler(this.btnClaim_Click);
			// 
			// btnRelease
			// 
			this.btnRelease.Enabled = false;
			this.btnRelease.Location = new System.Drawing.Point(168, 45);
			this.btnRelease.Name = "btnRelease";
			this.btnRelease.Size = new System.Drawing.Size(96, 23);
			this.btnRelease.TabIndex = 2;
			this.btnRelease.Text = "Release";
			this.btnRelease.Click += new System.EventHandler(this.btnRelease_Click);
			// 
			// btnClose
			// 
			this.btnClose.Enabled = false;
			this.btnClose.Location = new System.Drawing.Point(264, 45);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(96, 23);
			this.btnClose.TabIndex = 3;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// trvCaDr
			// 
			this.trvCaDr.ImageIndex = -1;
			this.trvCaDr.Location = new System.Drawing.Point(8, 24);
			this.trvCaDr.Name = "trvCaDr";
			this.trvCaDr.SelectedImageIndex = -1;
			this.trvCaDr.Size = new System.Drawing.Size(152, 128);
			this.trvCaDr.TabIndex = 4;
			// 
			// lblCashdrawerList
			// 
			this.lblCashdrawerList.Location = new System.Drawing.Point(8, 8);
			this.lblCashdrawerList.Name = "lblCashdrawerList";
			this.lblCashdrawerList.Size = new System.Drawing.Size(144, 16);
			this.lblCashdrawerList.TabIndex = 5;
			this.lblCashdrawerList.Text = "Available Devices";
			// 
			// lblCheckHealthText
			// 
			this.lblCheckHealthText.Location = new System.Drawing.Point(8, 272);
			this.lblCheckHealthText.Name = "lblCheckHealthText";
			this.lblCheckHealthText.Size = new System.Drawing.Size(136, 16);
			this.lblCheckHealthText.TabIndex = 39;
			this.lblCheckHealthText.Text = "Internal helth check";
			// 
			// txtCheckHealthText
			// 
			this.txtCheckHealthText.Location = new System.Drawing.Point(168, 264);
			this.txtCheckHealthText.Name = "txtCheckHealthText";
			this.txtCheckHealthText.ReadOnly = true;
			this.txtCheckHealthText.Size = new System.Drawing.Size(184, 20);
			this.txtCheckHealthText.TabIndex = 40;
			this.txtCheckHealthText.Text = "";
			// 
			// lblSvcObjDesc
			// 
			this.lblSvcObjDesc.Location = new System.Drawing.Point(8, 224);
			this.lblSvcObjDesc.Name = "lblSvcObjDesc";
			this.lblSvcObjDesc.Size = new System.Drawing.Size(136, 16);
			this.lblSvcObjDesc.TabIndex = 47;
			this.lblSvcObjDesc.Text = "Service Object Desc";
			// 
			// txtSvcObjDesc
			// 
			this.txtSvcObjDesc.Location = new System.Drawing.Point(168, 216);
			this.txtSvcObjDesc.Name = "txtSvcObjDesc";
			this.txtSvcObjDesc.ReadOnly = true;
			this.txtSvcObjDesc.Size = new System.Drawing.Size(184, 20);
			this.txtSvcObjDesc.TabIndex = 48;
			this.txtSvcObjDesc.Text = "";
			// 
			// lblSvcObjVer
			// 
			this.lblSvcObjVer.Location = new System.Drawing.Point(8, 248);
			this.lblSvcObjVer.Name = "lblSvcObjVer";
			this.lblSvcObjVer.Size = new System.Drawing.Size(136, 16);
			this.lblSvcObjVer.TabIndex = 49;
			this.lblSvcObjVer.Text = "Service Object Version";
			// 
			// txtSvcObjVer
			// 
			this.txtSvcObjVer.Location = new System.Drawing.Point(168, 240);
			this.txtSvcObjVer.Name = "txtSvcObjVer";
			this.txtSvcObjVer.ReadOnly = true;
			this.txtSvcObjVer.Size = new System.Drawing.Size(184, 20);
			this.txtSvcObjVer.TabIndex = 50;
			this.txtSvcObjVer.Text = "";
			// 
			// lblDeviceDesc
			// 
			this.lblDeviceDesc.Location = new System.Drawing.Point(8, 200);
			this.lblDeviceDesc.Name = "lblDeviceDesc";
			this.lblDeviceDesc.Size = new System.Drawing.Size(136, 16);
			this.lblDeviceDesc.TabIndex = 51;
			this.lblDeviceDesc.Text = "Device Desc";
			// 
			// txtDeviceDesc
			// 
			this.txtDeviceDesc.Location = new System.Drawing.Point(168, 192);
			this.txtDeviceDesc.Name = "txtDeviceDesc";
			this.txtDeviceDesc.ReadOnly = true;
			this.txtDeviceDesc.Size = new System.Drawing.Size(184, 20);
			this.txtDeviceDesc.TabIndex = 52;
			this.txtDeviceDesc.Text = "";
			// 
			// lblDeviceName
			// 
			this.lblDeviceName.Location = new System.Drawing.Point(8, 176);
			this.lblDeviceName.Name = "lblDeviceName";
			this.lblDeviceName.Size = new System.Drawing.Size(136, 16);
			this.lblDeviceName.TabIndex = 53;
			this.lblDeviceName.Text = "Device Name";
			// 
			// txtDeviceName
			// 
			this.txtDeviceName.Location = new System.Drawing.Point(168, 168);
			this.txtDeviceName.Name = "txtDeviceName";
			this.txtDeviceName.ReadOnly = true;
			this.txtDeviceName.Size = new System.Drawing.Size(184, 20);
			this.txtDeviceName.TabIndex = 54;
			this.txtDeviceName.Text = "";
			// 
			// btnCheckHealth
			// 
			this.btnCheckHealth.Enabled = false;
			this.btnCheckHealth.Location = new System.Drawing.Point(168, 74);
			this.btnCheckHealth.Name = "btnCheckHealth";
			this.btnCheckHealth.Size = new System.Drawing.Size(96, 23);
			this.btnCheckHealth.TabIndex = 69;
			this.btnCheckHealth.Text = "Internal  Health";
			this.btnCheckHealth.Click += new System.EventHandler(this.btnCheckHealth_Click);
			// 
			// btnStatistics
			// 
			this.btnStatistics.Enabled = false;
			this.btnStatistics.Location = new System.Drawing.Point(168, 103);
			this.btnStatistics.Name = "btnStatistics";
			this.btnStatistics.Size = new System.Drawing.Size(96, 23);
			this.btnStatistics.TabIndex = 70;
			this.btnStatistics.Text = "Statistics";
			this.btnStatistics.Click += new System.EventHandler(this.btnStatistics_Click);
			// 
			// tmrDataRefresh
			// 
			this.tmrDataRefresh.Interval = 1000;
			this.tmrDataRefresh.Tick += new System.EventHandler(this.tmrDataRefresh_Tick);
			// 
			// btnProperties
			// 
			this.btnProperties.Enabled = false;
			this.btnProperties.Location = new System.Drawing.Point(264, 103);
			this.btnProperties.Name = "btnProperties";
			this.btnProperties.Size = new System.Drawing.Size(96, 23);
			this.btnProperties.TabIndex = 72;
			this.btnProperties.Text = "Properties";
			this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
			// 
			// btnOpenDrawer
			// 
			this.btnOpenDrawer.Enabled = false;
			this.btnOpenDrawer.Location = new System.Drawing.Point(376, 160);
			this.btnOpenDrawer.Name = "btnOpenDrawer";
			this.btnOpenDrawer.Size = new System.Drawing.Size(96, 32);
			this.btnOpenDrawer.TabIndex = 74;
			this.btnOpenDrawer.Text = "Open Drawer";
			this.btnOpenDrawer.Click += new System.EventHandler(this.btnOpenDrawer_Click);
			// 
			// chkDeviceEnabled
			// 
			this.chkDeviceEnabled.Enabled = false;
			this.chkDeviceEnabled.Location = new System.Drawing.Point(168, 136);
			this.chkDeviceEnabled.Name = "chkDeviceEnabled";
			this.chkDeviceEnabled.Size = new System.Drawing.Size(104, 16);
			this.chkDeviceEnabled.TabIndex = 75;
			this.chkDeviceEnabled.Text = "Device Enabled";
			this.chkDeviceEnabled.Click += new System.EventHandler(this.chkDeviceEnabled_Click);
			// 
			// txtTimeOut
			// 
			this.txtTimeOut.Location = new System.Drawing.Point(472, 32);
			this.txtTimeOut.Name = "txtTimeOut";
			this.txtTimeOut.Size = new System.Drawing.Size(104, 20);
			this.txtTimeOut.TabIndex = 76;
			this.txtTimeOut.Text = "1000";
			this.txtTimeOut.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// lblTimeOut
			// 
			this.lblTimeOut.Location = new System.Drawing.Point(368, 32);
			this.lblTimeOut.Name = "lblTimeOut";
			this.lblTimeOut.Size = new System.Drawing.Size(136, 16);
			this.lblTimeOut.TabIndex = 77;
			this.lblTimeOut.Text = "Time Out";
			// 
			// lblBeepFrq
			// 
			this.lblBeepFrq.Location = new System.Drawing.Point(368, 64);
			this.lblBeepFrq.Name = "lblBeepFrq";
			this.lblBeepFrq.Size = new System.Drawing.Size(136, 16);
			this.lblBeepFrq.TabIndex = 78;
			this.lblBeepFrq.Text = "Beep Frequency";
			// 
			// txtBeepFrq
			// 
			this.txtBeepFrq.Location = new System.Drawing.Point(472, 64);
			this.txtBeepFrq.Name = "txtBeepFrq";
			this.txtBeepFrq.Size = new System.Drawing.Size(104, 20);
			this.txtBeepFrq.TabIndex = 79;
			this.txtBeepFrq.Text = "1000";
			this.txtBeepFrq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// lblBeepDuration
			// 
			this.lblBeepDuration.Location = new System.Drawing.Point(368, 96);
			this.lblBeepDuration.Name = "lblBeepDuration";
			this.lblBeepDuration.Size = new System.Drawing.Size(136, 16);
			this.lblBeepDuration.TabIndex = 80;
			this.lblBeepDuration.Text = "Beep Duration";
			// 
			// txtBeepDuration
			// 
			this.txtBeepDuration.Location = new System.Drawing.Point(472, 96);
			this.txtBeepDuration.Name = "txtBeepDuration";
			this.txtBeepDuration.Size = new System.Drawing.Size(104, 20);
			this.txtBeepDuration.TabIndex = 81;
			this.txtBeepDuration.Text = "500";
			this.txtBeepDuration.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// txtBeepDelay
			// 
			this.txtBeepDelay.Location = new System.Drawing.Point(472, 128);
			this.txtBeepDelay.Name = "txtBeepDelay";
			this.txtBeepDelay.Size = new System.Drawing.Size(104, 20);
			this.txtBeepDelay.TabIndex = 82;
			this.txtBeepDelay.Text = "500";
			this.txtBeepDelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// lblBeepDelay
			// 
			this.lblBeepDelay.Location = new System.Drawing.Point(368, 128);
			this.lblBeepDelay.Name = "lblBeepDelay";
			this.lblBeepDelay.Size = new System.Drawing.Size(136, 16);
			this.lblBeepDelay.TabIndex = 83;
			this.lblBeepDelay.Text = "Beep Delay";
			// 
			// btnWait4DrClose
			// 
			this.btnWait4DrClose.Enabled = false;
			this.btnWait4DrClose.Location = new System.Drawing.Point(480, 160);
			this.btnWait4DrClose.Name = "btnWait4DrClose";
			this.btnWait4DrClose.Size = new System.Drawing.Size(104, 32);
			this.btnWait4DrClose.TabIndex = 84;
			this.btnWait4DrClose.Text = "Wait for Drawer Closed";
			this.btnWait4DrClose.Click += new System.EventHandler(this.btnWait4DrClose_Click);
			// 
			// txtExternalHelth
			// 
			this.txtExternalHelth.BackColor = System.Drawing.SystemColors.Control;
			this.txtExternalHelth.Location = new System.Drawing.Point(168, 288);
			this.txtExternalHelth.Name = "txtExternalHelth";
			this.txtExternalHelth.Size = new System.Drawing.Size(184, 20);
			this.txtExternalHelth.TabIndex = 85;
			this.txtExternalHelth.Text = "";
			// 
			// btnExternalCheck
			// 
			this.btnExternalCheck.Enabled = false;
			this.btnExternalCheck.Location = new System.Drawing.Point(264, 74);
			this.btnExternalCheck.Name = "btnExternalCheck";
			this.btnExternalCheck.Size = new System.Drawing.Size(96, 23);
			this.btnExternalCheck.TabIndex = 86;
			this.btnExternalCheck.Text = "External Check";
			this.btnExternalCheck.Click += new System.EventHandler(this.btnExternalCheck_Click);
			// 
			// lblExternalCkeck
			// 
			this.lblExternalCkeck.Location = new System.Drawing.Point(8, 296);
			this.lblExternalCkeck.Name = "lblExternalCkeck";
			this.lblExternalCkeck.Size = new System.Drawing.Size(136, 16);
			this.lblExternalCkeck.TabIndex = 87;
			this.lblExternalCkeck.Text = "External Helth check";
			// 
			// txtState
			// 
			this.txtState.Location = new System.Drawing.Point(480, 240);
			this.txtState.Name = "txtState";
			this.txtState.ReadOnly = true;
			this.txtState.Size = new System.Drawing.Size(176, 20);
			this.txtState.TabIndex = 88;
			this.txtState.Text = "";
			// 
			// txtClimed
			// 
			this.txtClimed.Location = new System.Drawing.Point(480, 272);
			this.txtClimed.Name = "txtClimed";
			this.txtClimed.ReadOnly = true;
			this.txtClimed.Size = new System.Drawing.Size(176, 20);
			this.txtClimed.TabIndex = 89;
			this.txtClimed.Text = "";
			// 
			// lblState
			// 
			this.lblState.Location = new System.Drawing.Point(376, 240);
			this.lblState.Name = "lblState";
			this.lblState.Size = new System.Drawing.Size(136, 16);
			this.lblState.TabIndex = 90;
			this.lblState.Text = "State";
			// 
			// lblClimed
			// 
			this.lblClimed.Location = new System.Drawing.Point(376, 272);
			this.lblClimed.Name = "lblClimed";
			this.lblClimed.Size = new System.Drawing.Size(136, 16);
			this.lblClimed.TabIndex = 91;
			this.lblClimed.Text = "Claimed";
			// 
			// lblOpen
			// 
			this.lblOpen.Location = new System.Drawing.Point(376, 304);
			this.lblOpen.Name = "lblOpen";
			this.lblOpen.Size = new System.Drawing.Size(136, 16);
			this.lblOpen.TabIndex = 92;
			this.lblOpen.Text = "Drawer Opened";
			// 
			// txtOpen
			// 
			this.txtOpen.Location = new System.Drawing.Point(480, 304);
			this.txtOpen.Name = "txtOpen";
			this.txtOpen.ReadOnly = true;
			this.txtOpen.Size = new System.Drawing.Size(176, 20);
			this.txtOpen.TabIndex = 93;
			this.txtOpen.Text = "";
			// 
			// pnlSeperator
			// 
			this.pnlSeperator.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.pnlSeperator.Location = new System.Drawing.Point(8, 160);
			this.pnlSeperator.Name = "pnlSeperator";
			this.pnlSeperator.Size = new System.Drawing.Size(344, 2);
			this.pnlSeperator.TabIndex = 94;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(680, 358);
			this.Controls.Add(this.pnlSeperator);
			this.Controls.Add(this.txtOpen);
			this.Controls.Add(this.txtClimed);
			this.Controls.Add(this.txtState);
			this.Controls.Add(this.txtExternalHelth);
			this.Controls.Add(this.txtBeepDelay);
			this.Controls.Add(this.txtBeepDuration);
			this.Controls.Add(this.txtBeepFrq);
			this.Controls.Add(this.txtTimeOut);
			this.Controls.Add(this.txtDeviceName);
			this.Controls.Add(this.txtDeviceDesc);
			this.Controls.Add(this.txtSvcObjVer);
			this.Controls.Add(this.txtSvcObjDesc);
			this.Controls.Add(this.txtCheckHealthText);
			this.Controls.Add(this.lblOpen);
			this.Controls.Add(this.lblClimed);
			this.Controls.Add(this.lblState);
			this.Controls.Add(this.lblExternalCkeck);
			this.Controls.Add(this.btnExternalCheck);
			this.Controls.Add(this.btnWait4DrClose);
			this.Controls.Add(this.lblBeepDelay);
			this.Controls.Add(this.lblBeepDuration);
			this.Controls.Add(this.lblBeepFrq);
			this.Controls.Add(this.lblTimeOut);
			this.Controls.Add(this.chkDeviceEnabled);
			this.Controls.Add(this.btnOpenDrawer);
			this.Controls.Add(this.btnProperties);
			this.Controls.Add(this.btnStatistics);
			this.Controls.Add(this.btnCheckHealth);
			this.Controls.Add(this.lblDeviceName);
			this.Controls.Add(this.lblDeviceDesc);
			this.Controls.Add(this.lblSvcObjVer);
			this.Controls.Add(this.lblSvcObjDesc);
			this.Controls.Add(this.lblCheckHealthText);
			this.Controls.Add(this.lblCashdrawerList);
			this.Controls.Add(this.trvCaDr);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnRelease);
			this.Controls.Add(this.btnClaim);
			this.Controls.Add(this.btnOpen);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.Text = "Caldanex - Cash Drawer";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		// The main entry point for the application
		[STAThread]
		static void Main()
		{
			// Runs the message loop until the main form closes.
			Application.Run(new MainForm());
		}

		/// <summary>
		/// Add event handler on form load
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			posExpl = new PosExplorer();
			posExpl.DeviceAddedEvent += new DeviceChangedEventHandler(this.posExpl_DeviceAddedEvent);
			posExpl.DeviceRemovedEvent += new DeviceChangedEventHandler(this.posExpl_DeviceRemovedEvent);
			// Filled only after both handlers are attached, so a device added during startup still
			// triggers a rebuild.
			this.PopulateDeviceTree();
		}

		/// <summary>
		/// Populate the available cash drawer list
		/// </summary>
		private void PopulateDeviceTree()
		{
			// Queried again on every call, so a rebuild after hot-plug reflects the current
			// devices.
			posDevicesInfo = posExpl.GetDevices(DeviceType.CashDrawer);
			trvCaDr.Nodes.Clear();
			for (int i = 0; i < posDevicesInfo.Count; i++)
			{
				//find the cash drawers having the caldanex specific hardware id
				String deviceHardware = posDevicesInfo[i].HardwareId;
				// Lowercased so that matching against the lowercase patterns ignores case.
				deviceHardware = deviceHardware.ToLower();
				// IndexOf returns -1 when a pattern is absent, so a device is kept if its id
				// contains either pattern.
				if ((deviceHardware.IndexOf("vid_0d3a") != -1) || (deviceHardware.IndexOf("posiflexpp5200e106") != -1))
				{
					TreeNode node = new TreeNode(posDevicesInfo[i].ServiceObjectName);
					// The DeviceInfo is stored so btnOpen_Click can create the device from the
					// selected node.
					node.Tag = posDevicesInfo[i];
					trvCaDr.Nodes.Add(node);
				}
			}

			// With zero matches, the user is warned and Open stays disabled, so no device can be
			// created.
			if (trvCaDr.Nodes.Count == 0)
			{
				MessageBox.Show("There is no Caldanex Cash Drawer devices in your system", "Caldanex - Cash drawer");
				btnOpen.Enabled = false;
			}
			else
			{
				// Both one and several matches enable Open; with several, the user is also asked
				// to choose one.
				if (trvCaDr.Nodes.Count > 1)
					MessageBox.Show("There are more than one Caldanex Cash Drawer devices in your system\r\nSelect the device you want to use", "Caldanex - CaDr");

				btnOpen.Enabled = true;
				trvCaDr.Select();
			}
		}

		/// <summary>
		/// Refresh the device list when a device is added or removed.
		/// </summary>
		private void posExpl_DeviceAddedEvent(object sender, DeviceChangedEventArgs e)
		{
			// The explorer may raise this event off the UI thread. BeginInvoke re-posts the same
			// handler to the form's thread and returns, so the tree is only touched on the UI
			// thread.
			if (this.InvokeRequired) { this.BeginInvoke(new DeviceChangedEventHandler(this.posExpl_DeviceAddedEvent), sender, e); return; }
			posExpl.Refresh();
			this.PopulateDeviceTree();
		}
		/// <summary>
		/// Same marshalling and rebuild as the device-added handler.
		/// </summary>
		private void posExpl_DeviceRemovedEvent(object sender, DeviceChangedEventArgs e)
		{
			if (this.InvokeRequired) { this.BeginInvoke(new DeviceChangedEventHandler(this.posExpl_DeviceRemovedEvent), sender, e); return; }
			posExpl.Refresh();
			this.PopulateDeviceTree();
		}

		/// <summary>
		/// Called when the device status change has occurred.
		/// </summary>
		private void selectedCaDr_StatusUpdateEvent(object sender, StatusUpdateEventArgs e)
		{
			// Only the drawer-opened box is updated here. SynchronizingObject makes this run on
			// the form's thread.
			txtOpen.Text = selectedCaDr.DrawerOpened.ToString();
		}

		/// <summary>
		/// Open the selected caldanex cash drawer 
		/// </summary>
		private void btnOpen_Click(object sender, System.EventArgs e)
		{
			try
			{
				// If no node is selected, SelectedNode is null and the resulting exception is
				// caught below and shown.
				if (trvCaDr.SelectedNode.Index != -1)
				{
					selectedCaDr = (CashDrawer)posExpl.CreateInstance((DeviceInfo)trvCaDr.SelectedNode.Tag);
					selectedCaDr.Open();
					// Set before subscribing, so status events are delivered on the form's thread.
					selectedCaDr.SynchronizingObject = this;
					selectedCaDr.StatusUpdateEvent += new StatusUpdateEventHandler(this.selectedCaDr_StatusUpdateEvent);
					chkDeviceEnabled.Checked = selectedCaDr.DeviceEnabled;
					// Fills the boxes at once instead of waiting for the first timer tick.
					RefreshData();
					btnOpen.Enabled = false;
					btnClaim.Enabled = true;
					btnClose.Enabled = true;
					btnProperties.Enabled = true;
					btnOpenDrawer.Enabled = true;
					btnWait4DrClose.Enabled = true;
					tmrDataRefresh.Enabled = true;
					chkDeviceEnabled.Enabled = true;
					// Release stays off until a successful claim.
					btnRelease.Enabled = false;
					txtState.Enabled = true;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		/// <summary>
		/// Claim the selected cash drawer device
		/// </summary>
		private void btnClaim_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Waits up to 2000 ms for exclusive access. If the claim throws, no button
				// changes.
				selectedCaDr.Claim(2000);
				txtClimed.Text = selectedCaDr.Claimed.ToString();
				// Buttons switch only when the device actually reports itself claimed.
				if (selectedCaDr.Claimed)
				{
					btnClaim.Enabled = false;
					btnRelease.Enabled = true;
					btnCheckHealth.Enabled = true;
					btnExternalCheck.Enabled = true;
					btnStatistics.Enabled = true;
					btnOpenDrawer.Enabled = true;
					btnWait4DrClose.Enabled = true;
					chkDeviceEnabled.Enabled = true;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		/// <summary>
		/// Release the  claimed device
		/// </summary>
		private void btnRelease_Click(object sender, System.EventArgs e)
		{
			try
			{
				selectedCaDr.Release();
				txtClimed.Text = selectedCaDr.Claimed.ToString();
				if (selectedCaDr.Claimed == false)
				{
					chkDeviceEnabled.Enabled = false;
					btnRelease.Enabled = false;
					btnCheckHealth.Enabled = false;
					btnExternalCheck.Enabled = false;
					btnStatistics.Enabled = false;
					btnOpenDrawer.Enabled = false;
					btnWait4DrClose.Enabled = false;
					btnExternalCheck.Enabled = false;
					// After release, Claim is re-enabled and Close keeps its state because the
					// device is still open.
					btnOpen.Enabled = false;
					btnClaim.Enabled = true;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		/// <summary>
		/// Close the opened cash drawer device
		/// </summary>
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			try
			{
				// If Close throws, the catch runs and every control keeps its previous state.
				selectedCaDr.Close();
				btnOpen.Enabled = true;
				btnClaim.Enabled = false;
				btnRelease.Enabled = false;
				btnClose.Enabled = false;
				btnCheckHealth.Enabled = false;
				btnExternalCheck.Enabled = false;
				btnStatistics.Enabled = false;
				btnProperties.Enabled = false;
				// Stops the timer so RefreshData no longer reads the device.
				tmrDataRefresh.Enabled = false;
				chkDeviceEnabled.Enabled = false;
				btnOpenDrawer.Enabled = false;
				btnWait4DrClose.Enabled = false;
				txtClimed.Text = selectedCaDr.Claimed.ToString();
				txtState.Text = selectedCaDr.State.ToString();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		/// <summary>
		/// Check the internal health of the cash drawer
		/// </summary>
		private void btnCheckHealth_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The outcome is reported through CheckHealthText, read after the call.
				selectedCaDr.CheckHealth(HealthCheckLevel.Internal);
				txtCheckHealthText.Text = selectedCaDr.CheckHealthText;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		/// <summary>
		/// Show the statistics window of the cash drawer
		/// </summary>
		private void btnStatistics_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The statistics window gets the same device instance and is non-modal, so both
				// forms can use the device at once.
				StatisticsForm statiscForm = new StatisticsForm(selectedCaDr);
				statiscForm.Show();
				btnStatistics.FindForm();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		/// <summary>
		/// Show the properties window of the cash drawer
		/// </summary>
		private void btnProperties_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Non-modal, sharing the same device instance as this form.
				PropertiesForm propForm = new PropertiesForm(selectedCaDr);
				propForm.Show();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		/// <summary>
		/// Convert the bytes to it's equivalent character values
		/// </summary>
		public static string ConvertToString(byte[] data)
		{
			// Each byte becomes the char with the same code, so 0x41 gives 'A'. An empty array
			// returns an empty string.
			string text = "";

			for (int i = 0; i < data.Length; ++i)
				text = text + Convert.ToChar(data[i]);

			return (text);
		}

		/// <summary>
		/// Update the values of the form elements with the values from the cash drawer object
		/// </summary>
		private void RefreshData()
		{
			txtCheckHealthText.Text = selectedCaDr.CheckHealthText;
			// Both health boxes get the same CheckHealthText, so each tick overwrites the last
			// internal and external results alike.
			txtExternalHelth.Text = selectedCaDr.CheckHealthText;
			txtSvcObjDesc.Text = selectedCaDr.ServiceObjectDescription;
			txtSvcObjVer.Text = selectedCaDr.ServiceObjectVersion.ToString();
			txtDeviceDesc.Text = selectedCaDr.DeviceDescription;
			txtDeviceName.Text = selectedCaDr.DeviceName;
			// Re-read on each tick, so changes made in another window appear within a second.
			txtState.Text = selectedCaDr.State.ToString();
			txtClimed.Text = selectedCaDr.Claimed.ToString();
			txtOpen.Text = selectedCaDr.DrawerOpened.ToString();
		}

		/// <summary>
		/// Handle the tick even of the timer
		/// </summary>
		private void tmrDataRefresh_Tick(object sender, System.EventArgs e)
		{
			// Fires every 1000 ms from Open until Close disables the timer.
			RefreshData();
		}

		/// <summary>
		/// Enable or disable the device for user actions
		/// </summary>
		private void chkDeviceEnabled_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Click fires after the box toggles, so Checked already holds the new value.
				selectedCaDr.DeviceEnabled = chkDeviceEnabled.Checked;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		/// <summary>
		/// Open the cash drawer
		/// </summary>
		private void btnOpenDrawer_Click(object sender, System.EventArgs e)
		{
			try
			{
				selectedCaDr.OpenDrawer();
				btnCheckHealth.Enabled = true;
				btnExternalCheck.Enabled = true;
				btnStatistics.Enabled = true;
				txtOpen.Text = selectedCaDr.DrawerOpened.ToString();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		/// <summary>
		/// Do caldanex personalized drawer operations. Wait till the cash drawer closes
		/// </summary>
		private void btnWait4DrClose_Click(object sender, System.EventArgs e)
		{           
			try
			{
                            // All four values are parsed first. Non-numeric text throws a
                            // FormatException, caught below, before the device is called.
                            int timeout = Convert.ToInt32(this.txtTimeOut.Text);
                            int frequency = Convert.ToInt32(this.txtBeepFrq.Text);
                            int duration = Convert.ToInt32(this.txtBeepDuration.Text);
                            int delay = Convert.ToInt32(this.txtBeepDelay.Text);
                            // Called on the UI thread, so the form handles no input until this
                            // returns.
                            selectedCaDr.WaitForDrawerClose(timeout, frequency, duration, delay);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

		/// <summary>
		/// Check the external health of the device
		/// </summary>
		private void btnExternalCheck_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Shown in its own box, though the next timer tick replaces it with the current
				// CheckHealthText.
				selectedCaDr.CheckHealth(HealthCheckLevel.External);
				txtExternalHelth.Text = selectedCaDr.CheckHealthText;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}

	}
}
