/*
 * Starts the program and signs a user in. On OK it reads the settings file again and checks the
 * trimmed user ID and the password against its USERS table. When they match it hides the form and
 * opens frmMain for that user, passing this form along. On a mismatch it shows one of two messages
 * taken from the Viewer resources.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;

namespace VALDATO
{
	/// <summary>
	/// Sign-in window: checks a user ID and password against the users in the settings file and
	/// opens frmMain for that user. It stays hidden while frmMain is open and closes with it.
	/// </summary>
	public class frmLogin : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblUserID;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtUserID;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		private ResourceManager rm;
		private CultureInfo ci;
		private string MsgEmptyUser;
		private string MsgUnknownUser;

		public frmLogin()
		{
			InitializeComponent();
			InitializeString();
		}

		/// <summary>
		/// The program starts with the sign-in window; closing it, or frmMain, ends the program.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new frmLogin());
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblUserID = new System.Windows.Forms.Label();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtUserID = new System.Windows.Forms.TextBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblUserID
			// 
			this.lblUserID.Location = new System.Drawing.Point(16, 20);
			this.lblUserID.Name = "lblUserID";
			this.lblUserID.Size = new System.Drawing.Size(80, 20);
			this.lblUserID.Text = "User ID";
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(16, 52);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(80, 20);
			this.lblPassword.Text = "Password";
			// 
			// txtUserID
			// 
			this.txtUserID.Location = new System.Drawing.Point(100, 18);
			this.txtUserID.Name = "txtUserID";
			this.txtUserID.Size = new System.Drawing.Size(160, 20);
			this.txtUserID.TabIndex = 0;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(100, 50);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(160, 20);
			this.txtPassword.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(100, 88);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 24);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(185, 88);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// frmLogin
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(280, 128);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblUserID,
																		  this.lblPassword,
																		  this.txtUserID,
																		  this.txtPassword,
																		  this.btnOK,
																		  this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmLogin";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Login";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// True only for a user ID that the settings hold, with its password.
		/// </summary>
		internal static bool CheckUser(dsSetting ds, string strUserID, string strPassword)
		{
			// Rows.Find searches the USERS table's primary key, so an empty ID skips the search
			// and fails at once. The password must match the stored USER_PWD text exactly, case
			// included.
			DataRow row = strUserID == "" ? null : ds.USERS.Rows.Find(strUserID);
			return row != null && row["USER_PWD"].ToString() == strPassword;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Only the ID is trimmed, so a space in the password counts. Settings are read again
			// on every click, so edits to the file take effect without a restart.
			string strUserID = txtUserID.Text.Trim();
			if (!CheckUser(dsSetting.ReadSettings(), strUserID, txtPassword.Text))
			{
				// An empty ID gives MsgEmptyUser whatever the password. A wrong password and an
				// unknown ID both give MsgUnknownUser.
				MessageBox.Show(this, strUserID == "" ? MsgEmptyUser : MsgUnknownUser, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Hide, not Close: this form runs the message loop from Application.Run, so closing it
			// would end the program.
			this.Hide();
			new frmMain(this, strUserID).Show();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// The form runs modeless, so btnCancel's DialogResult alone would not close it. Escape
			// reaches this handler through CancelButton.
			this.Close();
		}

		private void InitializeString()
		{
			// This must run after InitializeComponent, because it overwrites the designer's
			// English texts on the controls already created.
			rm = new ResourceManager("VALDATO.Viewer", System.Reflection.Assembly.GetExecutingAssembly());
			ci = System.Threading.Thread.CurrentThread.CurrentCulture;

			this.Text = rm.GetString("frmLoginUi1", ci);
			this.lblUserID.Text = rm.GetString("frmLoginUi2", ci);
			this.lblPassword.Text = rm.GetString("frmLoginUi3", ci);
			this.btnOK.Text = rm.GetString("frmLoginUi4", ci);
			this.btnCancel.Text = rm.GetString("frmLoginUi5", ci);
			MsgEmptyUser = rm.GetString("frmLoginMsg1", ci);
			MsgUnknownUser = rm.GetString("frmLoginMsg2", ci);
		}
	}
}
