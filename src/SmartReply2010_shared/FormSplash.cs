/*
 * Shows a borderless, centred 320×100 window with the product name and the executing assembly's
 * version, and no taskbar entry. The constructor starts a WinForms timer whose first tick, 2000 ms
 * later, closes the form; ticks need the form's message loop running.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmartReply2010_shared
{
	/// <summary>
	///   The splash that OnConnection shows: the product's name and version; it closes itself after two seconds.
	/// </summary>
	public class FormSplash : Form
	{
		Timer timerClose = new Timer();

		public FormSplash()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			Size = new Size(320, 100);

			Label labelProduct = new Label();
			labelProduct.Dock = DockStyle.Fill;
			labelProduct.TextAlign = ContentAlignment.MiddleCenter;
			labelProduct.Font = new Font(Font.FontFamily, 12);
			labelProduct.Text = "SmartReply 2010\nver. " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			Controls.Add(labelProduct);

			timerClose.Interval = 2000;
			timerClose.Tick += new EventHandler(timerClose_Tick);
			timerClose.Start();
		}

		void timerClose_Tick(object sender, EventArgs e)
		{
			// Stopping first keeps a second tick from calling Close again.
			timerClose.Stop();
			Close();
		}
	}
}
