using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.PointOfService;

namespace CashDrawerApp
{
	/// <summary>
	/// Represents a Form that displays the capabilities and properties of the selected cash drawer
	/// </summary>
	public class PropertiesForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblCapabilities;
		private System.Windows.Forms.Label lblDeviceProp;
		private System.Windows.Forms.TextBox txtCapabilities;
		private System.Windows.Forms.TextBox txtDeviceProp;

		#region Local Variables
		private Microsoft.PointOfService.CashDrawer selectedCaDr;
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructor

		/// <summary>
		/// The device is only stored here. Its properties are read in the Load handler, and the
		/// form never opens, claims, enables or closes it.
		/// </summary>
		public PropertiesForm(Microsoft.PointOfService.CashDrawer selectedCaDr)
		{
			this.selectedCaDr = selectedCaDr;

			InitializeComponent();
		}
		#endregion


		#region Cleanup

		/// <summary>
		/// Only components is released here; the cash drawer passed in stays with its owner.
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
		#endregion

		#region Event Handlers

		/// <summary>
		/// Display the cash drawer properties information
		/// </summary>
		private void PropertiesForm_Load(object sender, System.EventArgs e)
		{
			// One try covers every read, so the first property that throws ends both lists there.
			// Lines already appended stay in the boxes, and only that exception's message is
			// shown.
			try
			{
				//Capabilities of the cash drawer
				txtCapabilities.Text += "CapStatus : " + selectedCaDr.CapStatus;
				// Every line after the first starts with \r\n, the break a multiline TextBox shows
				// as a new line.
				txtCapabilities.Text += "\r\nCapStatusMultiDrawerDetect : " + selectedCaDr.CapStatusMultiDrawerDetect;
				txtCapabilities.Text += "\r\nCapPowerReporting : " + selectedCaDr.CapPowerReporting;
				txtCapabilities.Text += "\r\nCapStatisticsReporting : " + selectedCaDr.CapStatisticsReporting;
				txtCapabilities.Text += "\r\nCapUpdateStatistics : " + selectedCaDr.CapUpdateStatistics;

				//Properties of the cash drawer
				txtDeviceProp.Text += "DeviceName : " + selectedCaDr.DeviceName;
				txtDeviceProp.Text += "\r\nDeviceDescription : " + selectedCaDr.DeviceDescription;
				txtDeviceProp.Text += "\r\nServiceObjectDescription : " + selectedCaDr.ServiceObjectDescription;
				txtDeviceProp.Text += "\r\nServiceObjectVersion : " + selectedCaDr.ServiceObjectVersion;
				txtDeviceProp.Text += "\r\nClaimed : " + selectedCaDr.Claimed;
				txtDeviceProp.Text += "\r\nState : " + selectedCaDr.State;
				txtDeviceProp.Text += "\r\nDeviceEnabled : " + selectedCaDr.DeviceEnabled;
				txtDeviceProp.Text += "\r\nFreezeEvents : " + selectedCaDr.FreezeEvents;
				txtDeviceProp.Text += "\r\nCheckHealthText : " + selectedCaDr.CheckHealthText;
				txtDeviceProp.Text += "\r\nPowerNotify : " + selectedCaDr.PowerNotify;
				txtDeviceProp.Text += "\r\nPowerState : " + selectedCaDr.PowerState;
				txtDeviceProp.Text += "\r\nSynchronizingObject : " + selectedCaDr.SynchronizingObject;
				txtDeviceProp.Text += "\r\nDrawerOpened : " + selectedCaDr.DrawerOpened;
			}
			catch(System.Exception ex)
			{
				MessageBox.Show(ex.Message, "Caldanex" + " - Exception");
			}

		}
		#endregion

	}
}
