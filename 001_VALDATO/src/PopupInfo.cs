using System;
using System.Drawing;
using System.Windows.Forms;

namespace VALDATO
{
	/// <summary>
	/// One popup message of PopupMessageHandler. It shows itself when created; a double-click
	/// calls its delegate (on the receiver's thread when a receiver is given). It marks itself
	/// done by disabling itself when its time is up or when it is closed; the handler's loop then
	/// removes it.
	/// </summary>
	public class PopupInfo : System.Windows.Forms.Form
	{
		private PIDelegate pd;
		private Control receiver;
		private object arg;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Timer timerLife;

		public PopupInfo(string text, PIDelegate pd, Control receiver, object arg)
		{
			this.pd = pd;
			this.receiver = receiver;
			this.arg = arg;

			this.lblMessage = new System.Windows.Forms.Label();
			this.lblMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblMessage.Text = text;
			this.lblMessage.DoubleClick += new System.EventHandler(this.PopupInfo_DoubleClick);

			this.timerLife = new System.Windows.Forms.Timer();
			this.timerLife.Interval = 5000;
			this.timerLife.Tick += new System.EventHandler(this.timerLife_Tick);

			this.ClientSize = new System.Drawing.Size(220, 80);
			this.Controls.Add(this.lblMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - this.Width, Screen.PrimaryScreen.WorkingArea.Bottom - this.Height);
			this.TopMost = true;
			this.Text = "Info";
			this.DoubleClick += new System.EventHandler(this.PopupInfo_DoubleClick);
			this.Closed += new System.EventHandler(this.PopupInfo_Closed);

			this.Show();
			this.timerLife.Start();
		}

		/// <summary>
		/// Seconds the popup stays; PopupMessageHandler sets it from the message's ttl.
		/// </summary>
		public int DisplayPeriod
		{
			get { return this.timerLife.Interval / 1000; }
			set
			{
				this.timerLife.Stop();
				this.timerLife.Interval = value * 1000;
				this.timerLife.Start();
			}
		}

		/// <summary>
		/// Posted by PopupMessageHandler onto this form's thread to remove it.
		/// </summary>
		public void DisposeHandler()
		{
			this.Enabled = false;
			this.timerLife.Stop();
			this.Dispose();
		}

		/// <summary>
		/// Posted by PopupMessageHandler onto this form's thread to move it; data is a Point.
		/// </summary>
		public void SetLocationHandler(object data)
		{
			this.Location = (Point)data;
		}

		private void timerLife_Tick(object sender, System.EventArgs e)
		{
			this.timerLife.Stop();
			this.Enabled = false;
		}

		private void PopupInfo_Closed(object sender, System.EventArgs e)
		{
			this.timerLife.Stop();
			this.Enabled = false;
		}

		private void PopupInfo_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.pd == null) return;
			if (this.receiver != null)
			{
				this.receiver.BeginInvoke(this.pd, new object[] { this.arg });
			}
			else
			{
				this.pd(this.arg);
			}
		}
	}
}
