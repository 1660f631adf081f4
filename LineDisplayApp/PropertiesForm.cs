/*
 * Shows a read-only snapshot of a POS for .NET LineDisplay's capability flags and current property
 * values in two scrolling text boxes. The constructor only stores the device it is given and
 * builds the controls. The device is read once, in the Load handler, so the text reflects its
 * state when the form first opens and is not refreshed afterwards. An exception during the reads
 * stops the filling, keeps the lines written so far, and shows the message in a message box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.PointOfService;   //Reference this OPOS library in the application, i.e. Project>Add Reference>Browse>Find Microsoft.PointOfService.dll

namespace LineDisplayApp
{
	/// <summary>
	/// Represents a Form that displays the capabilities and properties of the selected LineDisplay
	/// </summary>
	public class PropertiesForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblCapabilities;
		private System.Windows.Forms.Label lblDeviceProp;
		private System.Windows.Forms.TextBox txtCapabilities;
		private System.Windows.Forms.TextBox txtDeviceProp;
		/// <summary>
		/// Required designer variable.
		/// </summary>

		#region Local Variables
		private Microsoft.PointOfService.LineDisplay selectedLineDisplay;
		/// <summary>
		/// Stays null because InitializeComponent never creates a container, so the null check in
		/// Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructor

		/// <summary>
		/// The form never opens, claims, enables or releases the device; it only reads it, so the
		/// caller keeps ownership and decides its state. A null device shows up only at Load, where
		/// the first property read throws and the catch reports it.
		/// </summary>
		public PropertiesForm(Microsoft.PointOfService.LineDisplay selectedLineDisplay)
		{
			this.selectedLineDisplay = selectedLineDisplay;

			InitializeComponent();
		}
		#endregion


		#region Cleanup

		/// <summary>
		/// Only the designer container is released here; the stored LineDisplay is not closed or
		/// disposed, which leaves that to the caller.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion


		#region Initialize Form Components

		/// <summary>
		/// Lays out two label and text-box pairs at fixed pixel positions, capabilities above
		/// (label at y 8) and properties below (label at y 160). Both boxes are multiline,
		/// read-only and vertically scrollable to hold the long lists. SuspendLayout and
		/// ResumeLayout batch the layout work, and the Load handler is wired here.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblCapabilities = new System.Windows.Forms.Label();
			this.lblDeviceProp = new System.Windows.Forms.Label();
			this.txtCapabilities = new System.Windows.Forms.TextBox();
			this.txtDeviceProp = new System.Windows.Forms.TextBox();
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
			this.txtCapabilities.ScrollBars = System.Windows.Forms.ScrollBars.Vertical  ;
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
		#endregion

		#region Event Handlers

		/// <summary>
		/// Display the LineDisplay properties information
		/// </summary>
		private void PropertiesForm_Load(object sender, System.EventArgs e)
		{
			// One try block covers every read, so the first property that throws skips all later
			// ones. Text already appended stays visible because each line is written to the box as
			// soon as it is read.
			try
			{
				//Capabilities of the LineDisplay
				txtCapabilities.Text += "CapBitmap : " + selectedLineDisplay.CapBitmap;
				// Every entry after the first starts with CRLF, the line break a multiline TextBox
				// needs. The first entry has none, so the box does not begin with an empty line.
				txtCapabilities.Text += "\r\nCapBlink : " + selectedLineDisplay.CapBlink;
				txtCapabilities.Text += "\r\nCapBlinkRate : " + selectedLineDisplay.CapBlinkRate;
				txtCapabilities.Text += "\r\nCapBrightness : " + selectedLineDisplay.CapBrightness; 
				txtCapabilities.Text += "\r\nCapCharacterSet : " + selectedLineDisplay.CapCharacterSet;
				txtCapabilities.Text += "\r\nCapCursorType : " + selectedLineDisplay.CapCursorType;
				txtCapabilities.Text += "\r\nCapCustomGlyph : " + selectedLineDisplay.CapCustomGlyph;
				txtCapabilities.Text += "\r\nCapDescriptors : " + selectedLineDisplay.CapDescriptors;
				txtCapabilities.Text += "\r\nCapHMarquee : " + selectedLineDisplay.CapHMarquee;
				txtCapabilities.Text += "\r\nCapICharWait : " + selectedLineDisplay.CapICharWait;
				txtCapabilities.Text += "\r\nCapMapCharacterSet : " + selectedLineDisplay.CapMapCharacterSet;
				txtCapabilities.Text += "\r\nCapPowerReporting : " + selectedLineDisplay.CapPowerReporting;
				txtCapabilities.Text += "\r\nCapReadBack : " + selectedLineDisplay.CapReadBack;
				txtCapabilities.Text += "\r\nCapReverse : " + selectedLineDisplay.CapReverse;
				txtCapabilities.Text += "\r\nCapScreenMode : " + selectedLineDisplay.CapScreenMode;
				txtCapabilities.Text += "\r\nCapStatisticsReporting : " + selectedLineDisplay.CapStatisticsReporting;
				txtCapabilities.Text += "\r\nCapUpdateStatistics : " + selectedLineDisplay.CapUpdateStatistics;
				txtCapabilities.Text += "\r\nCapVMarquee : " + selectedLineDisplay.CapVMarquee;

				//Properties of the LineDisplay
				txtDeviceProp.Text += "DeviceName : " + selectedLineDisplay.DeviceName;
				txtDeviceProp.Text += "\r\nDeviceDescription : " + selectedLineDisplay.DeviceDescription;
				txtDeviceProp.Text += "\r\nServiceObjectDescription : " + selectedLineDisplay.ServiceObjectDescription;
				txtDeviceProp.Text += "\r\nServiceObjectVersion : " + selectedLineDisplay.ServiceObjectVersion;
				txtDeviceProp.Text += "\r\nClaimed : " + selectedLineDisplay.Claimed;
				txtDeviceProp.Text += "\r\nState : " + selectedLineDisplay.State;
				txtDeviceProp.Text += "\r\nDeviceEnabled : " + selectedLineDisplay.DeviceEnabled;
				txtDeviceProp.Text += "\r\nFreezeEventes : " + selectedLineDisplay.FreezeEvents;
				txtDeviceProp.Text += "\r\nCheckHealthText : " + selectedLineDisplay.CheckHealthText;
				txtDeviceProp.Text += "\r\nPowerNotify : " + selectedLineDisplay.PowerNotify;
				txtDeviceProp.Text += "\r\nPowerState : " + selectedLineDisplay.PowerState;
				txtDeviceProp.Text += "\r\nSynchronizingObject : " + selectedLineDisplay.SynchronizingObject;   
				txtDeviceProp.Text += "\r\nCompatibility : " + selectedLineDisplay.Compatibility ;
				txtDeviceProp.Text += "\r\nCharacterSet : " + selectedLineDisplay.CharacterSet;
				txtDeviceProp.Text += "\r\nCharacterSetList : ";
				// The list property is read again on each pass of the loop. Entries are joined
				// with a trailing space, so a list of 101 and 998 yields "101 998 ".
				for (int lCount = 0; lCount < selectedLineDisplay.CharacterSetList.Length; lCount++)
					txtDeviceProp.Text += selectedLineDisplay.CharacterSetList[lCount] + " ";

				txtDeviceProp.Text += "\r\nCheckHealthText : " + selectedLineDisplay.CheckHealthText;
				txtDeviceProp.Text += "\r\nColumns : " + selectedLineDisplay.Columns;
				txtDeviceProp.Text += "\r\nCurrentWindow : " + selectedLineDisplay.CurrentWindow; 
				txtDeviceProp.Text += "\r\nCursorColumn : " + selectedLineDisplay.CursorColumn;
				txtDeviceProp.Text += "\r\nCursorRow : " + selectedLineDisplay.CursorRow;
				txtDeviceProp.Text += "\r\nCursorType : " + selectedLineDisplay.CursorType;
				txtDeviceProp.Text += "\r\nCursorUpdate : " + selectedLineDisplay.CursorUpdate;
				txtDeviceProp.Text += "\r\nCustomGlyphList : " ;   
				// Each glyph entry's ToString output is appended directly after the previous one.
				for (int lCount = 0; lCount < selectedLineDisplay.CustomGlyphList.Length; lCount++)
					txtDeviceProp.Text += selectedLineDisplay.CustomGlyphList[lCount].ToString() ;
				txtDeviceProp.Text += "\r\nDeviceBrightness : " + selectedLineDisplay.DeviceBrightness; 
				txtDeviceProp.Text += "\r\nDeviceColumns : " + selectedLineDisplay.DeviceColumns;
				txtDeviceProp.Text += "\r\nDeviceDescriptors : " + selectedLineDisplay.DeviceDescriptors;
				txtDeviceProp.Text += "\r\nDeviceRows : " + selectedLineDisplay.DeviceRows;
				txtDeviceProp.Text += "\r\nDeviceWindows : " + selectedLineDisplay.DeviceWindows;
				txtDeviceProp.Text += "\r\nGlyphHeight : " + selectedLineDisplay.GlyphHeight;
				txtDeviceProp.Text += "\r\nGlyphWidth : " + selectedLineDisplay.GlyphWidth;
				txtDeviceProp.Text += "\r\nInterCharacterWait : " + selectedLineDisplay.InterCharacterWait; 				
				txtDeviceProp.Text += "\r\nMapCharacterSet : " + selectedLineDisplay.MapCharacterSet;
				txtDeviceProp.Text += "\r\nMarqueeFormat : " + selectedLineDisplay.MarqueeFormat;
				txtDeviceProp.Text += "\r\nMarqueeRepeatWait : " + selectedLineDisplay.MarqueeRepeatWait;
				txtDeviceProp.Text += "\r\nMarqueeType : " + selectedLineDisplay.MarqueeType;
				txtDeviceProp.Text += "\r\nMarqueeUnitWait : " + selectedLineDisplay.MarqueeUnitWait;
				txtDeviceProp.Text += "\r\nMaximumX : " + selectedLineDisplay.MaximumX; 				
				txtDeviceProp.Text += "\r\nMaximumY : " + selectedLineDisplay.MaximumY;
				txtDeviceProp.Text += "\r\nRows : " + selectedLineDisplay.Rows;
				txtDeviceProp.Text += "\r\nScreenMode : " + selectedLineDisplay.ScreenMode;				
				txtDeviceProp.Text += "\r\nScreenModeList : " ;   
				// Screen mode entries are appended one after another after their label.
				for (int lCount = 0; lCount < selectedLineDisplay.ScreenModeList.Length; lCount++)
					txtDeviceProp.Text += selectedLineDisplay.ScreenModeList[lCount] ;
			}
			catch(System.Exception ex)
			{
				// Shows only the exception message, with a fixed caption. The form still opens,
				// holding whatever lines were filled before the failure.
				MessageBox.Show(ex.Message, "Caldanex" + " - Exception");
			}

		}  
		#endregion

	}
}
