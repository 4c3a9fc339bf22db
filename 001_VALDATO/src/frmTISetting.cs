/*
 * Dialog that reads two text-insertion lists from m_dw, shows them in editable grids, checks each
 * edit, and writes the lists back. The phrase list loads when the form loads, and each tab change
 * or Refresh click reloads that tab's list. Each download runs on its own background thread: the
 * worker asks m_dw for the list, stores it in dsTextSet1 or dsTextSet2, and then hands off to the
 * UI thread with BeginInvoke to bind the grid and re-enable the buttons. Edit checks record column
 * errors, and the Update buttons refuse to send while any error remains. Uploads go out in
 * numbered batches, and closing the form waits for any running download thread to end.
 */
using System;
using System.Resources;
using System.Globalization;
using System.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Data;

using VALDATO.Class;

namespace VALDATO {
	public class frmTISetting : System.Windows.Forms.Form {
		/// <summary>
		/// Worker thread for the phrase download. It stays null until the first download, and
		/// AbortGetPhraseList waits on it before a new one starts.
		/// </summary>
		private System.Threading.Thread tdPhraseList = null;
		private System.Threading.Thread tdExceptionList = null;
		/// <summary>
		/// Holds the phrase rows. The worker replaces this reference with m_dw.PhraseList when the
		/// download succeeds; dsTextSet2 does the same for the exception rows.
		/// </summary>
		private dsTextSet dsTextSet1;
		private dsTextSet dsTextSet2;
		/// <summary>
		/// Source of both downloads and target of both uploads, passed in by the caller.
		/// </summary>
		private VALDATO.Class.IDvrWorkOrg m_dw;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.GroupBox gbPlay;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button butRefesh;
		private System.Windows.Forms.PictureBox picDownload;
		private System.Windows.Forms.Button butConfirm;
		private System.Windows.Forms.Button butCancel;
		private System.Windows.Forms.TabPage tbPhrase;
		private System.Windows.Forms.TabPage tbException;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn1;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button butRefesh1;
		private System.Windows.Forms.PictureBox picDownload1;
		private System.Windows.Forms.Button butConfirm1;
		private System.Windows.Forms.Button butCancel1;
		private System.Windows.Forms.DataGrid dataGrid2;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle2;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn3;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn4;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn5;

		//string resource
		private ResourceManager rm;
		private CultureInfo	ci;
		private string MsgbutConfirm;
		private string MsgbutConfirm1;
		private string Ui1;
		private string Ui2;
		private string Ui3;
		private string Ui4;
		private string Ui5;
		private string Ui6;
		private string Ui7;
		private string Ui8;
		private string Ui9;
		private string Ui10;
		private string Ui11;

        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn6;
        private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn1;
        private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn2;
        private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn3;
        private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn4;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn10;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent must run first, because InitializeString writes captions onto the
		/// controls it creates. m_dw is set before Load fires, and Load is what starts the first
		/// download that uses it.
		/// </summary>
		public frmTISetting(VALDATO.Class.IDvrWorkOrg dw) {
			InitializeComponent();
			InitializeString();

			m_dw = dw;

		}
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if( components != null )
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Only the phrase list is fetched here, since tab 0 is selected at start; the exception
		/// list waits for a switch to tab 1.
		/// </summary>
		private void frmTISetting_Load(object sender, System.EventArgs e) {
			mfBeginDownloadPhraseUI();
			StartGetPhraseList();
		}

		/// <summary>
		/// The downloads call back into this form, so they end when it closes.
		/// </summary>
		private void frmTISetting_Closed(object sender, System.EventArgs e) {
			AbortGetPhraseList();
			AbortGetExceptionList();
		}

