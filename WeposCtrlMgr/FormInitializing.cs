/*
 * A fixed-size dialog, centred on screen and without close buttons, that lists status lines in a
 * list box above a progress bar. Callers set maximum, call resetProgress, then call addString and
 * IncrementPrograsBar as work proceeds. Each of these calls repaints its control at once through
 * Update, so the window keeps showing progress while the caller holds the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WeposCtrlMgr
{
	/// <summary>
	/// Start-up window of the device manager: what it is doing and how far it has come.
	/// </summary>
	public class FormInitializing : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox messages = new ListBox();
		private System.Windows.Forms.ProgressBar progressBar = new ProgressBar();

		public FormInitializing()
		{
			this.messages.Location = new Point(8, 8);
			this.messages.Size = new Size(320, 80);
			this.progressBar.Location = new Point(8, 96);
			this.progressBar.Size = new Size(320, 18);
			this.ClientSize = new Size(336, 122);
			this.Controls.Add(this.messages);
			this.Controls.Add(this.progressBar);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Caldanex Device Manager";
		}

		/// <summary>
		/// The range of the bar, 100 until set. If it is set below the bar's current value, the
		/// value drops to it.
		/// </summary>
		public int maximum
		{
			get { return progressBar.Maximum; }
			set { progressBar.Maximum = value; }
		}

		public void resetProgress()
		{
			progressBar.Value = 0;
		}

		public void addString(string text)
		{
			messages.Items.Add(text);
			messages.Update();
		}

		public void IncrementPrograsBar()
		{
			// Increment clamps at maximum, so calls past the end leave the bar full instead of
			// throwing.
			progressBar.Increment(1);
			progressBar.Update();
		}
	}
}
