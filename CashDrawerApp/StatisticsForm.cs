using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Microsoft.PointOfService;

// The statistics window of the Caldanex programs: CashDrawerApp, LineDisplayApp and PosPrinterApp each open
// it for their device (new StatisticsForm(device)). It is one file compiled into each program, so it lives
// in the global namespace, which the three program namespaces all see.

/// <summary>
/// Represents a Form that displays the statistics (names and values) of the selected device
/// </summary>
public class StatisticsForm : System.Windows.Forms.Form
{
	private System.Windows.Forms.Label lblStatistics;
	private System.Windows.Forms.ListView lvwStatistics;
	private System.Windows.Forms.ColumnHeader colName;
	private System.Windows.Forms.ColumnHeader colValue;

	#region Local Variables
	private System.ComponentModel.Container components = null;
	#endregion

	#region Constructor

	/// <summary>
	/// Reads the statistics of the device; a device that cannot report them throws here, to the caller
	/// </summary>
	public StatisticsForm(Microsoft.PointOfService.PosCommon selectedDevice)
	{
		// InitializeComponent must come first: it creates lvwStatistics, which ShowStatistics
		// fills.
		InitializeComponent();
		ShowStatistics(selectedDevice.RetrieveStatistics());
	}
	#endregion


	#region Cleanup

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
		this.lblStatistics = new System.Windows.Forms.Label();
		this.lvwStatistics = new System.Windows.Forms.ListView();
		this.colName = new System.Windows.Forms.ColumnHeader();
		this.colValue = new System.Windows.Forms.ColumnHeader();
		this.SuspendLayout();
		// 
		// lblStatistics
		// 
		this.lblStatistics.Location = new System.Drawing.Point(8, 8);
		this.lblStatistics.Name = "lblStatistics";
		this.lblStatistics.Size = new System.Drawing.Size(104, 23);
		this.lblStatistics.TabIndex = 0;
		this.lblStatistics.Text = "Device Statistics";
		// 
		// lvwStatistics
		// 
		this.lvwStatistics.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colName,
			this.colValue});
		this.lvwStatistics.FullRowSelect = true;
		this.lvwStatistics.Location = new System.Drawing.Point(16, 32);
		this.lvwStatistics.Name = "lvwStatistics";
		this.lvwStatistics.Size = new System.Drawing.Size(376, 272);
		this.lvwStatistics.TabIndex = 1;
		this.lvwStatistics.View = System.Windows.Forms.View.Details;
		// 
		// colName
		// 
		this.colName.Text = "Name";
		this.colName.Width = 220;
		// 
		// colValue
		// 
		this.colValue.Text = "Value";
		this.colValue.Width = 150;
		// 
		// StatisticsForm
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(408, 318);
		this.Controls.Add(this.lvwStatistics);
		this.Controls.Add(this.lblStatistics);
		this.Name = "StatisticsForm";
		this.Text = "Caldanex - Statistics Form";
		this.ResumeLayout(false);
	}
	#endregion

	/// <summary>
	/// List each statistic of the XML the device returns (&lt;Statistic&gt;&lt;Name/&gt;&lt;Value/&gt;&lt;/Statistic&gt;)
	/// </summary>
	private void ShowStatistics(string statistics)
	{
		XmlDocument doc = new XmlDocument();
		// Malformed XML throws XmlException here. Like a RetrieveStatistics failure, it leaves the
		// constructor and no form is created.
		doc.LoadXml(statistics);
		// Statistic elements are found at any depth and listed in document order; a document with
		// none gives an empty list.
		foreach (XmlNode statistic in doc.GetElementsByTagName("Statistic"))
		{
			// Each Statistic needs Name and Value child elements. A missing one makes the indexer
			// return null, and this line throws.
			ListViewItem item = new ListViewItem(statistic["Name"].InnerText);
			item.SubItems.Add(statistic["Value"].InnerText);
			lvwStatistics.Items.Add(item);
		}
	}
}