		#region Windows Forms Generated Code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmTISetting));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tbPhrase = new System.Windows.Forms.TabPage();
			this.gbPlay = new System.Windows.Forms.GroupBox();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTextBoxColumn1 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn2 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.panel1 = new System.Windows.Forms.Panel();
			this.butRefesh = new System.Windows.Forms.Button();
			this.picDownload = new System.Windows.Forms.PictureBox();
			this.butConfirm = new System.Windows.Forms.Button();
			this.butCancel = new System.Windows.Forms.Button();
			this.tbException = new System.Windows.Forms.TabPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.dataGrid2 = new System.Windows.Forms.DataGrid();
			this.dataGridTableStyle2 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTextBoxColumn3 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn4 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn5 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn6 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridBoolColumn1 = new System.Windows.Forms.DataGridBoolColumn();
			this.dataGridBoolColumn2 = new System.Windows.Forms.DataGridBoolColumn();
			this.dataGridBoolColumn3 = new System.Windows.Forms.DataGridBoolColumn();
			this.dataGridBoolColumn4 = new System.Windows.Forms.DataGridBoolColumn();
			this.dataGridTextBoxColumn10 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.panel2 = new System.Windows.Forms.Panel();
			this.butRefesh1 = new System.Windows.Forms.Button();
			this.picDownload1 = new System.Windows.Forms.PictureBox();
			this.butConfirm1 = new System.Windows.Forms.Button();
			this.butCancel1 = new System.Windows.Forms.Button();
			this.dsTextSet1 = new VALDATO.dsTextSet();
			this.dsTextSet2 = new VALDATO.dsTextSet();
			this.tabControl1.SuspendLayout();
			this.tbPhrase.SuspendLayout();
			this.gbPlay.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.panel1.SuspendLayout();
			this.tbException.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid2)).BeginInit();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dsTextSet1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dsTextSet2)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tbPhrase);
			this.tabControl1.Controls.Add(this.tbException);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(682, 331);
			this.tabControl1.TabIndex = 19;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tbPhrase
			// 
			this.tbPhrase.Controls.Add(this.gbPlay);
			this.tbPhrase.Controls.Add(this.butConfirm);
			this.tbPhrase.Controls.Add(this.butCancel);
			this.tbPhrase.Location = new System.Drawing.Point(4, 22);
			this.tbPhrase.Name = "tbPhrase";
			this.tbPhrase.Size = new System.Drawing.Size(674, 305);
			this.tbPhrase.TabIndex = 0;
			this.tbPhrase.Text = "Phrase";
			// 
			// gbPlay
			// 
			this.gbPlay.Controls.Add(this.dataGrid1);
			this.gbPlay.Controls.Add(this.panel1);
			this.gbPlay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.gbPlay.ForeColor = System.Drawing.Color.Olive;
			this.gbPlay.Location = new System.Drawing.Point(8, 7);
			this.gbPlay.Name = "gbPlay";
			this.gbPlay.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.gbPlay.Size = new System.Drawing.Size(664, 265);
			this.gbPlay.TabIndex = 17;
			this.gbPlay.TabStop = false;
			// 
			// dataGrid1
			// 
			this.dataGrid1.AlternatingBackColor = System.Drawing.Color.Lavender;
			this.dataGrid1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid1.BackgroundColor = System.Drawing.Color.LightGray;
			this.dataGrid1.CaptionBackColor = System.Drawing.Color.LightSteelBlue;
			this.dataGrid1.CaptionForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.CaptionText = "Phrase List";
			this.dataGrid1.DataMember = "";
			this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid1.FlatMode = true;
			this.dataGrid1.Font = new System.Drawing.Font("Lucida Console", 9F);
			this.dataGrid1.ForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.GridLineColor = System.Drawing.Color.Gainsboro;
			this.dataGrid1.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
			this.dataGrid1.HeaderBackColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.dataGrid1.HeaderForeColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid1.LinkColor = System.Drawing.Color.Teal;
			this.dataGrid1.Location = new System.Drawing.Point(3, 16);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.ParentRowsBackColor = System.Drawing.Color.Gainsboro;
			this.dataGrid1.ParentRowsForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.SelectionBackColor = System.Drawing.Color.CadetBlue;
			this.dataGrid1.SelectionForeColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid1.Size = new System.Drawing.Size(658, 218);
			this.dataGrid1.TabIndex = 17;
			this.dataGrid1.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																								  this.dataGridTableStyle1});
			// 
			// dataGridTableStyle1
			// 
			this.dataGridTableStyle1.DataGrid = this.dataGrid1;
			this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																												  this.dataGridTextBoxColumn1,
																												  this.dataGridTextBoxColumn2});
			this.dataGridTableStyle1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridTableStyle1.MappingName = "TextSet";
			// 
			// dataGridTextBoxColumn1
			// 
			this.dataGridTextBoxColumn1.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.dataGridTextBoxColumn1.Format = "";
			this.dataGridTextBoxColumn1.FormatInfo = null;
			this.dataGridTextBoxColumn1.HeaderText = "NO.";
			this.dataGridTextBoxColumn1.MappingName = "Index";
			this.dataGridTextBoxColumn1.Width = 75;
			// 
			// dataGridTextBoxColumn2
			// 
			this.dataGridTextBoxColumn2.Format = "";
			this.dataGridTextBoxColumn2.FormatInfo = null;
			this.dataGridTextBoxColumn2.HeaderText = "Phrase";
			this.dataGridTextBoxColumn2.MappingName = "PhraseText";
			this.dataGridTextBoxColumn2.Width = 400;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.LightGray;
			this.panel1.Controls.Add(this.butRefesh);
			this.panel1.Controls.Add(this.picDownload);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(3, 234);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(658, 28);
			this.panel1.TabIndex = 15;
			// 
			// butRefesh
			// 
			this.butRefesh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.butRefesh.ForeColor = System.Drawing.Color.Black;
			this.butRefesh.Location = new System.Drawing.Point(568, 5);
			this.butRefesh.Name = "butRefesh";
			this.butRefesh.TabIndex = 4;
			this.butRefesh.Text = "Refresh";
			this.butRefesh.Size = new System.Drawing.Size(75, 22);
			this.butRefesh.Click += new System.EventHandler(this.butRefesh_Click);
			// 
			// picDownload
			// 
			this.picDownload.Image = ((System.Drawing.Image)(resources.GetObject("picDownload.Image")));
			this.picDownload.Location = new System.Drawing.Point(8, 4);
			this.picDownload.Name = "picDownload";
			this.picDownload.Size = new System.Drawing.Size(176, 21);
			this.picDownload.TabIndex = 16;
			this.picDownload.TabStop = false;
			// 
			// butConfirm
			// 
			this.butConfirm.BackColor = System.Drawing.Color.PowderBlue;
			this.butConfirm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.butConfirm.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.butConfirm.ForeColor = System.Drawing.Color.DarkGreen;
			this.butConfirm.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butConfirm.Location = new System.Drawing.Point(232, 280);
			this.butConfirm.Name = "butConfirm";
			this.butConfirm.Size = new System.Drawing.Size(96, 20);
			this.butConfirm.TabIndex = 15;
			this.butConfirm.Text = "Update";
			this.butConfirm.Click += new System.EventHandler(this.butConfirm_Click);
			// 
			// butCancel
			// 
			this.butCancel.BackColor = System.Drawing.Color.PowderBlue;
			this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.butCancel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.butCancel.ForeColor = System.Drawing.Color.DarkGreen;
			this.butCancel.Image = ((System.Drawing.Image)(resources.GetObject("butCancel.Image")));
			this.butCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butCancel.Location = new System.Drawing.Point(343, 280);
			this.butCancel.Name = "butCancel";
			this.butCancel.Size = new System.Drawing.Size(96, 20);
			this.butCancel.TabIndex = 16;
			this.butCancel.Text = "Exit";
			// 
			// tbException
			// 
			this.tbException.Controls.Add(this.groupBox1);
			this.tbException.Controls.Add(this.butConfirm1);
			this.tbException.Controls.Add(this.butCancel1);
			this.tbException.Location = new System.Drawing.Point(4, 22);
			this.tbException.Name = "tbException";
			this.tbException.Size = new System.Drawing.Size(674, 305);
			this.tbException.TabIndex = 1;
			this.tbException.Text = "Exception";
			this.tbException.Visible = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.dataGrid2);
			this.groupBox1.Controls.Add(this.panel2);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupBox1.ForeColor = System.Drawing.Color.Olive;
			this.groupBox1.Location = new System.Drawing.Point(8, 7);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.groupBox1.Size = new System.Drawing.Size(664, 265);
			this.groupBox1.TabIndex = 20;
			this.groupBox1.TabStop = false;
			// 
			// dataGrid2
			// 
			this.dataGrid2.AlternatingBackColor = System.Drawing.Color.Lavender;
			this.dataGrid2.BackColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid2.BackgroundColor = System.Drawing.Color.LightGray;
			this.dataGrid2.CaptionBackColor = System.Drawing.Color.LightSteelBlue;
			this.dataGrid2.CaptionForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid2.CaptionText = "Exception List";
			this.dataGrid2.DataMember = "";
			this.dataGrid2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid2.FlatMode = true;
			this.dataGrid2.Font = new System.Drawing.Font("Lucida Console", 9F);
			this.dataGrid2.ForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid2.GridLineColor = System.Drawing.Color.Gainsboro;
			this.dataGrid2.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
			this.dataGrid2.HeaderBackColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid2.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.dataGrid2.HeaderForeColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid2.LinkColor = System.Drawing.Color.Teal;
			this.dataGrid2.Location = new System.Drawing.Point(3, 16);
			this.dataGrid2.Name = "dataGrid2";
			this.dataGrid2.ParentRowsBackColor = System.Drawing.Color.Gainsboro;
			this.dataGrid2.ParentRowsForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid2.SelectionBackColor = System.Drawing.Color.CadetBlue;
			this.dataGrid2.SelectionForeColor = System.Drawing.Color.WhiteSmoke;
			this.dataGrid2.Size = new System.Drawing.Size(658, 218);
			this.dataGrid2.TabIndex = 18;
			this.dataGrid2.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																								  this.dataGridTableStyle2});
			// 
			// dataGridTableStyle2
			// 
			this.dataGridTableStyle2.DataGrid = this.dataGrid2;
			this.dataGridTableStyle2.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																												  this.dataGridTextBoxColumn3,
																												  this.dataGridTextBoxColumn4,
																												  this.dataGridTextBoxColumn5,
																												  this.dataGridTextBoxColumn6,
																												  this.dataGridBoolColumn1,
																												  this.dataGridBoolColumn2,
																												  this.dataGridBoolColumn3,
																												  this.dataGridBoolColumn4,
																												  this.dataGridTextBoxColumn10});
			this.dataGridTableStyle2.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridTableStyle2.MappingName = "TextSet";
			// 
			// dataGridTextBoxColumn3
			// 
			this.dataGridTextBoxColumn3.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.dataGridTextBoxColumn3.Format = "";
			this.dataGridTextBoxColumn3.FormatInfo = null;
			this.dataGridTextBoxColumn3.HeaderText = "NO.";
			this.dataGridTextBoxColumn3.MappingName = "Index";
			this.dataGridTextBoxColumn3.Width = 50;
			// 
			// dataGridTextBoxColumn4
			// 
			this.dataGridTextBoxColumn4.Format = "";
			this.dataGridTextBoxColumn4.FormatInfo = null;
			this.dataGridTextBoxColumn4.HeaderText = "Exception";
			this.dataGridTextBoxColumn4.MappingName = "ExceptionText";
			this.dataGridTextBoxColumn4.Width = 130;
			// 
			// dataGridTextBoxColumn5
			// 
			this.dataGridTextBoxColumn5.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.dataGridTextBoxColumn5.Format = "";
			this.dataGridTextBoxColumn5.FormatInfo = null;
			this.dataGridTextBoxColumn5.HeaderText = "Count";
			this.dataGridTextBoxColumn5.MappingName = "Count";
			this.dataGridTextBoxColumn5.Width = 60;
			// 
			// dataGridTextBoxColumn6
			// 
			this.dataGridTextBoxColumn6.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.dataGridTextBoxColumn6.Format = "";
			this.dataGridTextBoxColumn6.FormatInfo = null;
			this.dataGridTextBoxColumn6.HeaderText = "Reset";
			this.dataGridTextBoxColumn6.MappingName = "ResetTime";
			this.dataGridTextBoxColumn6.Width = 60;
			// 
			// dataGridBoolColumn1
			// 
			this.dataGridBoolColumn1.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.dataGridBoolColumn1.AllowNull = false;
			this.dataGridBoolColumn1.FalseValue = false;
			this.dataGridBoolColumn1.HeaderText = "Buzzer";
			this.dataGridBoolColumn1.MappingName = "Buzzer";
			this.dataGridBoolColumn1.NullValue = ((object)(resources.GetObject("dataGridBoolColumn1.NullValue")));
			this.dataGridBoolColumn1.TrueValue = true;
			this.dataGridBoolColumn1.Width = 60;
			// 
			// dataGridBoolColumn2
			// 
			this.dataGridBoolColumn2.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.dataGridBoolColumn2.AllowNull = false;
			this.dataGridBoolColumn2.FalseValue = false;
			this.dataGridBoolColumn2.HeaderText = "Flag";
			this.dataGridBoolColumn2.MappingName = "Flag";
			this.dataGridBoolColumn2.NullValue = ((object)(resources.GetObject("dataGridBoolColumn2.NullValue")));
			this.dataGridBoolColumn2.TrueValue = true;
			this.dataGridBoolColumn2.Width = 60;
			// 
			// dataGridBoolColumn3
			// 
			this.dataGridBoolColumn3.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.dataGridBoolColumn3.AllowNull = false;
			this.dataGridBoolColumn3.FalseValue = false;
			this.dataGridBoolColumn3.HeaderText = "Notify";
			this.dataGridBoolColumn3.MappingName = "NotifyRemote";
			this.dataGridBoolColumn3.NullValue = ((object)(resources.GetObject("dataGridBoolColumn3.NullValue")));
			this.dataGridBoolColumn3.TrueValue = true;
			this.dataGridBoolColumn3.Width = 60;
			// 
			// dataGridBoolColumn4
			// 
			this.dataGridBoolColumn4.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.dataGridBoolColumn4.AllowNull = false;
            this.dataGridBoolColumn4.FalseValue = false;
			this.dataGridBoolColumn4.HeaderText = "FTP";
			this.dataGridBoolColumn4.MappingName = "FTP";
			this.dataGridBoolColumn4.NullValue = ((object)(resources.GetObject("dataGridBoolColumn4.NullValue")));
			this.dataGridBoolColumn4.TrueValue = true;
			this.dataGridBoolColumn4.Width = 60;
			// 
			// dataGridTextBoxColumn10
			// 
			this.dataGridTextBoxColumn10.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.dataGridTextBoxColumn10.Format = "";
			this.dataGridTextBoxColumn10.FormatInfo = null;
			this.dataGridTextBoxColumn10.HeaderText = "DWELL";
			this.dataGridTextBoxColumn10.MappingName = "DWELL";
			this.dataGridTextBoxColumn10.Width = 60;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.LightGray;
			this.panel2.Controls.Add(this.butRefesh1);
			this.panel2.Controls.Add(this.picDownload1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(3, 234);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(658, 28);
			this.panel2.TabIndex = 15;
			// 
			// butRefesh1
			// 
			this.butRefesh1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.butRefesh1.ForeColor = System.Drawing.Color.Black;
			this.butRefesh1.Location = new System.Drawing.Point(568, 5);
			this.butRefesh1.Name = "butRefesh1";
			this.butRefesh1.TabIndex = 4;
			this.butRefesh1.Text = "Refresh";
			this.butRefesh1.Size = new System.Drawing.Size(75, 22);
			this.butRefesh1.Click += new System.EventHandler(this.butRefesh1_Click);
			// 
			// picDownload1
			// 
			this.picDownload1.Image = ((System.Drawing.Image)(resources.GetObject("picDownload1.Image")));
			this.picDownload1.Location = new System.Drawing.Point(8, 4);
			this.picDownload1.Name = "picDownload1";
			this.picDownload1.Size = new System.Drawing.Size(176, 21);
			this.picDownload1.TabIndex = 16;
			this.picDownload1.TabStop = false;
			// 
			// butConfirm1
			// 
			this.butConfirm1.BackColor = System.Drawing.Color.PowderBlue;
			this.butConfirm1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.butConfirm1.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.butConfirm1.ForeColor = System.Drawing.Color.DarkGreen;
			this.butConfirm1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butConfirm1.Location = new System.Drawing.Point(232, 280);
			this.butConfirm1.Name = "butConfirm1";
			this.butConfirm1.Size = new System.Drawing.Size(96, 20);
			this.butConfirm1.TabIndex = 18;
			this.butConfirm1.Text = "Update";
			this.butConfirm1.Click += new System.EventHandler(this.butConfirm1_Click);
			// 
			// butCancel1
			// 
			this.butCancel1.BackColor = System.Drawing.Color.PowderBlue;
			this.butCancel1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butCancel1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.butCancel1.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.butCancel1.ForeColor = System.Drawing.Color.DarkGreen;
			this.butCancel1.Image = ((System.Drawing.Image)(resources.GetObject("butCancel1.Image")));
			this.butCancel1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butCancel1.Location = new System.Drawing.Point(343, 280);
			this.butCancel1.Name = "butCancel1";
			this.butCancel1.Size = new System.Drawing.Size(96, 20);
			this.butCancel1.TabIndex = 19;
			this.butCancel1.Text = "Exit";
			// 
			// dsTextSet1
			// 
			this.dsTextSet1.DataSetName = "dsTextSet";
			this.dsTextSet1.Locale = new System.Globalization.CultureInfo("en-US");
            // 
			// dsTextSet2
			// 
			this.dsTextSet2.DataSetName = "dsTextSet";
			this.dsTextSet2.Locale = new System.Globalization.CultureInfo("en-US");
            // 
			// frmTISetting
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(682, 331);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmTISetting";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Text Insertion Setting";
			this.Load += new System.EventHandler(this.frmTISetting_Load);
			this.Closed += new System.EventHandler(this.frmTISetting_Closed);
			this.tabControl1.ResumeLayout(false);
			this.tbPhrase.ResumeLayout(false);
			this.gbPlay.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.tbException.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid2)).EndInit();
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dsTextSet1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dsTextSet2)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#region Method:Download PhraseList
		/// <summary>
		/// Shows the download picture and disables Update and Refresh until mfAfterDownloadPhraseUI
		/// runs on the UI thread.
		/// </summary>
		private void mfBeginDownloadPhraseUI()
		{	
			picDownload.Visible = true;
			butConfirm.Enabled = false;
			butRefesh.Enabled = false;
		}
		private void StartGetPhraseList()
		{
			// Clears whatever dataset dsTextSet1 refers to at this point, which may be the one an
			// earlier download took from m_dw. Application.DoEvents then handles pending window
			// messages so the emptied grid and the busy state can paint.
			dsTextSet1.Tables[0].Rows.Clear();
			Application.DoEvents();
			// Waits for any earlier phrase worker to end, so at most one phrase download runs at a
			// time.
			AbortGetPhraseList();
			tdPhraseList = new System.Threading.Thread(new System.Threading.ThreadStart(GetPhraseListThreadWorker));
			// As a background thread, it does not keep the process alive after the main thread
			// exits.
			tdPhraseList.IsBackground = true;
			tdPhraseList.Name = "Text Insertion";
			tdPhraseList.Start();
		}
		private void AbortGetPhraseList()
		{
			if (tdPhraseList != null)
			{
				// Interrupt only breaks a thread out of a wait, sleep or join, so the loop keeps
				// interrupting and waiting up to one second each pass until the worker has ended.
				while (tdPhraseList.IsAlive)
				{
					tdPhraseList.Interrupt();
					tdPhraseList.Join(1000);
				}
			}
		}
		private void GetPhraseListThreadWorker()
		{
			//##################
			// GET TEXT INSERTION(PHRASE) STRING LIST FROM DVR
			//##################
			if (m_dw.GetTiPhraseList())
			{
				// Runs on the worker thread. If GetTiPhraseList returns false, dsTextSet1 keeps
				// the rows cleared in StartGetPhraseList, so the grid stays empty and the buttons
				// stay disabled.
				dsTextSet1 = m_dw.PhraseList;
			}

			// BeginInvoke queues UpdatePhraseList on the UI thread without waiting, because the
			// grid and buttons may only be touched from that thread.
			this.BeginInvoke(new MethodInvoker(this.UpdatePhraseList));
		}
		private void UpdatePhraseList()
		{
			//##################
			// SET DATAGRID STYLE
			//##################
			DataGridTableStyle myTableStyle = dataGrid1.TableStyles[0];
			// Copies the grid's colours onto the table style, so rows drawn through that style
			// match the grid's own look. Column 0 (Index) is then made read-only.
			myTableStyle.AlternatingBackColor = dataGrid1.AlternatingBackColor;
			myTableStyle.BackColor = dataGrid1.BackColor;
			myTableStyle.ForeColor = dataGrid1.ForeColor;			
			myTableStyle.GridLineColor = dataGrid1.GridLineColor;
			myTableStyle.HeaderBackColor = dataGrid1.HeaderBackColor;
			myTableStyle.HeaderForeColor = dataGrid1.HeaderForeColor;
			myTableStyle.LinkColor = dataGrid1.LinkColor;
			myTableStyle.SelectionBackColor = dataGrid1.SelectionBackColor;
			myTableStyle.SelectionForeColor = dataGrid1.SelectionForeColor;
            
            ((DataGridTextBoxColumn)myTableStyle.GridColumnStyles[0]).ReadOnly = true;

			//##################
			// SET DATAGRID-DATASOURCE 
			//##################
			if (dsTextSet1.Tables[0].Rows.Count > 0)
			{
				// Attached only when rows arrived. From then on, every edit to the table passes
				// through dataTable1_ColumnChanging.
				dsTextSet1.Tables[0].ColumnChanging +=new DataColumnChangeEventHandler(dataTable1_ColumnChanging);

				DataView dv = dsTextSet1.Tables[0].DefaultView;
				// Users can edit cells but cannot add or delete rows, so the row count that
				// butConfirm_Click depends on does not change.
				dv.AllowDelete = false;
				dv.AllowEdit = true;
				dv.AllowNew = false;
				// Sorting by Index shows the rows in number order.
				dv.Sort = "Index";

				dataGrid1.DataSource = dv;

				if (dv.Count != 0)
				{		
					//switch selected item to first one
					dataGrid1.Select(0);		
				}
			}
			
			//##################
			// SET UI
			//##################
			mfAfterDownloadPhraseUI();
		}
		private void mfAfterDownloadPhraseUI()
		{
			picDownload.Visible = false;
			// With no rows, both Update and Refresh stay disabled; switching tabs away and back
			// starts another download.
			if (dsTextSet1.Tables[0].Rows.Count > 0)
			{
				butConfirm.Enabled = true;
				butRefesh.Enabled = true;
			}
		}
		#endregion
		#region Method:Download ExceptionList
		private void mfBeginDownloadExceptionUI()
		{	
			picDownload1.Visible = true;
			butConfirm1.Enabled = false;
			butRefesh1.Enabled = false;
		}
		private void StartGetExceptionList()
		{
			// Same sequence as StartGetPhraseList, but for dsTextSet2 and tdExceptionList.
			dsTextSet2.Tables[0].Rows.Clear();
			Application.DoEvents();
			AbortGetExceptionList();
			tdExceptionList = new System.Threading.Thread(new System.Threading.ThreadStart(GetExceptionListThreadWorker));
			tdExceptionList.IsBackground = true;
			tdExceptionList.Name = "Text Insertion";
			tdExceptionList.Start();
		}
		private void AbortGetExceptionList()
		{
			if (tdExceptionList != null)
			{
				while (tdExceptionList.IsAlive)
				{
					tdExceptionList.Interrupt();
					tdExceptionList.Join(1000);
				}
			}
		}
		private void GetExceptionListThreadWorker()
		{
			//##################
			// GET TEXT INSERTION(EXCEPTION) STRING LIST FROM DVR
			//##################
			if (m_dw.GetTiExceptionList())
			{
				dsTextSet2 = m_dw.ExceptionList;
			}

			// Hands off to UpdateExceptionList on the UI thread. If GetTiExceptionList failed,
			// dsTextSet2 stays empty.
			this.BeginInvoke(new MethodInvoker(this.UpdateExceptionList));
		}
		private void UpdateExceptionList()
		{
			//##################
			// SET DATAGRID STYLE
			//##################
			DataGridTableStyle myTableStyle = dataGrid2.TableStyles[0];
			myTableStyle.AlternatingBackColor = dataGrid2.AlternatingBackColor;
			myTableStyle.BackColor = dataGrid2.BackColor;
			myTableStyle.ForeColor = dataGrid2.ForeColor;			
			myTableStyle.GridLineColor = dataGrid2.GridLineColor;
			myTableStyle.HeaderBackColor = dataGrid2.HeaderBackColor;
			myTableStyle.HeaderForeColor = dataGrid2.HeaderForeColor;
			myTableStyle.LinkColor = dataGrid2.LinkColor;
			myTableStyle.SelectionBackColor = dataGrid2.SelectionBackColor;
			myTableStyle.SelectionForeColor = dataGrid2.SelectionForeColor;
            
			((DataGridTextBoxColumn)myTableStyle.GridColumnStyles[0]).ReadOnly = true;

			//##################
			// SET DATAGRID-DATASOURCE 
			//##################
			if (dsTextSet2.Tables[0].Rows.Count > 0)
			{
				// Routes exception-grid edits through dataTable2_ColumnChanging, which checks
				// text, Count, ResetTime and DWELL values.
				dsTextSet2.Tables[0].ColumnChanging +=new DataColumnChangeEventHandler(dataTable2_ColumnChanging);

				DataView dv = dsTextSet2.Tables[0].DefaultView;
				dv.AllowDelete = false;
				dv.AllowEdit = true;
				dv.AllowNew = false;
				dv.Sort = "Index";
			
				dataGrid2.DataSource = dv;

				if (dv.Count != 0)
				{		
					//switch selected item to first one
					dataGrid2.Select(0);		
				}
			}
			
			//##################
			// SET UI
			//##################
			mfAfterDownloadExceptionUI();
		}
		private void mfAfterDownloadExceptionUI()
		{
			picDownload1.Visible = false;
			// As on the phrase tab, the buttons come back only when the table holds at least one
			// row.
			if (dsTextSet2.Tables[0].Rows.Count > 0)
			{
				butConfirm1.Enabled = true;
				butRefesh1.Enabled = true;
			}
		}
		#endregion
		#region Method:UI
		private void butRefesh_Click(object sender, System.EventArgs e) {
			//##################
			// DOWNLOAD PHRASE LIST
			//##################
			mfBeginDownloadPhraseUI();
			StartGetPhraseList();
		}
		private void butConfirm_Click(object sender, System.EventArgs e) {
			//##################
			// UPDATE PHRASE LIST
			//##################
			string setting = "";
			//check
			if (dsTextSet1.Tables[0].HasErrors)
			{
				// HasErrors is true while any row still carries a column error set by
				// dataTable1_ColumnChanging. Those errors are recorded without blocking the edit,
				// so this check is what keeps bad text from being sent.
				MessageBox.Show("Please revise error.","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			try
			{
			// Ten batches of ten rows. k is 1, 11, ..., 91, and each batch is prefixed with k. For
			// example, k = 11 sends rows 10 to 19 in Index order, whatever column the grid is
			// sorted by. This needs 100 rows.
			DataRow[] drIndex = dsTextSet1.Tables[0].Select("", "Index");
			for (int k = 1; k < 100 ; k += 10)
			{
				setting = k.ToString();
				for (int i = k - 1 ; i < (k + 9) ; i++)
				{			
					string DataString = "";
					// Blank or whitespace-only text is sent as "%20". Any other text is trimmed
					// and appended as it stands. For example, rows "Hi" and "" in the batch k = 1
					// start as "1&value=Hi&value=%20".
					if (drIndex[i]["PhraseText"].ToString().Trim() == "")
						DataString = "%20";
					else
						DataString = drIndex[i]["PhraseText"].ToString().Trim(); 
					setting += "&value=" + DataString;		
				}

				// The first batch that m_dw rejects ends the update; batches already sent are not
				// undone.
				if (!m_dw.SetTiPhraseList(setting))
				{
					MessageBox.Show("Update Fail.","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return;
				}
			}
			MessageBox.Show("Update Finsihed.","Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			catch (Exception ae)
			{
				// Any exception while building or sending a batch lands here with its message, for
				// example an index past the last row when the table has fewer than 100 rows.
				MessageBox.Show("Update Fail.\n(" + ae.Message + ")","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Tab 0 reloads the phrase list and tab 1 the exception list. Every switch downloads
		/// again, which discards unsent edits on the tab being opened.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (tabControl1.SelectedIndex == 0)
			{
				//##################
				// DOWNLOAD PHRASE LIST
				//##################
				mfBeginDownloadPhraseUI();
				StartGetPhraseList();
			}
			else if (tabControl1.SelectedIndex == 1)
			{
				//##################
				// DOWNLOAD EXCEPTION LIST
				//##################
				mfBeginDownloadExceptionUI();
				StartGetExceptionList();
			}
		}

		private void butRefesh1_Click(object sender, System.EventArgs e) {
			//##################
			// DOWNLOAD EXCEPTION LIST
			//##################
			mfBeginDownloadExceptionUI();
			StartGetExceptionList();
		}

		private void butConfirm1_Click(object sender, System.EventArgs e) {
			//##################
			// UPDATE EXCEPTION LIST
			//##################
			string setting = "";
			string setting2 = "";
			//check
			if (dsTextSet2.Tables[0].HasErrors)
			{
				MessageBox.Show("Please revise error.","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			try
			{
				//read how many exception
                int iTotalRecord = 26;
				// The count comes from the grid's DataView when one is bound. UpdateExceptionList
				// binds one only when rows arrived; otherwise 26 is used.
				DataView dvTotalRecord = dataGrid2.DataSource as DataView;
				if (dvTotalRecord != null)
					iTotalRecord = dvTotalRecord.Count;
				// Rows are read in Index order, whatever column the grid is sorted by.
				DataRow[] drIndex = dsTextSet2.Tables[0].Select("", "Index");


				// Splits the rows into pages of at most eight, rounding up. For example, 26 rows
				// give 3 full pages plus a remainder of 2, so 4 pages sized 8, 8, 8 and 2.
				int iTotalPage = iTotalRecord / 8;
				if ((iTotalRecord % 8) != 0) iTotalPage++;

				int[] iTotalArray = new int[iTotalPage];
				for (int j = 0;j < iTotalPage ; j++)
				{
					if (iTotalRecord >= 8)
					{
						iTotalArray[j] = 8;
						iTotalRecord -= 8;
					}
					else
					{
						iTotalArray[j] = iTotalRecord;
						iTotalRecord = 0;
					}
				}

				//write array to dvr
				int arrindex = 0;

				for (int l = 0; l < iTotalArray.Length; l++)
				{
					// Both strings start with the 1-based number of the page's first row: 1, 9, 17
					// and 25 for the 26-row example. setting carries the texts and setting2 the
					// other fields of the same rows.
					setting = (arrindex + 1).ToString();
					setting2 = (arrindex + 1).ToString();
					
					for (int k = 0; k < iTotalArray[l] ; k++)
					{			
						string DataString = "";
						if (drIndex[arrindex + k]["ExceptionText"].ToString().Trim() == "")
							DataString = "%20";
						else
							DataString = drIndex[arrindex + k]["ExceptionText"].ToString().Trim(); 
						// Blank text becomes "%20", as in the phrase upload.
						setting  += "&value=" + DataString;	

						// Fields are sent in this order: Count, ResetTime, Buzzer/Flag/NotifyRemote/FTP,
						// DWELL.
						setting2 += "&value=" + drIndex[arrindex + k]["Count"].ToString().Trim();		
						setting2 += "," + drIndex[arrindex + k]["ResetTime"].ToString().Trim();		
						// Each flag is sent as 1 or 0. For example, Count 3, ResetTime 12, Buzzer
						// only and DWELL 5 give "&value=3,12,1,0,0,0,5". The bool casts throw on a
						// DBNull cell, which the catch below reports.
						setting2 += "," + ((bool)drIndex[arrindex + k]["Buzzer"] ? "1" : "0");		
						setting2 += "," + ((bool)drIndex[arrindex + k]["Flag"] ? "1" : "0");		
						setting2 += "," + ((bool)drIndex[arrindex + k]["NotifyRemote"] ? "1" : "0");		
						setting2 += "," + ((bool)drIndex[arrindex + k]["FTP"] ? "1" : "0");		
						setting2 += "," + drIndex[arrindex + k]["DWELL"].ToString().Trim();		
					}				

					// A failed page shows a message and ends the update; later pages are not sent.
					if (!m_dw.SetTiExceptionList(setting, setting2))
					{
						MessageBox.Show("Update Fail.","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return;
					}

					// Moves the start to the next page's first row, so the next prefix is one more
					// than the rows sent so far.
					arrindex += iTotalArray[l];
				}
				MessageBox.Show("Update Finsihed.","Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			catch (Exception ae)
			{
				MessageBox.Show("Update Fail.\n(" + ae.Message + ")","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}
		#endregion
		#region Method:Others
		/// <summary>
		/// Localized strings from the VALDATO.Viewer resources replace the designer captions for
		/// the current thread culture.
		/// </summary>
		private void InitializeString()
		{
			rm = new System.Resources.ResourceManager("VALDATO.Viewer",System.Reflection.Assembly.GetExecutingAssembly());
			// All lookups use the thread's CurrentCulture, not CurrentUICulture.
			ci = Thread.CurrentThread.CurrentCulture;

			MsgbutConfirm = rm.GetString ("frmTISettingMsg1", ci);
			MsgbutConfirm1 = rm.GetString ("frmTISettingMsg2", ci);
			Ui1 = rm.GetString ("frmTISettingUi1", ci);
			this.Text = Ui1;
			Ui2 = rm.GetString ("frmTISettingUi2", ci);
			this.tbPhrase.Text = Ui2;
			Ui3 = rm.GetString ("frmTISettingUi3", ci);
			this.tbException.Text = Ui3;
			Ui4 = rm.GetString ("frmTISettingUi4", ci);
			this.dataGrid1.CaptionText = Ui4;
			Ui5 = rm.GetString ("frmTISettingUi5", ci);
			this.dataGrid2.CaptionText = Ui5;
			Ui6 = rm.GetString ("frmTISettingUi6", ci);
			this.butRefesh.Text = Ui6;
			Ui7 = rm.GetString ("frmTISettingUi7", ci);
			this.butRefesh1.Text = Ui7;
			Ui8 = rm.GetString ("frmTISettingUi8", ci);
			this.butConfirm.Text = Ui8;
			Ui9 = rm.GetString ("frmTISettingUi9", ci);
			this.butConfirm1.Text = Ui9;
			Ui10 = rm.GetString ("frmTISettingUi10", ci);
			this.butCancel.Text = Ui10;
			Ui11 = rm.GetString ("frmTISettingUi11", ci);
			this.butCancel1.Text = Ui11;
		}
		/// <summary>
		/// Only PhraseText edits are checked. An edit that fails the check is still stored but
		/// marks the row in error, and butConfirm_Click refuses to send while that mark remains.
		/// </summary>
		private void dataTable1_ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			//##################
			// CHECK STRING
			//##################
			if(e.Column.ColumnName.Equals("PhraseText"))
			{
				if (!TELLALIXRegularExpression.CheckTextInsertionRegex((string)e.ProposedValue))
				{
					e.Row.SetColumnError(e.Column,"Illegal chars.");
					return;
				}
				else
				{
					//##################
					// CLEAR ERROR
					//##################
					e.Row.SetColumnError(e.Column ,"");
				}
				
			}
		}
		private void dataTable2_ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			//##################
			// CHECK STRING OR NUMBER
			//##################
			
			object value = e.ProposedValue;			

			// Rows 25 and 26 are handled differently from the other rows.
			if(e.Column.ColumnName.Equals("ExceptionText"))
			{
				//numeric number
				if ((int)e.Row["Index"] == 25)
				{
					try
					{	
						// Parses with the current culture. A bad cast, a parse failure or the
						// range throw below all fall into the catch, which sets the error. A valid
						// entry is stored rounded to two decimals: "12.5" becomes "12.50".
						double dValue = double.Parse((string)value);
						if ( dValue>= 0 && dValue<= 999999.99)
						{
							e.ProposedValue = dValue.ToString("F2");
							//##################
							// CLEAR ERROR
							//##################
							e.Row.SetColumnError(e.Column ,"");
						}
						else
						{
							// Thrown only so that an out-of-range number reaches the same catch as
							// an unparsable one.
							throw new System.Exception();
						}
					}
					catch (System.Exception)
					{
						//##################
						// SET ERROR
						//##################
						e.Row.SetColumnError(e.Column ,"Please enter an number between 0 and 999999.99.");
					}
				}
				//string TAG -> server
				else if ((int)e.Row["Index"] == 26)
				{
					//original data
					e.ProposedValue = e.Row["ExceptionText"];
					// Setting the proposed value back to the current one discards the edit, so row
					// 26's text cannot be changed from the grid.
					return;
				}
				//string
				else
				{
					// Every other exception row gets the same character check as a phrase.
					if (!TELLALIXRegularExpression.CheckTextInsertionRegex((string)value))
					{
						e.Row.SetColumnError(e.Column,"Illegal chars.");
						return;
					}
					else
					{
						//##################
						// CLEAR ERROR
						//##################
						e.Row.SetColumnError(e.Column ,"");
					}
				}
			}
			else if(e.Column.ColumnName.Equals("Count"))
			{
					// Accepts 0 to 99. Outside that range the value is still stored but the row is
					// marked, which blocks butConfirm1_Click.
					int iValue = (int)value;
					if ( iValue>= 0 && iValue<= 99)
					{
						//##################
						// CLEAR ERROR
						//##################
						e.Row.SetColumnError(e.Column ,"");
					}
					else
					{
						//##################
						// SET ERROR
						//##################
						e.Row.SetColumnError(e.Column ,"Please enter an integer between 0 and 99.");
					}
			}
			else if(e.Column.ColumnName.Equals("ResetTime"))
			{
					// Accepts 0 to 24. Like Count, an out-of-range value is kept but marked as an
					// error.
					int iValue = (int)value;
					if ( iValue>= 0 && iValue<= 24)
					{
						//##################
						// CLEAR ERROR
						//##################
						e.Row.SetColumnError(e.Column ,"");
					}
					else
					{
						//##################
						// SET ERROR
						//##################
						e.Row.SetColumnError(e.Column ,"Please enter an integer between 0 and 24.");
					}
			}
			else if(e.Column.ColumnName.Equals("DWELL"))
			{
					// Accepts 0 to 30. Like Count, an out-of-range value is kept but marked as an
					// error.
					int iValue = (int)value;
					if ( iValue>= 0 && iValue<= 30)
					{
						//##################
						// CLEAR ERROR
						//##################
						e.Row.SetColumnError(e.Column ,"");
					}
					else
					{
						//##################
						// SET ERROR
						//##################
						e.Row.SetColumnError(e.Column ,"Please enter an integer between 0 and 30.");
					}
			}
		}
		#endregion
	}
}
