/*
 * Shows a read-only snapshot of one point-of-service printer's capability and property values in a
 * small window. The caller passes the PosPrinter to the constructor, which stores it and builds
 * the controls. Nothing is read from the device until the form's Load event fires. The Load
 * handler then reads each property in a fixed order and appends it as a "Name : value" line to one
 * of two multiline text boxes: one for capabilities and one for general properties. Any exception
 * raised while reading is caught once for the whole sequence and reported in a message box.
 */
namespace PosPrinterApp
{
	using System;
	using Microsoft.PointOfService;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Dialog whose only state is the printer reference and its four controls; the text is built
	/// once on Load and is not refreshed while the form stays open.
	/// </summary>
	public class PropertiesForm : Form
	{
		Label lblCapabilities;
		Label lblDeviceProp;
		TextBox txtCapabilities;
		TextBox txtDeviceProp;
		/// <summary>
		/// The printer whose values are displayed. It is read only in the Load handler, so the
		/// boxes show its state at the moment the form loads, not at construction.
		/// </summary>
		private PosPrinter selectedPosPrinter;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		
		/// <summary>
		/// Stores the printer before building the controls. No null check is made here, so a null
		/// printer only surfaces later, when Load reads its first property and the resulting
		/// exception is shown by the catch with both boxes empty.
		/// </summary>
		public PropertiesForm(PosPrinter selectedPosPrinter)
		{
			this.selectedPosPrinter = selectedPosPrinter;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		/// <summary>
		/// Disposes the designer container only on an explicit dispose and only if it exists, then
		/// lets the base class release the form and its child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Layout is suspended while the four controls are positioned and added, then resumed once.
		/// The labels sit at y 8 and 160 above their boxes at y 32 and 184, inside a 408 by 318
		/// client area. The Load subscription made here is what later fills both boxes.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblCapabilities = new Label();
			this.lblDeviceProp = new Label();
			this.txtCapabilities = new TextBox();
			this.txtDeviceProp = new TextBox();			
			this.SuspendLayout();
			// 
			// lblCapabilities
			// 
			this.lblCapabilities.Location = new System.Drawing.Point(8, 8);
			this.lblCapabilities.Name = "lblCapabilities";
			this.lblCapabilities.Size = new System.Drawing.Size(104, 23);
			this.lblCapabilities.TabIndex = 0;
			this.lblCapabilities.Text = "Device Capabilities";
			// 
			// lblDeviceProp
			// 
			this.lblDeviceProp.Location = new System.Drawing.Point(8, 160);
			this.lblDeviceProp.Name = "lblDeviceProp";
			this.lblDeviceProp.TabIndex = 2;
			this.lblDeviceProp.Text = "Device Properties";
			// 
			// txtCapabilities
			// 
			this.txtCapabilities.Location = new System.Drawing.Point(16, 32);
			this.txtCapabilities.Multiline = true;
			this.txtCapabilities.Name = "txtCapabilities";
			this.txtCapabilities.ReadOnly = true;
			this.txtCapabilities.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtCapabilities.Size = new System.Drawing.Size(376, 112);
			this.txtCapabilities.TabIndex = 3;
			this.txtCapabilities.Text = "";
			// 
			// txtDeviceProp
			// 
			this.txtDeviceProp.Location = new System.Drawing.Point(16, 184);
			this.txtDeviceProp.Multiline = true;
			this.txtDeviceProp.Name = "txtDeviceProp";
			this.txtDeviceProp.ReadOnly = true;
			this.txtDeviceProp.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDeviceProp.Size = new System.Drawing.Size(376, 120);
			this.txtDeviceProp.TabIndex = 5;
			this.txtDeviceProp.Text = "";
			// 
			// PropertiesForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(408, 318);
			this.Controls.Add(this.txtDeviceProp);
			this.Controls.Add(this.txtCapabilities);
			this.Controls.Add(this.lblDeviceProp);
			this.Controls.Add(this.lblCapabilities);
			this.Name = "PropertiesForm";
			this.Text = "Caldanex - Properties Form";
			this.Load += new System.EventHandler(this.PropertiesForm_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Each line reassigns the whole Text, appending one property so the box grows line by
		/// line. The first entry in each box has no leading line break and every later one starts
		/// with \r\n, so N properties yield N lines. Values become text through string
		/// concatenation, so booleans appear as True or False and enum values by their member name.
		/// </summary>
		private void PropertiesForm_Load(object sender, System.EventArgs e)
		{
			// One try covers both sections, so a throw from any getter stops every later read.
			// Each getter runs before its line is appended. For example, if the tenth capability
			// getter throws, the capabilities box keeps the first nine lines, the properties box
			// stays empty, and the message box appears.
			try
			{
				//Set Capabilities
				this.txtCapabilities.Text = this.txtCapabilities.Text + "CapUpdateStatistics : " + this.selectedPosPrinter.CapUpdateStatistics;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapStatisticsReporting : " + this.selectedPosPrinter.CapStatisticsReporting;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapPowerReporting:  : " + this.selectedPosPrinter.CapPowerReporting;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapCharacterSet: " + this.selectedPosPrinter.CapCharacterSet;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapConcurrentJrnRec : " + this.selectedPosPrinter.CapConcurrentJrnRec;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapConcurrentJrnSlp : " + this.selectedPosPrinter.CapConcurrentJrnSlp;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapConcurrentRecSlp : " + this.selectedPosPrinter.CapConcurrentRecSlp;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapCoverSensor : " + this.selectedPosPrinter.CapCoverSensor;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapMapCharacterSet : " + this.selectedPosPrinter.CapMapCharacterSet;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapTransaction : " + this.selectedPosPrinter.CapTransaction;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecPresent : " + this.selectedPosPrinter.CapRecPresent;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRec2Color : " + this.selectedPosPrinter.CapRec2Color;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecBarCode : " + this.selectedPosPrinter.CapRecBarCode;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecBitmap : " + this.selectedPosPrinter.CapRecBitmap;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecBold : " + this.selectedPosPrinter.CapRecBold;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecEmptySensor : " + this.selectedPosPrinter.CapRecEmptySensor;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecItalic : " + this.selectedPosPrinter.CapRecItalic;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecLeft90 : " + this.selectedPosPrinter.CapRecLeft90;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecNearEndSensor : " + this.selectedPosPrinter.CapRecNearEndSensor;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecRight90 : " + this.selectedPosPrinter.CapRecRight90;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecRotate180 : " + this.selectedPosPrinter.CapRecRotate180;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecStamp : " + this.selectedPosPrinter.CapRecStamp;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecUnderline : " + this.selectedPosPrinter.CapRecUnderline;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecCartridgeSensor : " + this.selectedPosPrinter.CapRecCartridgeSensor;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecColor : " + this.selectedPosPrinter.CapRecColor;
				this.txtCapabilities.Text = this.txtCapabilities.Text + "\r\nCapRecMarkFeed : " + this.selectedPosPrinter.CapRecMarkFeed;

				//Set Device properties
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "AsyncMode : " + this.selectedPosPrinter.AsyncMode;
				// A null string property concatenates as empty text, leaving only the "Name : "
				// label on its line.
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nDeviceName : " + this.selectedPosPrinter.DeviceName;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nDeviceDescription : " + this.selectedPosPrinter.DeviceDescription;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nServiceObjectDescription : " + this.selectedPosPrinter.ServiceObjectDescription;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nServiceObjectVersion : " + this.selectedPosPrinter.ServiceObjectVersion;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nClaimed : " + this.selectedPosPrinter.Claimed;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nState : " + this.selectedPosPrinter.State;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nDeviceEnabled : " + this.selectedPosPrinter.DeviceEnabled;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nFreezeEventes : " + this.selectedPosPrinter.FreezeEvents;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nCheckHealthText : " + this.selectedPosPrinter.CheckHealthText;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRotateSpecial : " + this.selectedPosPrinter.RotateSpecial;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nMapMode : " + this.selectedPosPrinter.MapMode;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nMapCharacterSet : " + this.selectedPosPrinter.MapCharacterSet;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nFlagWhenIdle : " + this.selectedPosPrinter.FlagWhenIdle;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nPowerNotify : " + this.selectedPosPrinter.PowerNotify;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nPowerState : " + this.selectedPosPrinter.PowerState;
				// This entry shows the object's ToString result, or nothing after the label when
				// no synchronizing object is set.
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nSynchronizingObject : " + this.selectedPosPrinter.SynchronizingObject;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nOutputID : " + this.selectedPosPrinter.OutputId;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecLineChars : " + this.selectedPosPrinter.RecLineChars;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecLineCharsList : " + this.selectedPosPrinter.RecLineCharsList;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecLineHeight : " + this.selectedPosPrinter.RecLineHeight;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecLineSpacing : " + this.selectedPosPrinter.RecLineSpacing;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecLineWidth : " + this.selectedPosPrinter.RecLineWidth;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecLetterQuality : " + this.selectedPosPrinter.RecLetterQuality;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecEmpty : " + this.selectedPosPrinter.RecEmpty;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecNearEnd : " + this.selectedPosPrinter.RecNearEnd;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecSidewaysMaxLines : " + this.selectedPosPrinter.RecSidewaysMaxLines;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecSidewaysMaxChars : " + this.selectedPosPrinter.RecSidewaysMaxChars;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecLinesToPaperCut : " + this.selectedPosPrinter.RecLinesToPaperCut;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecBarCodeRotationList : " + this.selectedPosPrinter.RecBarCodeRotationList;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecBitmapRotationList : " + this.selectedPosPrinter.RecBitmapRotationList;
				this.txtDeviceProp.Text = this.txtDeviceProp.Text + "\r\nRecCartridgeState : " + this.selectedPosPrinter.RecCartridgeState;
			}
			catch(Exception exp)
			{
				// Only the exception's message is shown, without its type or stack. The form stays
				// open with whatever lines were appended before the failure.
				MessageBox.Show(exp.Message,"Caldanex - Exception");
			}
		}
	}
}
