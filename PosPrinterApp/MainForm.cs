/*
 * A Windows Forms panel for exercising POS printers through the Microsoft.PointOfService
 * PosExplorer: it lists matching printers, opens one, then claims and enables it, and sends print,
 * format and DirectIO calls built from the form's controls. The DeviceInfo stored in each tree
 * node's Tag is what Open turns into the shared selectedPosPrinter instance, and every later
 * handler reads or drives that instance. The combo-box handlers store station, rotation and
 * transaction choices in fields, and the print buttons read those fields. A 200 ms timer re-reads
 * device state while a device is open. Button enabling enforces the call order Open, Claim,
 * Release, Close, and each handler shows any exception in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.PointOfService;
namespace PosPrinterApp
{
	public class MainForm: Form
	{
		/// <summary>
		/// The escape character. Print handlers put it in place of the literal text "ESC" and also
		/// use it to start the appended line-feed sequence.
		/// </summary>
		private const int ESC = 0x1B;
		/// <summary>
		/// Created in MainForm_Load. It enumerates devices and raises the add/remove events that
		/// rebuild the tree.
		/// </summary>
		private PosExplorer posExpl;
		/// <summary>
		/// The last result of GetDevices for POS printers, filtered into tree nodes by
		/// PopulateDeviceTree.
		/// </summary>
		private DeviceCollection posDevicesInfo;
		/// <summary>
		/// Null until Open succeeds. The handlers that use it live in controls that stay disabled
		/// until then.
		/// </summary>
		private PosPrinter selectedPosPrinter;
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.Button btnClaim;
		private System.Windows.Forms.Button btnRelease;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.TreeView trvPosPrn;
		private System.Windows.Forms.Label lblPosPrinterList;
		private System.Windows.Forms.CheckBox chkDeviceEnabled;
		private System.Windows.Forms.Button btnClearOutput;
		private System.Windows.Forms.Label lblCheckHealthText;
		private System.Windows.Forms.TextBox txtCheckHealthText;
		private System.Windows.Forms.TextBox txtState;
		private System.Windows.Forms.Label lblState;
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
		private System.Windows.Forms.GroupBox groupPrint;
		private System.Windows.Forms.Button btnnormal;
		private System.Windows.Forms.TextBox txtToPrint;
		private System.Windows.Forms.Button btnImmediate;
		private System.Windows.Forms.Button btnBarCode;
		private System.Windows.Forms.ComboBox comBarCode;
		private System.Windows.Forms.Button btnPrntBitmap;
		private System.Windows.Forms.Button btnRotatePrint;
		private System.Windows.Forms.ComboBox comRotatePrint;
		private System.Windows.Forms.ComboBox comTransactionPrint;
		private System.Windows.Forms.Label lblCurrentStation;
		private System.Windows.Forms.ComboBox comCurrentStation;
		private System.Windows.Forms.TextBox txtHight;
		private System.Windows.Forms.Label lblHight;
		private System.Windows.Forms.Label lblWidth;
		private System.Windows.Forms.TextBox txtWidth;
		private System.Windows.Forms.Label lblAlignment;
		private System.Windows.Forms.ComboBox comAlignment;
		private System.Windows.Forms.Label lblTxtPosition;
		private System.Windows.Forms.ComboBox comTxtPosition;
		private System.Windows.Forms.Button btnTransaction;
		private System.Windows.Forms.Button btnValidateData;
		private System.Windows.Forms.Button btnCutRecipt;
		/// <summary>
		/// Print calls read these three fields. Combo handlers set them, and MainForm_Load selects
		/// index 0 in each combo so the fields match what the controls show.
		/// </summary>
		private PrinterStation currentStation = PrinterStation.Receipt;
		private PrintRotation currentRotation = PrintRotation.Normal;
		private PrinterTransactionControl currentTransaction = PrinterTransactionControl.Normal;
		private CheckBox chkIdleFlag;
		private Button btnSetDefaultCharacterSet;
		private ComboBox comSpecialRotation;
		private ComboBox comMapMode;
		private Button btnSetLogoBottom;
		private Button btnSetLogoTop;
		private Button btnSetBitmap;
		private Button btnCharsOnline;
		private Button btnLineHight;
		private Button btnLineSpasing;
		private CheckBox chkMapCharSet;
		private CheckBox chkLetterQuality;
		private Label lblData;
		private TextBox txtData;
		private ComboBox comCharList;
		private GroupBox groupDirectIO;
		private Button btnDirectIO;
		private ComboBox comDirectIO;
		private TextBox txtVals;
		private TextBox txtval;
		private Label label1;
		private Label label2;
		private Label label3;
		private GroupBox groupFormat;
		private Label ldlClaimed;
		private TextBox txtClaimed;
		private Label lblStatus;
		private TextBox txtStatus;
		private Panel pnlSeperator;
		private Panel panel1;
		private IContainer components;
		private ImageList imglstPrinters;
		private Button btnDrawerKickOutPin2;
		private Button btnDrawerKickOutPin5;
		
		/// <summary>
		/// Builds the controls. Device discovery waits for the Load event.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only an explicit Dispose releases the component container, which holds the image
			// list and the timer. A finalizer call skips this step.
			if (disposing) {
				if (components != null) {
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.btnOpen = new System.Windows.Forms.Button();
			this.btnClaim = new System.Windows.Forms.Button();
			this.btnRelease = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.trvPosPrn = new System.Windows.Forms.TreeView();
			this.imglstPrinters = new System.Windows.Forms.ImageList(this.components);
			this.lblPosPrinterList = new System.Windows.Forms.Label();
			this.chkDeviceEnabled = new System.Windows.Forms.CheckBox();
			this.btnClearOutput = new System.Windows.Forms.Button();
			this.lblCheckHealthText = new System.Windows.Forms.Label();
			this.txtCheckHealthText = new System.Windows.Forms.TextBox();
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
			this.groupPrint = new System.Windows.Forms.GroupBox();
			this.chkIdleFlag = new System.Windows.Forms.CheckBox();
			this.btnCutRecipt = new System.Windows.Forms.Button();
			this.btnValidateData = new System.Windows.Forms.Button();
			this.comTxtPosition = new System.Windows.Forms.ComboBox();
			this.lblTxtPosition = new System.Windows.Forms.Label();
			this.comAlignment = new System.Windows.Forms.ComboBox();
			this.lblAlignment = new System.Windows.Forms.Label();
			this.txtWidth = new System.Windows.Forms.TextBox();
			this.lblWidth = new System.Windows.Forms.Label();
			this.lblHight = new System.Windows.Forms.Label();
			this.txtHight = new System.Windows.Forms.TextBox();
			this.comCurrentStation = new System.Windows.Forms.ComboBox();
			this.lblCurrentStation = new System.Windows.Forms.Label();
			this.comTransactionPrint = new System.Windows.Forms.ComboBox();
			this.btnTransaction = new System.Windows.Forms.Button();
			this.comRotatePrint = new System.Windows.Forms.ComboBox();
			this.btnRotatePrint = new System.Windows.Forms.Button();
			this.btnPrntBitmap = new System.Windows.Forms.Button();
			this.comBarCode = new System.Windows.Forms.ComboBox();
			this.btnBarCode = new System.Windows.Forms.Button();
			this.btnImmediate = new System.Windows.Forms.Button();
			this.txtToPrint = new System.Windows.Forms.TextBox();
			this.btnnormal = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupFormat = new System.Windows.Forms.GroupBox();
			this.btnSetDefaultCharacterSet = new System.Windows.Forms.Button();
			this.txtData = new System.Windows.Forms.TextBox();
			this.lblData = new System.Windows.Forms.Label();
			this.chkLetterQuality = new System.Windows.Forms.CheckBox();
			this.chkMapCharSet = new System.Windows.Forms.CheckBox();
			this.btnLineSpasing = new System.Windows.Forms.Button();
			this.btnLineHight = new System.Windows.Forms.Button();
			this.btnCharsOnline = new System.Windows.Forms.Button();
			this.btnSetBitmap = new System.Windows.Forms.Button();
			this.btnSetLogoTop = new System.Windows.Forms.Button();
			this.btnSetLogoBottom = new System.Windows.Forms.Button();
			this.comMapMode = new System.Windows.Forms.ComboBox();
			this.comSpecialRotation = new System.Windows.Forms.ComboBox();
			this.comCharList = new System.Windows.Forms.ComboBox();
			this.groupDirectIO = new System.Windows.Forms.GroupBox();
			this.btnDrawerKickOutPin5 = new System.Windows.Forms.Button();
			this.btnDrawerKickOutPin2 = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtval = new System.Windows.Forms.TextBox();
			this.txtVals = new System.Windows.Forms.TextBox();
			this.comDirectIO = new System.Windows.Forms.ComboBox();
			this.btnDirectIO = new System.Windows.Forms.Button();
			this.ldlClaimed = new System.Windows.Forms.Label();
			this.txtClaimed = new System.Windows.Forms.TextBox();
			this.lblStatus = new System.Windows.Forms.Label();
			this.txtStatus = new System.Windows.Forms.TextBox();
			this.pnlSeperator = new System.Windows.Forms.Panel();
			this.groupPrint.SuspendLayout();
			this.groupFormat.SuspendLayout();
			this.groupDirectIO.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOpen
			// 
			this.btnOpen.Location = new System.Drawing.Point(168, 18);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(88, 27);
			this.btnOpen.TabIndex = 0;
			this.btnOpen.Text = "Open";
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// btnClaim
			// 
			this.btnClaim.Enabled = false;
			this.btnClaim.Location = new System.Drawing.Point(264, 18);
			this.btnClaim.Name = "btnClaim";
			this.btnClaim.Size = new System.Drawing.Size(88, 27);
			this.btnClaim.TabIndex = 1;
			this.btnClaim.Text = "Claim";
			this.btnClaim.Click += new System.EventHandler(this.btnClaim_Click);
			// 
			// btnRelease
			// 
			this.btnRelease.Enabled = false;
			this.btnRelease.Location = new System.Drawing.Point(168, 52);
			this.btnRelease.Name = "btnRelease";
			this.btnRelease.Size = new System.Drawing.Size(88, 26);
			this.btnRelease.TabIndex = 2;
			this.btnRelease.Text = "Release";
			this.btnRelease.Click += new System.EventHandler(this.btnRelease_Click);
			// 
			// btnClose
			// 
			this.btnClose.Enabled = false;
			this.btnClose.Location = new System.Drawing.Point(264, 52);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(88, 26);
			this.btnClose.TabIndex = 3;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// trvPosPrn
			// 
			this.trvPosPrn.ImageIndex = 0;
			this.trvPosPrn.ImageList = this.imglstPrinters;
			this.trvPosPrn.Location = new System.Drawing.Point(8, 28);
			this.trvPosPrn.Name = "trvPosPrn";
			this.trvPosPrn.SelectedImageIndex = 0;
			this.trvPosPrn.ShowLines = false;
			this.trvPosPrn.ShowPlusMinus = false;
			this.trvPosPrn.ShowRootLines = false;
			this.trvPosPrn.Size = new System.Drawing.Size(152, 147);
			this.trvPosPrn.TabIndex = 4;
			// 
			// imglstPrinters
			// 
			this.imglstPrinters.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstPrinters.ImageStream")));
			this.imglstPrinters.TransparentColor = System.Drawing.Color.Transparent;
			this.imglstPrinters.Images.SetKeyName(0, "");
			// 
			// lblPosPrinterList
			// 
			this.lblPosPrinterList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPosPrinterList.Location = new System.Drawing.Point(8, 9);
			this.lblPosPrinterList.Name = "lblPosPrinterList";
			this.lblPosPrinterList.Size = new System.Drawing.Size(144, 19);
			this.lblPosPrinterList.TabIndex = 5;
			this.lblPosPrinterList.Text = "Available Devices,";
			// 
			// chkDeviceEnabled
			// 
			this.chkDeviceEnabled.Enabled = false;
			this.chkDeviceEnabled.Location = new System.Drawing.Point(168, 157);
			this.chkDeviceEnabled.Name = "chkDeviceEnabled";
			this.chkDeviceEnabled.Size = new System.Drawing.Size(104, 18);
			this.chkDeviceEnabled.TabIndex = 7;
			this.chkDeviceEnabled.Text = "Device Enabled";
			this.chkDeviceEnabled.Click += new System.EventHandler(this.chkDeviceEnabled_Click);
			// 
			// btnClearOutput
			// 
			this.btnClearOutput.Enabled = false;
			this.btnClearOutput.Location = new System.Drawing.Point(168, 85);
			this.btnClearOutput.Name = "btnClearOutput";
			this.btnClearOutput.Size = new System.Drawing.Size(88, 27);
			this.btnClearOutput.TabIndex = 38;
			this.btnClearOutput.Text = "ClearOutput";
			this.btnClearOutput.Click += new System.EventHandler(this.btnClearOutput_Click);
			// 
			// lblCheckHealthText
			// 
			this.lblCheckHealthText.Location = new System.Drawing.Point(8, 314);
			this.lblCheckHealthText.Name = "lblCheckHealthText";
			this.lblCheckHealthText.Size = new System.Drawing.Size(136, 18);
			this.lblCheckHealthText.TabIndex = 39;
			this.lblCheckHealthText.Text = "CheckHealth Text :";
			// 
			// txtCheckHealthText
			// 
			this.txtCheckHealthText.Location = new System.Drawing.Point(168, 305);
			this.txtCheckHealthText.Name = "txtCheckHealthText";
			this.txtCheckHealthText.ReadOnly = true;
			this.txtCheckHealthText.Size = new System.Drawing.Size(184, 22);
			this.txtCheckHealthText.TabIndex = 40;
			// 
			// txtState
			// 
			this.txtState.Location = new System.Drawing.Point(168, 332);
			this.txtState.Name = "txtState";
			this.txtState.ReadOnly = true;
			this.txtState.Size = new System.Drawing.Size(184, 22);
			this.txtState.TabIndex = 45;
			// 
			// lblState
			// 
			this.lblState.Location = new System.Drawing.Point(8, 342);
			this.lblState.Name = "lblState";
			this.lblState.Size = new System.Drawing.Size(136, 18);
			this.lblState.TabIndex = 46;
			this.lblState.Text = "State :";
			// 
			// lblSvcObjDesc
			// 
			this.lblSvcObjDesc.Location = new System.Drawing.Point(8, 258);
			this.lblSvcObjDesc.Name = "lblSvcObjDesc";
			this.lblSvcObjDesc.Size = new System.Drawing.Size(136, 19);
			this.lblSvcObjDesc.TabIndex = 47;
			this.lblSvcObjDesc.Text = "Service Object Desc. :";
			// 
			// txtSvcObjDesc
			// 
			this.txtSvcObjDesc.Location = new System.Drawing.Point(168, 249);
			this.txtSvcObjDesc.Name = "txtSvcObjDesc";
			this.txtSvcObjDesc.ReadOnly = true;
			this.txtSvcObjDesc.Size = new System.Drawing.Size(184, 22);
			this.txtSvcObjDesc.TabIndex = 48;
			// 
			// lblSvcObjVer
			// 
			this.lblSvcObjVer.Location = new System.Drawing.Point(8, 286);
			this.lblSvcObjVer.Name = "lblSvcObjVer";
			this.lblSvcObjVer.Size = new System.Drawing.Size(136, 19);
			this.lblSvcObjVer.TabIndex = 49;
			this.lblSvcObjVer.Text = "Service Object Version :";
			// 
			// txtSvcObjVer
			// 
			this.txtSvcObjVer.Location = new System.Drawing.Point(168, 277);
			this.txtSvcObjVer.Name = "txtSvcObjVer";
			this.txtSvcObjVer.ReadOnly = true;
			this.txtSvcObjVer.Size = new System.Drawing.Size(184, 22);
			this.txtSvcObjVer.TabIndex = 50;
			// 
			// lblDeviceDesc
			// 
			this.lblDeviceDesc.Location = new System.Drawing.Point(8, 231);
			this.lblDeviceDesc.Name = "lblDeviceDesc";
			this.lblDeviceDesc.Size = new System.Drawing.Size(136, 18);
			this.lblDeviceDesc.TabIndex = 51;
			this.lblDeviceDesc.Text = "Device Desc. :";
			// 
			// txtDeviceDesc
			// 
			this.txtDeviceDesc.Location = new System.Drawing.Point(168, 222);
			this.txtDeviceDesc.Name = "txtDeviceDesc";
			this.txtDeviceDesc.ReadOnly = true;
			this.txtDeviceDesc.Size = new System.Drawing.Size(184, 22);
			this.txtDeviceDesc.TabIndex = 52;
			// 
			// lblDeviceName
			// 
			this.lblDeviceName.Location = new System.Drawing.Point(8, 203);
			this.lblDeviceName.Name = "lblDeviceName";
			this.lblDeviceName.Size = new System.Drawing.Size(136, 19);
			this.lblDeviceName.TabIndex = 53;
			this.lblDeviceName.Text = "Device Name :";
			// 
			// txtDeviceName
			// 
			this.txtDeviceName.Location = new System.Drawing.Point(168, 194);
			this.txtDeviceName.Name = "txtDeviceName";
			this.txtDeviceName.ReadOnly = true;
			this.txtDeviceName.Size = new System.Drawing.Size(184, 22);
			this.txtDeviceName.TabIndex = 54;
			// 
			// btnCheckHealth
			// 
			this.btnCheckHealth.Enabled = false;
			this.btnCheckHealth.Location = new System.Drawing.Point(264, 85);
			this.btnCheckHealth.Name = "btnCheckHealth";
			this.btnCheckHealth.Size = new System.Drawing.Size(88, 27);
			this.btnCheckHealth.TabIndex = 69;
			this.btnCheckHealth.Text = "Check Health";
			this.btnCheckHealth.Click += new System.EventHandler(this.btnCheckHealth_Click);
			// 
			// btnStatistics
			// 
			this.btnStatistics.Enabled = false;
			this.btnStatistics.Location = new System.Drawing.Point(168, 119);
			this.btnStatistics.Name = "btnStatistics";
			this.btnStatistics.Size = new System.Drawing.Size(88, 26);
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
			this.btnProperties.Location = new System.Drawing.Point(264, 119);
			this.btnProperties.Name = "btnProperties";
			this.btnProperties.Size = new System.Drawing.Size(88, 26);
			this.btnProperties.TabIndex = 72;
			this.btnProperties.Text = "Properties";
			this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
			// 
			// groupPrint
			// 
			this.groupPrint.Controls.Add(this.chkIdleFlag);
			this.groupPrint.Controls.Add(this.btnCutRecipt);
			this.groupPrint.Controls.Add(this.btnValidateData);
			this.groupPrint.Controls.Add(this.comTxtPosition);
			this.groupPrint.Controls.Add(this.lblTxtPosition);
			this.groupPrint.Controls.Add(this.comAlignment);
			this.groupPrint.Controls.Add(this.lblAlignment);
			this.groupPrint.Controls.Add(this.txtWidth);
			this.groupPrint.Controls.Add(this.lblWidth);
			this.groupPrint.Controls.Add(this.lblHight);
			this.groupPrint.Controls.Add(this.txtHight);
			this.groupPrint.Controls.Add(this.comCurrentStation);
			this.groupPrint.Controls.Add(this.lblCurrentStation);
			this.groupPrint.Controls.Add(this.comTransactionPrint);
			this.groupPrint.Controls.Add(this.btnTransaction);
			this.groupPrint.Controls.Add(this.comRotatePrint);
			this.groupPrint.Controls.Add(this.btnRotatePrint);
			this.groupPrint.Controls.Add(this.btnPrntBitmap);
			this.groupPrint.Controls.Add(this.comBarCode);
			this.groupPrint.Controls.Add(this.btnBarCode);
			this.groupPrint.Controls.Add(this.btnImmediate);
			this.groupPrint.Controls.Add(this.txtToPrint);
			this.groupPrint.Controls.Add(this.btnnormal);
			this.groupPrint.Controls.Add(this.panel1);
			this.groupPrint.Enabled = false;
			this.groupPrint.Location = new System.Drawing.Point(368, 9);
			this.groupPrint.Name = "groupPrint";
			this.groupPrint.Size = new System.Drawing.Size(352, 351);
			this.groupPrint.TabIndex = 73;
			this.groupPrint.TabStop = false;
			this.groupPrint.Text = "Printing Options";
			// 
			// chkIdleFlag
			// 
			this.chkIdleFlag.Location = new System.Drawing.Point(8, 314);
			this.chkIdleFlag.Name = "chkIdleFlag";
			this.chkIdleFlag.Size = new System.Drawing.Size(104, 18);
			this.chkIdleFlag.TabIndex = 23;
			this.chkIdleFlag.Text = "Idle Flag";
			this.chkIdleFlag.CheckedChanged += new System.EventHandler(this.chkIdleFlag_CheckedChanged);
			// 
			// btnCutRecipt
			// 
			this.btnCutRecipt.Location = new System.Drawing.Point(240, 275);
			this.btnCutRecipt.Name = "btnCutRecipt";
			this.btnCutRecipt.Size = new System.Drawing.Size(104, 27);
			this.btnCutRecipt.TabIndex = 21;
			this.btnCutRecipt.Text = "Cut Recipt";
			this.btnCutRecipt.Click += new System.EventHandler(this.btnCutRecipt_Click);
			// 
			// btnValidateData
			// 
			this.btnValidateData.Location = new System.Drawing.Point(240, 238);
			this.btnValidateData.Name = "btnValidateData";
			this.btnValidateData.Size = new System.Drawing.Size(104, 27);
			this.btnValidateData.TabIndex = 20;
			this.btnValidateData.Text = "Validate Data";
			this.btnValidateData.Click += new System.EventHandler(this.btnValidateData_Click);
			// 
			// comTxtPosition
			// 
			this.comTxtPosition.Items.AddRange(new object[] {
            "Above",
            "Below",
            "None"});
			this.comTxtPosition.Location = new System.Drawing.Point(256, 129);
			this.comTxtPosition.Name = "comTxtPosition";
			this.comTxtPosition.Size = new System.Drawing.Size(88, 20);
			this.comTxtPosition.TabIndex = 19;
			// 
			// lblTxtPosition
			// 
			this.lblTxtPosition.Location = new System.Drawing.Point(176, 135);
			this.lblTxtPosition.Name = "lblTxtPosition";
			this.lblTxtPosition.Size = new System.Drawing.Size(80, 18);
			this.lblTxtPosition.TabIndex = 18;
			this.lblTxtPosition.Text = "Text Position :";
			// 
			// comAlignment
			// 
			this.comAlignment.Items.AddRange(new object[] {
            "Left",
            "Right",
            "Center"});
			this.comAlignment.Location = new System.Drawing.Point(72, 129);
			this.comAlignment.Name = "comAlignment";
			this.comAlignment.Size = new System.Drawing.Size(88, 20);
			this.comAlignment.TabIndex = 17;
			// 
			// lblAlignment
			// 
			this.lblAlignment.Location = new System.Drawing.Point(8, 135);
			this.lblAlignment.Name = "lblAlignment";
			this.lblAlignment.Size = new System.Drawing.Size(64, 18);
			this.lblAlignment.TabIndex = 16;
			this.lblAlignment.Text = "Alignment :";
			// 
			// txtWidth
			// 
			this.txtWidth.Location = new System.Drawing.Point(72, 102);
			this.txtWidth.Name = "txtWidth";
			this.txtWidth.Size = new System.Drawing.Size(88, 22);
			this.txtWidth.TabIndex = 15;
			this.txtWidth.Text = "10";
			// 
			// lblWidth
			// 
			this.lblWidth.Location = new System.Drawing.Point(8, 106);
			this.lblWidth.Name = "lblWidth";
			this.lblWidth.Size = new System.Drawing.Size(64, 19);
			this.lblWidth.TabIndex = 14;
			this.lblWidth.Text = "Width :";
			// 
			// lblHight
			// 
			this.lblHight.Location = new System.Drawing.Point(176, 106);
			this.lblHight.Name = "lblHight";
			this.lblHight.Size = new System.Drawing.Size(80, 19);
			this.lblHight.TabIndex = 13;
			this.lblHight.Text = "Height :";
			// 
			// txtHight
			// 
			this.txtHight.Location = new System.Drawing.Point(256, 102);
			this.txtHight.Name = "txtHight";
			this.txtHight.Size = new System.Drawing.Size(88, 22);
			this.txtHight.TabIndex = 12;
			this.txtHight.Text = "10";
			// 
			// comCurrentStation
			// 
			this.comCurrentStation.Items.AddRange(new object[] {
            "Receipt"});
			this.comCurrentStation.Location = new System.Drawing.Point(120, 277);
			this.comCurrentStation.Name = "comCurrentStation";
			this.comCurrentStation.Size = new System.Drawing.Size(104, 20);
			this.comCurrentStation.TabIndex = 11;
			this.comCurrentStation.Text = "Reciept";
			this.comCurrentStation.SelectedIndexChanged += new System.EventHandler(this.comCurrentStation_SelectedIndexChanged);
			// 
			// lblCurrentStation
			// 
			this.lblCurrentStation.Location = new System.Drawing.Point(8, 283);
			this.lblCurrentStation.Name = "lblCurrentStation";
			this.lblCurrentStation.Size = new System.Drawing.Size(96, 18);
			this.lblCurrentStation.TabIndex = 10;
			this.lblCurrentStation.Text = "Current Station :";
			// 
			// comTransactionPrint
			// 
			this.comTransactionPrint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comTransactionPrint.Items.AddRange(new object[] {
            "Normal",
            "Transaction"});
			this.comTransactionPrint.Location = new System.Drawing.Point(120, 240);
			this.comTransactionPrint.Name = "comTransactionPrint";
			this.comTransactionPrint.Size = new System.Drawing.Size(104, 20);
			this.comTransactionPrint.TabIndex = 9;
			this.comTransactionPrint.SelectedIndexChanged += new System.EventHandler(this.comTransactionPrint_SelectedIndexChanged);
			// 
			// btnTransaction
			// 
			this.btnTransaction.Location = new System.Drawing.Point(8, 238);
			this.btnTransaction.Name = "btnTransaction";
			this.btnTransaction.Size = new System.Drawing.Size(104, 27);
			this.btnTransaction.TabIndex = 8;
			this.btnTransaction.Text = "Transaction Print";
			this.btnTransaction.Click += new System.EventHandler(this.btnTransaction_Click);
			// 
			// comRotatePrint
			// 
			this.comRotatePrint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comRotatePrint.Items.AddRange(new object[] {
            "Normal",
            "Right90",
            "Left90",
            "Rotate180",
            "BitmapRight90",
            "BitmapLeft90",
            "BitmapRotate180",
            "BarcodeRight90",
            "BarcodeLeft90",
            "BarcodeRotate180",
            "BitmapBarcodeRight90",
            "BitmapBarcodeLeft90",
            "BitmapBarcodeRotate180"});
			this.comRotatePrint.Location = new System.Drawing.Point(120, 203);
			this.comRotatePrint.Name = "comRotatePrint";
			this.comRotatePrint.Size = new System.Drawing.Size(104, 20);
			this.comRotatePrint.TabIndex = 7;
			this.comRotatePrint.SelectedIndexChanged += new System.EventHandler(this.comRotatePrint_SelectedIndexChanged);
			// 
			// btnRotatePrint
			// 
			this.btnRotatePrint.Location = new System.Drawing.Point(8, 203);
			this.btnRotatePrint.Name = "btnRotatePrint";
			this.btnRotatePrint.Size = new System.Drawing.Size(104, 29);
			this.btnRotatePrint.TabIndex = 6;
			this.btnRotatePrint.Text = "Rotate Print";
			this.btnRotatePrint.Click += new System.EventHandler(this.btnRotatePrint_Click);
			// 
			// btnPrntBitmap
			// 
			this.btnPrntBitmap.Location = new System.Drawing.Point(240, 164);
			this.btnPrntBitmap.Name = "btnPrntBitmap";
			this.btnPrntBitmap.Size = new System.Drawing.Size(104, 28);
			this.btnPrntBitmap.TabIndex = 5;
			this.btnPrntBitmap.Text = "Print Bitmap";
			this.btnPrntBitmap.Click += new System.EventHandler(this.btnPrntBitmap_Click);
			// 
			// comBarCode
			// 
			this.comBarCode.Items.AddRange(new object[] {
            "UnKnown",
            "Upce",
            "EanJan13",
            "EanJan8",
            "Code39",
            "Itf",
            "Codabar",
            "Code93",
            "Code128Parsed",
            "Pdf417",
            "QRCode1",
            "QRCode2"});
			this.comBarCode.Location = new System.Drawing.Point(120, 166);
			this.comBarCode.Name = "comBarCode";
			this.comBarCode.Size = new System.Drawing.Size(104, 20);
			this.comBarCode.TabIndex = 4;
			this.comBarCode.Text = " Unknown";
			// 
			// btnBarCode
			// 
			this.btnBarCode.Location = new System.Drawing.Point(8, 164);
			this.btnBarCode.Name = "btnBarCode";
			this.btnBarCode.Size = new System.Drawing.Size(104, 28);
			this.btnBarCode.TabIndex = 3;
			this.btnBarCode.Text = "Print BarCode";
			this.btnBarCode.Click += new System.EventHandler(this.btnBarCode_Click);
			// 
			// btnImmediate
			// 
			this.btnImmediate.Location = new System.Drawing.Point(8, 65);
			this.btnImmediate.Name = "btnImmediate";
			this.btnImmediate.Size = new System.Drawing.Size(104, 27);
			this.btnImmediate.TabIndex = 2;
			this.btnImmediate.Text = "Print Immediate";
			this.btnImmediate.Click += new System.EventHandler(this.btnImmediate_Click);
			// 
			// txtToPrint
			// 
			this.txtToPrint.Location = new System.Drawing.Point(120, 28);
			this.txtToPrint.Multiline = true;
			this.txtToPrint.Name = "txtToPrint";
			this.txtToPrint.Size = new System.Drawing.Size(224, 64);
			this.txtToPrint.TabIndex = 1;
			this.txtToPrint.Text = "Some Text To Print";
			// 
			// btnnormal
			// 
			this.btnnormal.Location = new System.Drawing.Point(8, 28);
			this.btnnormal.Name = "btnnormal";
			this.btnnormal.Size = new System.Drawing.Size(104, 27);
			this.btnnormal.TabIndex = 0;
			this.btnnormal.Text = "Print Normal";
			this.btnnormal.Click += new System.EventHandler(this.btnnormal_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.panel1.Location = new System.Drawing.Point(232, 166);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(2, 138);
			this.panel1.TabIndex = 81;
			// 
			// groupFormat
			// 
			this.groupFormat.Controls.Add(this.btnSetDefaultCharacterSet);
			this.groupFormat.Controls.Add(this.txtData);
			this.groupFormat.Controls.Add(this.lblData);
			this.groupFormat.Controls.Add(this.chkLetterQuality);
			this.groupFormat.Controls.Add(this.chkMapCharSet);
			this.groupFormat.Controls.Add(this.btnLineSpasing);
			this.groupFormat.Controls.Add(this.btnLineHight);
			this.groupFormat.Controls.Add(this.btnCharsOnline);
			this.groupFormat.Controls.Add(this.btnSetBitmap);
			this.groupFormat.Controls.Add(this.btnSetLogoTop);
			this.groupFormat.Controls.Add(this.btnSetLogoBottom);
			this.groupFormat.Controls.Add(this.comMapMode);
			this.groupFormat.Controls.Add(this.comSpecialRotation);
			this.groupFormat.Controls.Add(this.comCharList);
			this.groupFormat.Enabled = false;
			this.groupFormat.Location = new System.Drawing.Point(368, 378);
			this.groupFormat.Name = "groupFormat";
			this.groupFormat.Size = new System.Drawing.Size(352, 194);
			this.groupFormat.TabIndex = 74;
			this.groupFormat.TabStop = false;
			this.groupFormat.Text = "Formating Options";
			// 
			// btnSetDefaultCharacterSet
			// 
			this.btnSetDefaultCharacterSet.Location = new System.Drawing.Point(8, 49);
			this.btnSetDefaultCharacterSet.Name = "btnSetDefaultCharacterSet";
			this.btnSetDefaultCharacterSet.Size = new System.Drawing.Size(224, 22);
			this.btnSetDefaultCharacterSet.TabIndex = 14;
			this.btnSetDefaultCharacterSet.Text = "Set Current CharacterSet to Default";
			this.btnSetDefaultCharacterSet.Click += new System.EventHandler(this.btnSetDefaultCharacterSet_Click);
			// 
			// txtData
			// 
			this.txtData.Location = new System.Drawing.Point(280, 83);
			this.txtData.Name = "txtData";
			this.txtData.Size = new System.Drawing.Size(64, 22);
			this.txtData.TabIndex = 12;
			this.txtData.Text = "SetLogo";
			// 
			// lblData
			// 
			this.lblData.Location = new System.Drawing.Point(232, 88);
			this.lblData.Name = "lblData";
			this.lblData.Size = new System.Drawing.Size(48, 19);
			this.lblData.TabIndex = 11;
			this.lblData.Text = "Data :";
			// 
			// chkLetterQuality
			// 
			this.chkLetterQuality.Location = new System.Drawing.Point(128, 85);
			this.chkLetterQuality.Name = "chkLetterQuality";
			this.chkLetterQuality.Size = new System.Drawing.Size(104, 19);
			this.chkLetterQuality.TabIndex = 10;
			this.chkLetterQuality.Text = "LetterQuality";
			this.chkLetterQuality.CheckedChanged += new System.EventHandler(this.chkLetterQuality_CheckedChanged);
			// 
			// chkMapCharSet
			// 
			this.chkMapCharSet.Location = new System.Drawing.Point(8, 85);
			this.chkMapCharSet.Name = "chkMapCharSet";
			this.chkMapCharSet.Size = new System.Drawing.Size(112, 19);
			this.chkMapCharSet.TabIndex = 9;
			this.chkMapCharSet.Text = "MapCharacterSet";
			this.chkMapCharSet.CheckedChanged += new System.EventHandler(this.chkMapCharSet_CheckedChanged);
			// 
			// btnLineSpasing
			// 
			this.btnLineSpasing.Location = new System.Drawing.Point(240, 155);
			this.btnLineSpasing.Name = "btnLineSpasing";
			this.btnLineSpasing.Size = new System.Drawing.Size(104, 27);
			this.btnLineSpasing.TabIndex = 8;
			this.btnLineSpasing.Text = "LineSpacing";
			this.btnLineSpasing.Click += new System.EventHandler(this.btnLineSpasing_Click);
			// 
			// btnLineHight
			// 
			this.btnLineHight.Location = new System.Drawing.Point(120, 155);
			this.btnLineHight.Name = "btnLineHight";
			this.btnLineHight.Size = new System.Drawing.Size(112, 27);
			this.btnLineHight.TabIndex = 7;
			this.btnLineHight.Text = "LineHeight";
			this.btnLineHight.Click += new System.EventHandler(this.btnLineHight_Click);
			// 
			// btnCharsOnline
			// 
			this.btnCharsOnline.Location = new System.Drawing.Point(8, 155);
			this.btnCharsOnline.Name = "btnCharsOnline";
			this.btnCharsOnline.Size = new System.Drawing.Size(104, 27);
			this.btnCharsOnline.TabIndex = 6;
			this.btnCharsOnline.Text = "CharsOnline";
			this.btnCharsOnline.Click += new System.EventHandler(this.btnCharsOnline_Click);
			// 
			// btnSetBitmap
			// 
			this.btnSetBitmap.Location = new System.Drawing.Point(240, 118);
			this.btnSetBitmap.Name = "btnSetBitmap";
			this.btnSetBitmap.Size = new System.Drawing.Size(104, 27);
			this.btnSetBitmap.TabIndex = 5;
			this.btnSetBitmap.Text = "SetBitmap";
			this.btnSetBitmap.Click += new System.EventHandler(this.btnSetBitmap_Click);
			// 
			// btnSetLogoTop
			// 
			this.btnSetLogoTop.Location = new System.Drawing.Point(120, 118);
			this.btnSetLogoTop.Name = "btnSetLogoTop";
			this.btnSetLogoTop.Size = new System.Drawing.Size(112, 27);
			this.btnSetLogoTop.TabIndex = 4;
			this.btnSetLogoTop.Text = "SetLogoTop";
			this.btnSetLogoTop.Click += new System.EventHandler(this.btnSetLogoTop_Click);
			// 
			// btnSetLogoBottom
			// 
			this.btnSetLogoBottom.Location = new System.Drawing.Point(8, 118);
			this.btnSetLogoBottom.Name = "btnSetLogoBottom";
			this.btnSetLogoBottom.Size = new System.Drawing.Size(104, 27);
			this.btnSetLogoBottom.TabIndex = 3;
			this.btnSetLogoBottom.Text = "SetLogoBottom";
			this.btnSetLogoBottom.Click += new System.EventHandler(this.btnSetLogoBottom_Click);
			// 
			// comMapMode
			// 
			this.comMapMode.Items.AddRange(new object[] {
            "DOTS",
            "TWIPS",
            "ENGLISH",
            "METRIC"});
			this.comMapMode.Location = new System.Drawing.Point(240, 49);
			this.comMapMode.Name = "comMapMode";
			this.comMapMode.Size = new System.Drawing.Size(104, 20);
			this.comMapMode.TabIndex = 2;
			this.comMapMode.Text = "MapMode";
			// 
			// comSpecialRotation
			// 
			this.comSpecialRotation.Items.AddRange(new object[] {
            "NORMAL",
            "RIGHT90",
            "LEFT90",
            "180"});
			this.comSpecialRotation.Location = new System.Drawing.Point(240, 21);
			this.comSpecialRotation.Name = "comSpecialRotation";
			this.comSpecialRotation.Size = new System.Drawing.Size(104, 20);
			this.comSpecialRotation.TabIndex = 1;
			this.comSpecialRotation.Text = "SpecialRotation";
			this.comSpecialRotation.SelectedIndexChanged += new System.EventHandler(this.comSpecialRotation_SelectedIndexChanged);
			// 
			// comCharList
			// 
			this.comCharList.Items.AddRange(new object[] {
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
			this.comCharList.Location = new System.Drawing.Point(8, 21);
			this.comCharList.Name = "comCharList";
			this.comCharList.Size = new System.Drawing.Size(224, 20);
			this.comCharList.TabIndex = 13;
			this.comCharList.Text = "CharacterSet";
			this.comCharList.SelectedIndexChanged += new System.EventHandler(this.comCharList_SelectedIndexChanged);
			// 
			// groupDirectIO
			// 
			this.groupDirectIO.Controls.Add(this.btnDrawerKickOutPin5);
			this.groupDirectIO.Controls.Add(this.btnDrawerKickOutPin2);
			this.groupDirectIO.Controls.Add(this.label3);
			this.groupDirectIO.Controls.Add(this.label2);
			this.groupDirectIO.Controls.Add(this.label1);
			this.groupDirectIO.Controls.Add(this.txtval);
			this.groupDirectIO.Controls.Add(this.txtVals);
			this.groupDirectIO.Controls.Add(this.comDirectIO);
			this.groupDirectIO.Controls.Add(this.btnDirectIO);
			this.groupDirectIO.Enabled = false;
			this.groupDirectIO.Location = new System.Drawing.Point(8, 425);
			this.groupDirectIO.Name = "groupDirectIO";
			this.groupDirectIO.Size = new System.Drawing.Size(344, 147);
			this.groupDirectIO.TabIndex = 75;
			this.groupDirectIO.TabStop = false;
			this.groupDirectIO.Text = "Direct IO";
			// 
			// btnDrawerKickOutPin5
			// 
			this.btnDrawerKickOutPin5.Location = new System.Drawing.Point(10, 121);
			this.btnDrawerKickOutPin5.Name = "btnDrawerKickOutPin5";
			this.btnDrawerKickOutPin5.Size = new System.Drawing.Size(126, 22);
			this.btnDrawerKickOutPin5.TabIndex = 8;
			this.btnDrawerKickOutPin5.Text = "Drawer Kick-Out Pin-5";
			this.btnDrawerKickOutPin5.Click += new System.EventHandler(this.btnDrawerKickOutPin5_Click);
			// 
			// btnDrawerKickOutPin2
			// 
			this.btnDrawerKickOutPin2.Location = new System.Drawing.Point(10, 98);
			this.btnDrawerKickOutPin2.Name = "btnDrawerKickOutPin2";
			this.btnDrawerKickOutPin2.Size = new System.Drawing.Size(126, 22);
			this.btnDrawerKickOutPin2.TabIndex = 7;
			this.btnDrawerKickOutPin2.Text = "Drawer Kick-Out Pin-2";
			this.btnDrawerKickOutPin2.Click += new System.EventHandler(this.btnDrawerKickOutPin2_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(144, 18);
			this.label3.TabIndex = 6;
			this.label3.Text = "Parameter 2 (byte Array) :";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 45);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(144, 18);
			this.label2.TabIndex = 5;
			this.label2.Text = "Parameter 1 :";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(144, 18);
			this.label1.TabIndex = 4;
			this.label1.Text = "Command List :";
			// 
			// txtval
			// 
			this.txtval.Location = new System.Drawing.Point(160, 41);
			this.txtval.Name = "txtval";
			this.txtval.Size = new System.Drawing.Size(176, 22);
			this.txtval.TabIndex = 3;
			this.txtval.Text = "0";
			this.txtval.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// txtVals
			// 
			this.txtVals.Location = new System.Drawing.Point(160, 68);
			this.txtVals.Name = "txtVals";
			this.txtVals.Size = new System.Drawing.Size(176, 22);
			this.txtVals.TabIndex = 2;
			this.txtVals.Text = "65,66,67,68,69";
			this.txtVals.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// comDirectIO
			// 
			this.comDirectIO.Items.AddRange(new object[] {
            "ReverseVideoOn",
            "ReverseVideoOff",
            "SelectInternationalCharSet",
            "BoldFontsOn",
            "BoldFontsOff",
            "UnderlineOn",
            "UnderlineOff",
            "SetCharSpacing",
            "DrawerKickOut"});
			this.comDirectIO.Location = new System.Drawing.Point(160, 16);
			this.comDirectIO.Name = "comDirectIO";
			this.comDirectIO.Size = new System.Drawing.Size(176, 20);
			this.comDirectIO.TabIndex = 1;
			// 
			// btnDirectIO
			// 
			this.btnDirectIO.Location = new System.Drawing.Point(234, 101);
			this.btnDirectIO.Name = "btnDirectIO";
			this.btnDirectIO.Size = new System.Drawing.Size(102, 37);
			this.btnDirectIO.TabIndex = 0;
			this.btnDirectIO.Text = "Direct IO";
			this.btnDirectIO.Click += new System.EventHandler(this.btnDirectIO_Click);
			// 
			// ldlClaimed
			// 
			this.ldlClaimed.Location = new System.Drawing.Point(8, 369);
			this.ldlClaimed.Name = "ldlClaimed";
			this.ldlClaimed.Size = new System.Drawing.Size(136, 19);
			this.ldlClaimed.TabIndex = 76;
			this.ldlClaimed.Text = "Claimed :";
			// 
			// txtClaimed
			// 
			this.txtClaimed.Location = new System.Drawing.Point(168, 360);
			this.txtClaimed.Name = "txtClaimed";
			this.txtClaimed.ReadOnly = true;
			this.txtClaimed.Size = new System.Drawing.Size(184, 22);
			this.txtClaimed.TabIndex = 77;
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(8, 397);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(136, 18);
			this.lblStatus.TabIndex = 78;
			this.lblStatus.Text = "Status :";
			// 
			// txtStatus
			// 
			this.txtStatus.Location = new System.Drawing.Point(168, 388);
			this.txtStatus.Name = "txtStatus";
			this.txtStatus.ReadOnly = true;
			this.txtStatus.Size = new System.Drawing.Size(184, 22);
			this.txtStatus.TabIndex = 79;
			// 
			// pnlSeperator
			// 
			this.pnlSeperator.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.pnlSeperator.Location = new System.Drawing.Point(8, 185);
			this.pnlSeperator.Name = "pnlSeperator";
			this.pnlSeperator.Size = new System.Drawing.Size(344, 2);
			this.pnlSeperator.TabIndex = 80;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.ClientSize = new System.Drawing.Size(730, 578);
			this.Controls.Add(this.pnlSeperator);
			this.Controls.Add(this.txtStatus);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.txtClaimed);
			this.Controls.Add(this.ldlClaimed);
			this.Controls.Add(this.groupDirectIO);
			this.Controls.Add(this.groupFormat);
			this.Controls.Add(this.groupPrint);
			this.Controls.Add(this.btnProperties);
			this.Controls.Add(this.btnStatistics);
			this.Controls.Add(this.btnCheckHealth);
			this.Controls.Add(this.txtDeviceName);
			this.Controls.Add(this.txtDeviceDesc);
			this.Controls.Add(this.txtSvcObjVer);
			this.Controls.Add(this.txtSvcObjDesc);
			this.Controls.Add(this.txtState);
			this.Controls.Add(this.txtCheckHealthText);
			this.Controls.Add(this.lblDeviceName);
			this.Controls.Add(this.lblDeviceDesc);
			this.Controls.Add(this.lblSvcObjVer);
			this.Controls.Add(this.lblSvcObjDesc);
			this.Controls.Add(this.lblState);
			this.Controls.Add(this.lblCheckHealthText);
			this.Controls.Add(this.btnClearOutput);
			this.Controls.Add(this.chkDeviceEnabled);
			this.Controls.Add(this.lblPosPrinterList);
			this.Controls.Add(this.trvPosPrn);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnRelease);
			this.Controls.Add(this.btnClaim);
			this.Controls.Add(this.btnOpen);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Caldanex -PosPrinter";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.groupPrint.ResumeLayout(false);
			this.groupPrint.PerformLayout();
			this.groupFormat.ResumeLayout(false);
			this.groupFormat.PerformLayout();
			this.groupDirectIO.ResumeLayout(false);
			this.groupDirectIO.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// [STAThread] above is needed because Windows Forms and the common dialogs require a
			// single-threaded apartment.
			Application.Run(new MainForm());
		}
		
		private void MainForm_Load(object sender, EventArgs e)
		{
			// Setting SelectedIndex fires the combos' SelectedIndexChanged handlers. Rotation and
			// transaction therefore start at Normal. No printer exists yet, and that is harmless
			// because those handlers only set fields.
			comAlignment.SelectedIndex = 0;
			comTxtPosition.SelectedIndex = 0;
			comRotatePrint.SelectedIndex = 0;
			comTransactionPrint.SelectedIndex = 0;
			// The events are hooked before the first tree build so that devices plugged in
			// afterwards trigger a rebuild.
			posExpl = new PosExplorer();
			posExpl.DeviceAddedEvent += new DeviceChangedEventHandler(posExpl_DeviceAddedEvent);
			posExpl.DeviceRemovedEvent += new DeviceChangedEventHandler(posExpl_DeviceRemovedEvent);
			PopulateDeviceTree();
		}
		
		private void PopulateDeviceTree()
		{
			//find the POS Printer devices installed
			posDevicesInfo = posExpl.GetDevices(DeviceType.PosPrinter);
			// Clearing first lets this method run again from the device add/remove events without
			// creating duplicate nodes.
			trvPosPrn.Nodes.Clear();
			for (int y = 0; y < posDevicesInfo.Count; y++) {
				string hid = posDevicesInfo[y].HardwareId;
				string hPath = posDevicesInfo[y].HardwarePath;
				// Entries with neither a hardware id nor a hardware path are skipped.
				if ((hid == string.Empty) && (hPath == string.Empty)) {
					continue;
				}
				// The id is lowercased so the substring checks below match whatever case the
				// system reports.
				hid = hid.ToLower();
				// A device is listed when its id contains either marker. Otherwise its Description
				// must contain the vendor string below, and that check is case-sensitive.
				if (((hid.IndexOf("lptenum") != -1)) || ((hid.IndexOf("vid_0d3a") != -1))) {
					TreeNode tn = new TreeNode(posDevicesInfo[y].ServiceObjectName);
					// The DeviceInfo is kept on the node so btnOpen_Click can create the instance
					// from the selected node.
					tn.Tag = posDevicesInfo[y];
					trvPosPrn.Nodes.Add(tn);
				} else {
					string temp = posDevicesInfo[y].Description;
					if ((temp.IndexOf("Caldanex") != -1)) {
						TreeNode tn = new TreeNode(posDevicesInfo[y].ServiceObjectName);
						tn.Tag = posDevicesInfo[y];
						trvPosPrn.Nodes.Add(tn);
					}
				}
			}
			// With no matches, Open is disabled and the method returns. With several, the user is
			// asked to pick one, and Open is still enabled.
			if (trvPosPrn.Nodes.Count == 0) {
				MessageBox.Show("There is no Caldanex Pos Printer devices in your system", "Caldanex - Pos Printer");
				btnOpen.Enabled = false;
				return;
			} else if (trvPosPrn.Nodes.Count > 1) {
				MessageBox.Show("There are more than one Caldanex PosPrinter devices in your system\r\n" + "Select the device you want to use", "Caldanex - Pos Printer");
			}
			btnOpen.Enabled = true;
			// Focuses the tree so a node can be chosen with the keyboard.
			trvPosPrn.Select();
		}
		
		private void posExpl_DeviceAddedEvent(object sender, DeviceChangedEventArgs e)
		{
			// PosExplorer may raise this event off the UI thread. The handler re-queues itself on
			// the UI thread with the same arguments before touching any controls.
			if (InvokeRequired) { BeginInvoke(new DeviceChangedEventHandler(posExpl_DeviceAddedEvent), sender, e); return; }
			// Refresh updates the explorer's device list before PopulateDeviceTree queries it
			// again.
			posExpl.Refresh();
			PopulateDeviceTree();
		}
		
		private void posExpl_DeviceRemovedEvent(object sender, DeviceChangedEventArgs e)
		{
			if (InvokeRequired) { BeginInvoke(new DeviceChangedEventHandler(posExpl_DeviceRemovedEvent), sender, e); return; }
			posExpl.Refresh();
			PopulateDeviceTree();
		}
		
		private void btnOpen_Click(object sender, EventArgs e)
		{
			try {
				if (trvPosPrn.SelectedNode.Index != -1) {
					// CreateInstance returns a general device object, which is cast to PosPrinter.
					// Open must succeed before any property is read in RefreshData.
					selectedPosPrinter = (PosPrinter)posExpl.CreateInstance((DeviceInfo)trvPosPrn.SelectedNode.Tag);
					selectedPosPrinter.Open();
					RefreshData();
					// Once open, the next steps (Claim, Close, Properties and the option groups)
					// are enabled. Claim-only actions wait for btnClaim_Click.
					btnOpen.Enabled = false;
					
					btnClaim.Enabled = true;
					btnClose.Enabled = true;
					btnProperties.Enabled = true;
					
					groupDirectIO.Enabled = true;
					groupFormat.Enabled = true;
					groupPrint.Enabled = true;
					
					// Polling starts only after Open, because RefreshData reads properties of the
					// opened device.
					tmrDataRefresh.Enabled = true;
				}
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnClaim_Click(object sender, EventArgs e)
		{
			try {
				// Waits up to 2000 milliseconds for exclusive access. If that fails, the exception
				// leaves every button as it was.
				selectedPosPrinter.Claim(2000);
				btnRelease.Enabled = true;
				btnClearOutput.Enabled = true;
				btnCheckHealth.Enabled = true;
				btnStatistics.Enabled = true;
				btnClaim.Enabled = false;
				// The checkbox shows the device's actual DeviceEnabled value after the claim, not
				// a value assumed by the form.
				chkDeviceEnabled.Checked = selectedPosPrinter.DeviceEnabled;
				chkDeviceEnabled.Enabled = true;
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnRelease_Click(object sender, EventArgs e)
		{
			try {
				// Release undoes Claim. Only the claim-level controls are disabled, and the device
				// stays open.
				selectedPosPrinter.Release();
				chkDeviceEnabled.Enabled = false;
				btnRelease.Enabled = false;
				btnClearOutput.Enabled = false;
				btnCheckHealth.Enabled = false;
				btnStatistics.Enabled = false;
				btnClaim.Enabled = true;
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnClose_Click(object sender, EventArgs e)
		{
			try {
				// A claimed device is released first, and the Claimed text is refreshed before
				// closing. btnRelease_Click catches its own errors, so closing continues even if
				// the release fails.
				if(selectedPosPrinter.Claimed) {
					btnRelease_Click(null, null);
					RefreshData();
				}
				// The timer stops before Close so that a tick does not read properties from a
				// closed device.
				tmrDataRefresh.Enabled = false;
				selectedPosPrinter.Close();
				// State is read once more after Close because the timer no longer refreshes it.
				txtState.Text = selectedPosPrinter.State.ToString();
				btnOpen.Enabled = true;
				
				btnClaim.Enabled = false;
				btnRelease.Enabled = false;
				btnClose.Enabled = false;
				btnClearOutput.Enabled = false;
				btnCheckHealth.Enabled = false;
				btnStatistics.Enabled = false;
				btnProperties.Enabled = false;
				chkDeviceEnabled.Enabled = false;
				
				groupDirectIO.Enabled = false;
				groupFormat.Enabled = false;
				groupPrint.Enabled = false;
			} catch (PosControlException posCtrlEx) {
				MessageBox.Show(posCtrlEx.Message, "Caldanex - Exception");
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnCheckHealth_Click(object sender, EventArgs e)
		{
			try {
				// Runs an External-level health check, then shows the text the device reports for
				// it.
				selectedPosPrinter.CheckHealth(HealthCheckLevel.External);
				txtCheckHealthText.Text = selectedPosPrinter.CheckHealthText;
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnStatistics_Click(object sender, EventArgs e)
		{
			try {
				// Hands the same open printer instance to a separate form. Show opens it without
				// blocking this form.
				StatisticsForm statisticsForm = new StatisticsForm(selectedPosPrinter);
				statisticsForm.Show();
				btnStatistics.FindForm();
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnProperties_Click(object sender, EventArgs e)
		{
			try {
				// Like statistics, the properties form works directly on the shared printer
				// instance.
				PropertiesForm propertiesForm = new PropertiesForm(selectedPosPrinter);
				propertiesForm.Show();
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		/// <summary>
		/// Maps each byte to the char with the same code, so {65, 66} gives "AB" and an empty array
		/// gives "".
		/// </summary>
		public static string ConvertToString(byte[] data)
		{
			string _out = "";
			for (int i = 0; i < data.Length; i++) {
				_out = _out + Convert.ToChar(data[i]);
			}
			return _out;
		}//end of function ConvertToString
		
		private void chkDeviceEnabled_Click(object sender, EventArgs e)
		{
			try {
				// Writes the checkbox value to the device. When enabling succeeds, the current
				// code page is shown in the list.
				selectedPosPrinter.DeviceEnabled = chkDeviceEnabled.Checked;
				if (selectedPosPrinter.DeviceEnabled) {
					// Setting SelectedIndex fires comCharList_SelectedIndexChanged, which writes
					// the same CharacterSet back to the device. An unknown code page maps to -1
					// and clears the selection.
					comCharList.SelectedIndex = CodePageNumber_to_Index(selectedPosPrinter.CharacterSet);
				}
			} catch (Exception ex) {
				// On failure the checkbox is set back to the device's real enabled state, so the
				// two stay in agreement.
				chkDeviceEnabled.Checked = selectedPosPrinter.DeviceEnabled;
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}	//end of function chkDeviceEnabled_Click
		
		/// <summary>
		/// Copies the open device's identity and state into the read-only text boxes. It is called
		/// on Open, before Close and on every timer tick.
		/// </summary>
		private void RefreshData()
		{
			txtCheckHealthText.Text = selectedPosPrinter.CheckHealthText;
			txtState.Text = selectedPosPrinter.State.ToString();
			txtSvcObjDesc.Text = selectedPosPrinter.ServiceObjectDescription;
			txtSvcObjVer.Text = selectedPosPrinter.ServiceObjectVersion.ToString();
			txtDeviceDesc.Text = selectedPosPrinter.DeviceDescription;
			txtDeviceName.Text = selectedPosPrinter.DeviceName;
			txtClaimed.Text = selectedPosPrinter.Claimed.ToString();
			// Status stays blank unless the device is enabled. When enabled, it is a list of flags
			// each ending in a semicolon, followed by ErrorString, for example
			// "Online;CoverOpen;PaperEmpty;" plus that string.
			txtStatus.Text = string.Empty;
			if (selectedPosPrinter.DeviceEnabled) {
				if (selectedPosPrinter.PowerState == PosControlPowerState.Offline) {
					txtStatus.Text = "Offline;";
				} else {
					txtStatus.Text = "Online;";
				}
				if (selectedPosPrinter.CoverOpen) {
					txtStatus.Text += "CoverOpen;";
				}
				if (selectedPosPrinter.RecNearEnd) {
					txtStatus.Text += "PaperNearEnd;";
				}
				if (selectedPosPrinter.RecEmpty) {
					txtStatus.Text += "PaperEmpty;";
				}
				txtStatus.Text += selectedPosPrinter.ErrorString;
			}
		}
		
		private void tmrDataRefresh_Tick(object sender, EventArgs e)
		{
			RefreshData();
		}
		
		private void btnnormal_Click(object sender, EventArgs e)
		{
			try {
				// A typed "ESC|bCHi" becomes the escape character followed by "|bCHi". The ESC
				// plus "|1lF" appended at the end is the UnifiedPOS sequence that feeds one line,
				// so every print ends on a new line.
				string data = (this.txtToPrint.Text).Replace("ESC", ((char)ESC).ToString()) + ((char)ESC) + "|1lF";
				selectedPosPrinter.PrintNormal(currentStation, data);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void comCurrentStation_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Only "Receipt" changes the station. Any other text leaves currentStation unchanged.
			if (comCurrentStation.Text == "Receipt")
				currentStation = PrinterStation.Receipt;
		}
		
		private void comTransactionPrint_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Any text other than "Normal" selects Transaction. The combo is a drop-down list, so
			// only its two items can appear.
			if (comTransactionPrint.Text == "Normal") currentTransaction = PrinterTransactionControl.Normal;
			else currentTransaction = PrinterTransactionControl.Transaction;
		}
		
		private void comRotatePrint_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Each string here matches a combo item and its PrintRotation name. Text that matches
			// none leaves currentRotation unchanged.
			if (comRotatePrint.Text == "Normal") currentRotation = PrintRotation.Normal;
			else if (comRotatePrint.Text == "Right90") currentRotation = PrintRotation.Right90;
			else if (comRotatePrint.Text == "Left90") currentRotation = PrintRotation.Left90;
			else if (comRotatePrint.Text == "Rotate180") currentRotation = PrintRotation.Rotate180;
			else if (comRotatePrint.Text == "BitmapRight90") currentRotation = PrintRotation.BitmapRight90;
			else if (comRotatePrint.Text == "BitmapLeft90") currentRotation = PrintRotation.BitmapLeft90;
			else if (comRotatePrint.Text == "BitmapRotate180") currentRotation = PrintRotation.BitmapRotate180;
			else if (comRotatePrint.Text == "BarcodeRight90") currentRotation = PrintRotation.BarcodeRight90;
			else if (comRotatePrint.Text == "BarcodeLeft90") currentRotation = PrintRotation.BarcodeLeft90;
			else if (comRotatePrint.Text == "BarcodeRotate180") currentRotation = PrintRotation.BarcodeRotate180;
			else if (comRotatePrint.Text == "BitmapBarcodeRight90") currentRotation = PrintRotation.BitmapBarcodeRight90;
			else if (comRotatePrint.Text == "BitmapBarcodeLeft90") currentRotation = PrintRotation.BitmapBarcodeLeft90;
			else if (comRotatePrint.Text == "BitmapBarcodeRotate180") currentRotation = PrintRotation.BitmapBarcodeRotate180;
		}
		
		private void btnImmediate_Click(object sender, EventArgs e)
		{
			try {
				// Builds the same string as btnnormal_Click, but PrintImmediate is called in place
				// of PrintNormal.
				string data = (this.txtToPrint.Text).Replace("ESC", ((char)ESC).ToString()) + ((char)ESC) + "|1lF";
				selectedPosPrinter.PrintImmediate(currentStation, data);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnBarCode_Click(object sender, EventArgs e)
		{
			try {
				int alignment, width, height;
				BarCodeSymbology barCodeType;
				BarCodeTextPosition txtPosition;
				
				// Left, Center and Right map to -1, -2 and -3, the PosPrinter alignment constants.
				// Any other text is parsed as a number and passed on unchanged.
				try {
					if (comAlignment.Text == "Left")
						alignment = -1;
					else if (comAlignment.Text == "Center")
						alignment = -2;
					else if (comAlignment.Text == "Right")
						alignment = -3;
					else
						alignment = int.Parse(comAlignment.Text);
				} catch {
					throw new Exception("Text alignment parameter is invalid.");
				}
				try {
					width = int.Parse(txtWidth.Text);
				} catch {
					throw new Exception("Width parameter is invalid.");
				}
				try {
					height = int.Parse(txtHight.Text);
				} catch {
					throw new Exception("Height parameter is invalid.");
				}
				try {
					// The two QR entries are not PosPrinter symbology names, so they are computed
					// as offsets 2 and 3 above BarCodeSymbology.Other. Every other item is parsed
					// by name, ignoring case.
					if (this.comBarCode.Text.Equals("QRCode1"))
					{
						barCodeType = BarCodeSymbology.Other + 2;
					}
					else if(this.comBarCode.Text.Equals("QRCode2"))
					{
						barCodeType = BarCodeSymbology.Other + 3;
					}
					else
					{
						barCodeType = (BarCodeSymbology)Enum.Parse(typeof(BarCodeSymbology), comBarCode.Text, true);
					}
				} catch {
					throw new Exception("Barcode type parameter is invalid.");
				}
				try {
					// This parse is case-sensitive. The combo items Above, Below and None match
					// the enum names exactly.
					txtPosition = (BarCodeTextPosition)Enum.Parse(typeof(BarCodeTextPosition), comTxtPosition.Text);
				} catch {
					throw new Exception("Test position parameter is invalid.");
				}
				
				// The text box content is sent as the barcode data. Note the argument order:
				// height comes before width.
				selectedPosPrinter.PrintBarCode(currentStation, txtToPrint.Text, barCodeType, height, width, alignment, txtPosition);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnPrntBitmap_Click(object sender, EventArgs e)
		{
			try {
				OpenFileDialog fileDia = new OpenFileDialog();
				fileDia.Filter = "Image files|*.bmp;*.gif;*.jpg";
				// Nothing is printed if the dialog is cancelled. Alignment is resolved the same
				// way as for barcodes.
				if (fileDia.ShowDialog() == DialogResult.OK) {
					int alignment;
					if (comAlignment.Text == "Left")
						alignment = -1;
					else if (comAlignment.Text == "Center")
						alignment = -2;
					else if (comAlignment.Text == "Right")
						alignment = -3;
					else
						alignment = int.Parse(comAlignment.Text);
					
					// txtWidth is reused as the bitmap width. A non-numeric value throws, and the
					// outer catch reports it.
					selectedPosPrinter.PrintBitmap(currentStation, fileDia.FileName, int.Parse(txtWidth.Text), alignment);
				}
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnTransaction_Click(object sender, EventArgs e)
		{
			try {
				// In UnifiedPOS, Transaction begins buffering print calls and Normal ends the
				// buffer and prints it. The user switches the combo between the two clicks.
				selectedPosPrinter.TransactionPrint(currentStation, currentTransaction);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnCutRecipt_Click(object sender, EventArgs e)
		{
			try {
				// Passes 95 (100 - 5) as the cut percentage.
				selectedPosPrinter.CutPaper(100 - 5);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnRotatePrint_Click(object sender, EventArgs e)
		{
			try {
				// RotatePrint applies currentRotation to later print calls on the station.
				selectedPosPrinter.RotatePrint(currentStation, currentRotation);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void btnClearOutput_Click(object sender, EventArgs e)
		{
			try {
				selectedPosPrinter.ClearOutput();
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex - Exception");
			}
		}
		
		private void chkIdleFlag_CheckedChanged(object sender, EventArgs e)
		{
			try {
				selectedPosPrinter.FlagWhenIdle = chkIdleFlag.Checked;
				// The device's value is read back so the checkbox shows what the device accepted.
				// Setting Checked here fires this handler again only if the value changed.
				chkIdleFlag.Checked = selectedPosPrinter.FlagWhenIdle;
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex Eception");
			}
		}
		
		private void btnSetLogoBottom_Click(object sender, EventArgs e)
		{
			try {
				// txtData is shared: it holds logo text here, a bitmap number in SetBitmap, and an
				// integer for the line buttons.
				selectedPosPrinter.SetLogo(PrinterLogoLocation.Bottom, txtData.Text);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		private void btnSetLogoTop_Click(object sender, EventArgs e)
		{
			try {
				selectedPosPrinter.SetLogo(PrinterLogoLocation.Top, txtData.Text);
			} catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		private void btnSetBitmap_Click(object sender, EventArgs e)
		{
			try{
				OpenFileDialog fileDia = new OpenFileDialog();
				fileDia.Filter = "Image files|*.bmp;*.gif;*.jpg";
				if (fileDia.ShowDialog() == DialogResult.OK) {
					int alignment;
					if (comAlignment.Text == "Left")
						alignment = -1;
					else if (comAlignment.Text == "Center")
						alignment = -2;
					else if (comAlignment.Text == "Right")
						alignment = -3;
					else
						alignment = int.Parse(comAlignment.Text);
					
					// The bitmap slot number comes from txtData. The default text "SetLogo" is not
					// a number, so it throws until it is replaced.
					int bitMapNumber = int.Parse(txtData.Text);
					selectedPosPrinter.SetBitmap(bitMapNumber, currentStation, fileDia.FileName, int.Parse(txtWidth.Text), alignment);
				}
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		private void btnCharsOnline_Click(object sender, EventArgs e)
		{
			try{
				// The next three handlers parse txtData as an integer and assign it to a receipt
				// line property. A parse or device error is only reported.
				selectedPosPrinter.RecLineChars = int.Parse(txtData.Text);
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		private void btnLineHight_Click(object sender, EventArgs e)
		{
			try{
				selectedPosPrinter.RecLineHeight = int.Parse(txtData.Text);
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		private void btnLineSpasing_Click(object sender, EventArgs e)
		{
			try{
				selectedPosPrinter.RecLineSpacing = int.Parse(txtData.Text);
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		private void chkMapCharSet_CheckedChanged(object sender, EventArgs e)
		{
			try{
				// MapCharacterSet and RecLetterQuality are written straight from their checkboxes,
				// with no read-back.
				selectedPosPrinter.MapCharacterSet = chkMapCharSet.Checked;
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		private void chkLetterQuality_CheckedChanged(object sender, EventArgs e)
		{
			try{
				selectedPosPrinter.RecLetterQuality = chkLetterQuality.Checked;
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		private void btnDirectIO_Click(object sender, EventArgs e)
		{
			try{
				string s = txtVals.Text;
				// txtVals is comma-separated decimal text. "65,66,67" becomes bytes 65, 66, 67.
				// The unchecked cast wraps values, so 300 becomes 44 and -1 becomes 255.
				string[] array = s.Split(new char[]{','});
				byte[] data = new byte[array.Length];
				// Parsing runs before the switch. An empty or non-numeric entry therefore throws
				// for every command, including those that pass no data.
				for(int i=0;i<array.Length;i++){
					data[i] = (byte)Convert.ToInt16(array[i]);
				}
				
				// The command number is the list index plus one. Only indices 2 and 7 pass txtval
				// as the numeric parameter, and only index 8 passes both txtval and the parsed
				// bytes. With no selection (-1), nothing is sent.
				switch (comDirectIO.SelectedIndex){
					case 0: 
						selectedPosPrinter.DirectIO(1, 0, null);
						break;
					case 1:
						selectedPosPrinter.DirectIO(2, 0, null);
						break;
					case 2:
						selectedPosPrinter.DirectIO(3, Convert.ToInt32(txtval.Text), null);
						break;
					case 3:
						selectedPosPrinter.DirectIO(4, 0, null);
						break;
					case 4:
						selectedPosPrinter.DirectIO(5, 0, null);
						break;
					case 5:
						selectedPosPrinter.DirectIO(6, 0, null);
						break;
					case 6:
						selectedPosPrinter.DirectIO(7, 0, null);
						break;
					case 7:
						selectedPosPrinter.DirectIO(8, Convert.ToInt32(txtval.Text), null);
						break;
					case 8:
						selectedPosPrinter.DirectIO(9, Convert.ToInt32(txtval.Text), data);
						break;
				}
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		private void btnValidateData_Click(object sender, EventArgs e)
		{
			try{
				// Builds the same escaped string as the print buttons, so ValidateData checks
				// exactly what PrintNormal would send.
				string data = (txtToPrint.Text).Replace("ESC",((char)ESC).ToString()) + ((char)ESC) + "|1lF";
				selectedPosPrinter.ValidateData(currentStation, data);
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		private void comCharList_SelectedIndexChanged(object sender, EventArgs e)
		{
			int set;
			// Each index matches the order of the comCharList items, for example index 13 becomes
			// 1251. CodePageNumber_to_Index must keep the inverse mapping in the same order.
			switch(comCharList.SelectedIndex)
			{
				case 0:
					set=437;
					break;
				case 1:
					set=737;
					break;
				case 2:
					set=850;
					break;
				case 3:
					set=852;
					break;
				case 4:
					set=855;
					break;
				case 5:
					set=857;
					break;
				case 6:
					set=858;
					break;
				case 7:
					set=860;
					break;
				case 8:
					set=863;
					break;
				case 9:
					set=865;
					break;
				case 10:
					set=866;
					break;
				case 11:
					set=932;
					break;
				case 12:
					set=949;
					break;
				case 13:
					set=1251;
					break;
				case 14:
					set=1253;
					break;
				case 15:
					set=1254;
					break;
				case 16:
					set=1256;
					break;
				case 17:
					set=1257;
					break;
				default:
					// Clearing to -1 fires this handler again, which lands in default with no
					// change and then returns.
					comCharList.SelectedIndex = -1;
					return;
			}
			try{				
				selectedPosPrinter.CharacterSet = set;
			}catch(Exception ex){
				// If the device rejects the code page, the selection is cleared so the list no
				// longer shows a set that was not applied.
				comCharList.SelectedIndex = -1;
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		private void comSpecialRotation_SelectedIndexChanged(object sender, EventArgs e)
		{
			try{
				// Indices 0 to 3 follow the combo item order. Any other index, such as -1, leaves
				// RotateSpecial unchanged.
				switch(comSpecialRotation.SelectedIndex)
				{
					case 0:
						selectedPosPrinter.RotateSpecial = Rotation.Normal;
						break;
					case 1:
						selectedPosPrinter.RotateSpecial = Rotation.Right90;
						break;
					case 2:
						selectedPosPrinter.RotateSpecial = Rotation.Left90;
						break;
					case 3:
						selectedPosPrinter.RotateSpecial = Rotation.Rotate180;
						break;
				}
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}

        private void selectedPosPrinter_StatusUpdateEvent(object sender, StatusUpdateEventArgs e)
        {
        }

		private void btnDrawerKickOutPin2_Click(object sender, EventArgs e)
		{
			try{
				// Sends the same command number as the DrawerKickOut list entry, with fixed bytes.
				// The numeric parameter is 0 here and 1 in the pin-5 handler.
				byte[] data = new byte[]{100, 100};
				selectedPosPrinter.DirectIO(9, 0, data);
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}

		private void btnDrawerKickOutPin5_Click(object sender, EventArgs e)
		{
			try{
				byte[] data = new byte[]{100, 100};
				selectedPosPrinter.DirectIO(9, 1, data);
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		private void btnSetDefaultCharacterSet_Click(object sender, EventArgs e)
		{
			try{
				// Passes the current CharacterSet as decimal text to UpdateStatistic under the
				// name "DefaultCodePage", so 437 becomes "437".
				selectedPosPrinter.UpdateStatistic("DefaultCodePage",selectedPosPrinter.CharacterSet.ToString());
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "Caldanex-Exception");
			}
		}
		
		/// <summary>
		/// The inverse of comCharList_SelectedIndexChanged: 1251 gives 13. Any code page not in the
		/// list gives -1, which clears the combo selection when assigned.
		/// </summary>
		private int CodePageNumber_to_Index(int CodePage)
		{
			int index;
			switch(CodePage)
			{
				case 437:
					index=0;
					break;
				case 737:
					index=1;
					break;
				case 850:
					index=2;
					break;
				case 852:
					index=3;
					break;
				case 855:
					index=4;
					break;
				case 857:
					index=5;
					break;
				case 858:
					index=6;
					break;
				case 860:
					index=7;
					break;
				case 863:
					index=8;
					break;
				case 865:
					index=9;
					break;
				case 866:
					index=10;
					break;
				case 932:
					index=11;
					break;
				case 949:
					index=12;
					break;
				case 1251:
					index=13;
					break;
				case 1253:
					index=14;
					break;
				case 1254:
					index=15;
					break;
				case 1256:
					index=16;
					break;
				case 1257:
					index=17;
					break;
				default:
					index=-1;
					break;
			}
			return index;
		}
	}
}
