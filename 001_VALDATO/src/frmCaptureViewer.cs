/*
 * Shows a captured frame in a two-tab dialog where it can be saved as a JPEG file or printed. Both
 * tabs start from the untouched bmpCapture and build their own resized copy through ModifyBitmap:
 * bmpSave for the image tab and bmpPrint for printing. The copy can carry the record time and
 * channel title drawn on it. Any change to a size, time or title control rebuilds that tab's copy
 * and disposes the old one. Saving writes the JPEG, then rewrites the file with a 64-byte prefix
 * taken from the caller's header and patched with the size, dimensions and two XOR checksums.
 */
using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Drawing.Printing;
using System.Text.RegularExpressions ;
using System.Globalization;
using System.Threading;
using System.Resources;
using System.Reflection;

namespace VALDATO
{
	/// <summary>
	/// Owns three bitmaps and printFont, all released in Dispose; bmpSave and bmpPrint are replaced
	/// many times while the form is open.
	/// </summary>
	public class frmCaptureViewer : System.Windows.Forms.Form
	{
		private System.Drawing.Bitmap bmpCapture;
		private System.Drawing.Bitmap bmpSave;
		private System.Drawing.Bitmap bmpPrint;
		private string strImageRecordTime;
		private string strImageChannelTitle;
		private System.Drawing.Font printFont;
		/// <summary>
		/// Holds the caller's array itself, not a copy, so the patching in butSave_Click changes
		/// the caller's bytes too; it must be at least 64 bytes long.
		/// </summary>
		private byte[] tmpJPEGHeader;

		/// <summary>
		/// Zero prints the print date as month/day/year; any other value prints day/month/year.
		/// </summary>
		private short m_DisplayNPterm ;
		
		private PrintDocument printDoc;  
		private System.Windows.Forms.PrintPreviewControl printPreview;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.PictureBox picCapture;
		private System.Windows.Forms.TabPage tpPicPreview;
		private System.Windows.Forms.TabPage tpPrintPreview;
		private System.Windows.Forms.Button butSave;
		private System.Windows.Forms.Button butPrint;
		private System.Windows.Forms.Button butCancel;
		private System.Windows.Forms.TabControl tabPreview;
		private System.Windows.Forms.Button butCancel2;
		private System.Windows.Forms.CheckBox chkMarkRecTime;
		private System.Windows.Forms.CheckBox chkMarkChTitle;
		private System.Windows.Forms.CheckBox chkMarkChTitle2;
		private System.Windows.Forms.Button butPageSetup;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cboFrameSize;
		private System.Windows.Forms.CheckBox chkMarkRecTime2;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cboZoom;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cboSaveSize;

		private System.ComponentModel.IContainer components;


        // 다국어 구현을 위한 adding 2010 7 28
        private System.Resources.ResourceManager rm;
        private System.Globalization.CultureInfo ci;
        // 알림 메세지
        private string   MsgtabControl;
        private string   MsgbutPrint;
        private string   MsgbutSave;

        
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
        private string Ui12;
        private string Ui13;
        private string Ui14;
        private string Ui15;
        private string Ui16;
        private string Ui17;
        private string Ui18;
        private string Ui19;
        private string Ui20;

        /// <summary>
        /// Creates three separate bitmaps so each tab can replace its own copy without touching the
        /// source. NPterm only decides whether the first size entry in both lists is 720 x 480 or
        /// 720 x 576; that entry is the one chosen at Load.
        /// </summary>
        public frmCaptureViewer(System.Drawing.Image imageCapture, string ImageRecordTimeString, string ImageChannelTitle, byte[] JPEGHeader, short DisplayNPterm, bool NPterm)
		{
			InitializeComponent();
            InitializeString(); // 다국어 (2010 7 28 adding)

			bmpCapture = new Bitmap(imageCapture);
			bmpSave = new Bitmap(imageCapture);
			bmpPrint = new Bitmap(imageCapture);
			tmpJPEGHeader = JPEGHeader;

			strImageRecordTime = ImageRecordTimeString;
			strImageChannelTitle = ImageChannelTitle;
			printFont = new Font("Arial", 10);

			m_DisplayNPterm = DisplayNPterm ;

			if ( NPterm ) {
				cboSaveSize.Items.Clear() ;
				cboSaveSize.Items.AddRange(new object[] {"720 x 480", "160 x 120", "320 x 240", "640 x 480", "800 x 600"}) ;
				cboFrameSize.Items.Clear() ;
				cboFrameSize.Items.AddRange(new object[] {"720 x 480", "160 x 120", "320 x 240", "640 x 480", "800 x 600"});
			}
			else {
				cboSaveSize.Items.Clear() ;
				cboSaveSize.Items.AddRange(new object[] {"720 x 576", "160 x 120", "320 x 240", "640 x 480", "800 x 600"}) ;
				cboFrameSize.Items.Clear() ;
				cboFrameSize.Items.AddRange(new object[] {"720 x 576", "160 x 120", "320 x 240", "640 x 480", "800 x 600"});
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// bmpSave and bmpPrint are read here at their current values, since each rebuild
				// replaces the field.
				bmpCapture.Dispose();
				bmpSave.Dispose();
				bmpPrint.Dispose();
				printFont.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmCaptureViewer));
            this.printDoc = new System.Drawing.Printing.PrintDocument();
            this.printPreview = new System.Windows.Forms.PrintPreviewControl();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tabPreview = new System.Windows.Forms.TabControl();
            this.tpPicPreview = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkMarkChTitle = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cboSaveSize = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.chkMarkRecTime = new System.Windows.Forms.CheckBox();
            this.picCapture = new System.Windows.Forms.PictureBox();
            this.butSave = new System.Windows.Forms.Button();
            this.butCancel = new System.Windows.Forms.Button();
            this.tpPrintPreview = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.chkMarkChTitle2 = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cboFrameSize = new System.Windows.Forms.ComboBox();
            this.chkMarkRecTime2 = new System.Windows.Forms.CheckBox();
            this.butPageSetup = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cboZoom = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.butCancel2 = new System.Windows.Forms.Button();
            this.butPrint = new System.Windows.Forms.Button();
            this.tabPreview.SuspendLayout();
            this.tpPicPreview.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tpPrintPreview.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // printDoc
            // 
            this.printDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDoc_PrintPage);
            // 
            // printPreview
            // 
            this.printPreview.AutoZoom = false;
            this.printPreview.Location = new System.Drawing.Point(0, 104);
            this.printPreview.Name = "printPreview";
            this.printPreview.Size = new System.Drawing.Size(712, 344);
            this.printPreview.TabIndex = 0;
            this.printPreview.Zoom = 0.4;
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // tabPreview
            // 
            this.tabPreview.Controls.Add(this.tpPicPreview);
            this.tabPreview.Controls.Add(this.tpPrintPreview);
            this.tabPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPreview.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tabPreview.ImageList = this.imageList1;
            this.tabPreview.Location = new System.Drawing.Point(0, 0);
            this.tabPreview.Name = "tabPreview";
            this.tabPreview.SelectedIndex = 0;
            this.tabPreview.Size = new System.Drawing.Size(720, 518);
            this.tabPreview.TabIndex = 1;
            this.tabPreview.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tpPicPreview
            // 
            this.tpPicPreview.Controls.Add(this.groupBox2);
            this.tpPicPreview.Controls.Add(this.picCapture);
            this.tpPicPreview.Controls.Add(this.butSave);
            this.tpPicPreview.Controls.Add(this.butCancel);
            this.tpPicPreview.Location = new System.Drawing.Point(4, 24);
            this.tpPicPreview.Name = "tpPicPreview";
            this.tpPicPreview.Size = new System.Drawing.Size(712, 490);
            this.tpPicPreview.TabIndex = 0;
            this.tpPicPreview.Text = "Image Preview";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkMarkChTitle);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.cboSaveSize);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.chkMarkRecTime);
            this.groupBox2.ForeColor = System.Drawing.Color.Blue;
            this.groupBox2.Location = new System.Drawing.Point(0, 7);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(706, 57);
            this.groupBox2.TabIndex = 16;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Image Setting";
            // 
            // chkMarkChTitle
            // 
            this.chkMarkChTitle.ForeColor = System.Drawing.Color.Maroon;
            this.chkMarkChTitle.Location = new System.Drawing.Point(240, 24);
            this.chkMarkChTitle.Name = "chkMarkChTitle";
            this.chkMarkChTitle.Size = new System.Drawing.Size(184, 24);
            this.chkMarkChTitle.TabIndex = 20;
            this.chkMarkChTitle.Text = "Mark Channel Title";
            this.chkMarkChTitle.CheckedChanged += new System.EventHandler(this.chkMarkChTitle_CheckedChanged);
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.Navy;
            this.label4.Location = new System.Drawing.Point(400, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(88, 24);
            this.label4.TabIndex = 17;
            this.label4.Text = "Dimension:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cboSaveSize
            // 
            this.cboSaveSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSaveSize.Items.AddRange(new object[] {
            "720 x 480",
            "720 x 576",
            "160 x 120",
            "320 x 240",
            "640 x 480",
            "800 x 600"});
            this.cboSaveSize.Location = new System.Drawing.Point(496, 22);
            this.cboSaveSize.Name = "cboSaveSize";
            this.cboSaveSize.Size = new System.Drawing.Size(136, 23);
            this.cboSaveSize.TabIndex = 1;
            this.cboSaveSize.SelectedIndexChanged += new System.EventHandler(this.cboSaveSize_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.ForeColor = System.Drawing.Color.Navy;
            this.label5.Location = new System.Drawing.Point(632, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 24);
            this.label5.TabIndex = 19;
            this.label5.Text = "pixels";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkMarkRecTime
            // 
            this.chkMarkRecTime.ForeColor = System.Drawing.Color.Maroon;
            this.chkMarkRecTime.Location = new System.Drawing.Point(8, 24);
            this.chkMarkRecTime.Name = "chkMarkRecTime";
            this.chkMarkRecTime.Size = new System.Drawing.Size(232, 24);
            this.chkMarkRecTime.TabIndex = 0;
            this.chkMarkRecTime.Text = "Mark Date and Time";
            this.chkMarkRecTime.CheckedChanged += new System.EventHandler(this.chkMarkRecTime_CheckedChanged);
            // 
            // picCapture
            // 
            this.picCapture.BackColor = System.Drawing.Color.Black;
            this.picCapture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picCapture.Location = new System.Drawing.Point(0, 72);
            this.picCapture.Name = "picCapture";
            this.picCapture.Size = new System.Drawing.Size(712, 376);
            this.picCapture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picCapture.TabIndex = 0;
            this.picCapture.TabStop = false;
            // 
            // butSave
            // 
            this.butSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butSave.ImageIndex = 0;
            this.butSave.ImageList = this.imageList1;
            this.butSave.Location = new System.Drawing.Point(232, 459);
            this.butSave.Name = "butSave";
            this.butSave.Size = new System.Drawing.Size(112, 23);
            this.butSave.TabIndex = 0;
            this.butSave.Text = "Save";
            this.butSave.Click += new System.EventHandler(this.butSave_Click);
            // 
            // butCancel
            // 
            this.butCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butCancel.ImageIndex = 2;
            this.butCancel.ImageList = this.imageList1;
            this.butCancel.Location = new System.Drawing.Point(363, 459);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(112, 23);
            this.butCancel.TabIndex = 1;
            this.butCancel.Text = "Cancel";
            this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
            // 
            // tpPrintPreview
            // 
            this.tpPrintPreview.Controls.Add(this.groupBox4);
            this.tpPrintPreview.Controls.Add(this.groupBox3);
            this.tpPrintPreview.Controls.Add(this.butCancel2);
            this.tpPrintPreview.Controls.Add(this.printPreview);
            this.tpPrintPreview.Controls.Add(this.butPrint);
            this.tpPrintPreview.Location = new System.Drawing.Point(4, 24);
            this.tpPrintPreview.Name = "tpPrintPreview";
            this.tpPrintPreview.Size = new System.Drawing.Size(712, 490);
            this.tpPrintPreview.TabIndex = 1;
            this.tpPrintPreview.Text = "Print Preview";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.chkMarkChTitle2);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Controls.Add(this.cboFrameSize);
            this.groupBox4.Controls.Add(this.chkMarkRecTime2);
            this.groupBox4.Controls.Add(this.butPageSetup);
            this.groupBox4.Controls.Add(this.label3);
            this.groupBox4.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.groupBox4.ForeColor = System.Drawing.Color.Blue;
            this.groupBox4.Location = new System.Drawing.Point(248, 7);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(456, 89);
            this.groupBox4.TabIndex = 17;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Print Settings";
            // 
            // chkMarkChTitle2
            // 
            this.chkMarkChTitle2.ForeColor = System.Drawing.Color.Maroon;
            this.chkMarkChTitle2.Location = new System.Drawing.Point(243, 24);
            this.chkMarkChTitle2.Name = "chkMarkChTitle2";
            this.chkMarkChTitle2.Size = new System.Drawing.Size(164, 24);
            this.chkMarkChTitle2.TabIndex = 21;
            this.chkMarkChTitle2.Text = "Mark Channel Title";
            this.chkMarkChTitle2.CheckedChanged += new System.EventHandler(this.chkMarkChTitle2_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Navy;
            this.label1.Location = new System.Drawing.Point(8, 57);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 20);
            this.label1.TabIndex = 7;
            this.label1.Text = "Dimension:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cboFrameSize
            // 
            this.cboFrameSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFrameSize.Items.AddRange(new object[] {
            "720 x 480",
            "720 x 576",
            "160 x 120",
            "320 x 240",
            "640 x 480",
            "800 x 600"});
            this.cboFrameSize.Location = new System.Drawing.Point(128, 56);
            this.cboFrameSize.Name = "cboFrameSize";
            this.cboFrameSize.Size = new System.Drawing.Size(112, 23);
            this.cboFrameSize.TabIndex = 1;
            this.cboFrameSize.SelectedIndexChanged += new System.EventHandler(this.cboFrameSize_SelectedIndexChanged);
            // 
            // chkMarkRecTime2
            // 
            this.chkMarkRecTime2.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.chkMarkRecTime2.ForeColor = System.Drawing.Color.Maroon;
            this.chkMarkRecTime2.Location = new System.Drawing.Point(8, 24);
            this.chkMarkRecTime2.Name = "chkMarkRecTime2";
            this.chkMarkRecTime2.Size = new System.Drawing.Size(232, 24);
            this.chkMarkRecTime2.TabIndex = 0;
            this.chkMarkRecTime2.Text = "Mark Date and Time";
            this.chkMarkRecTime2.CheckedChanged += new System.EventHandler(this.chkMarkRecTime2_CheckedChanged);
            // 
            // butPageSetup
            // 
            this.butPageSetup.Location = new System.Drawing.Point(296, 56);
            this.butPageSetup.Name = "butPageSetup";
            this.butPageSetup.Size = new System.Drawing.Size(152, 23);
            this.butPageSetup.TabIndex = 2;
            this.butPageSetup.Text = "Page Setup";
            this.butPageSetup.Click += new System.EventHandler(this.butPageSetup_Click);
            // 
            // label3
            // 
            this.label3.ForeColor = System.Drawing.Color.Navy;
            this.label3.Location = new System.Drawing.Point(240, 57);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 20);
            this.label3.TabIndex = 16;
            this.label3.Text = "pixels";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cboZoom);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.groupBox3.ForeColor = System.Drawing.Color.Blue;
            this.groupBox3.Location = new System.Drawing.Point(8, 8);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(232, 88);
            this.groupBox3.TabIndex = 16;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Preview Option";
            // 
            // cboZoom
            // 
            this.cboZoom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboZoom.Items.AddRange(new object[] {
            "Auto Zoom",
            "200%",
            "100%",
            "75%",
            "50%",
            "25%"});
            this.cboZoom.Location = new System.Drawing.Point(90, 24);
            this.cboZoom.Name = "cboZoom";
            this.cboZoom.Size = new System.Drawing.Size(131, 23);
            this.cboZoom.TabIndex = 0;
            this.cboZoom.SelectedIndexChanged += new System.EventHandler(this.cboZoom_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.Maroon;
            this.label2.Location = new System.Drawing.Point(10, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 23);
            this.label2.TabIndex = 8;
            this.label2.Text = "Zoom";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // butCancel2
            // 
            this.butCancel2.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butCancel2.ImageIndex = 2;
            this.butCancel2.ImageList = this.imageList1;
            this.butCancel2.Location = new System.Drawing.Point(366, 458);
            this.butCancel2.Name = "butCancel2";
            this.butCancel2.Size = new System.Drawing.Size(112, 23);
            this.butCancel2.TabIndex = 1;
            this.butCancel2.Text = "Cancel";
            this.butCancel2.Click += new System.EventHandler(this.butCancel2_Click);
            // 
            // butPrint
            // 
            this.butPrint.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butPrint.ImageIndex = 1;
            this.butPrint.ImageList = this.imageList1;
            this.butPrint.Location = new System.Drawing.Point(232, 458);
            this.butPrint.Name = "butPrint";
            this.butPrint.Size = new System.Drawing.Size(112, 23);
            this.butPrint.TabIndex = 0;
            this.butPrint.Text = "Print";
            this.butPrint.Click += new System.EventHandler(this.butPrint_Click);
            // 
            // frmCaptureViewer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(720, 518);
            this.Controls.Add(this.tabPreview);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "frmCaptureViewer";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Capture Image";
            this.Load += new System.EventHandler(this.frmCaptureViewer_Load);
            this.tabPreview.ResumeLayout(false);
            this.tpPicPreview.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.tpPrintPreview.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Setting each SelectedIndex to 0 fires its SelectedIndexChanged handler, so the first
		/// save and print bitmaps are built here at the first listed size.
		/// </summary>
		private void frmCaptureViewer_Load(object sender, System.EventArgs e)
		{
			picCapture.Image = bmpSave;

            this.Text = Ui18;  // 2010 7 28 adding

			cboSaveSize.SelectedIndex = 0 ;
			cboFrameSize.SelectedIndex = 0 ;
			cboZoom.SelectedIndex = 0 ;

			// Margins are converted here from tenths of a millimetre to display units, and back
			// again in butPageSetup_Click; changing one conversion without the other would shift
			// the margins.
			if ( printDoc.PrinterSettings.IsValid && RegionInfo.CurrentRegion.IsMetric ) {
				printDoc.DefaultPageSettings.Margins = PrinterUnitConvert.Convert(printDoc.DefaultPageSettings.Margins, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
			}
		}

		/// <summary>
		/// Copies the tick boxes from the tab just left to the tab just shown, so both tabs keep
		/// the same marks. A copied value that differs fires CheckedChanged and rebuilds that tab's
		/// bitmap.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ( tabPreview.SelectedTab == tpPicPreview ) {
				chkMarkRecTime.Checked = chkMarkRecTime2.Checked ;
				chkMarkChTitle.Checked = chkMarkChTitle2.Checked ;
			}
			else if ( tabPreview.SelectedTab == tpPrintPreview ) {
				chkMarkRecTime2.Checked = chkMarkRecTime.Checked ;
				chkMarkChTitle2.Checked = chkMarkChTitle.Checked ;
				try {
					if (printDoc.PrinterSettings.IsValid) {
						printPreview.Enabled = true;
						printPreview.Document = printDoc;
					} else {
						printPreview.Enabled = false;
						// Switching back runs this handler again for the image tab; the boxes were
						// just made equal, so nothing is rebuilt.
						tabPreview.SelectedTab = this.tpPicPreview;
                        MessageBox.Show(this, MsgtabControl, "Printer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				} catch (Exception) { }
			}
		}

		/// <summary>
		/// Returns a new bitmap scaled to newSize, with optional outlined text at the top left for
		/// the time and at the bottom left for the title. Both current callers pass
		/// preserveOldBitmap as true, so bmpCapture is never disposed here.
		/// </summary>
		private Bitmap ModifyBitmap(Bitmap OldBitmap, Size newSize, bool DisplayRecordTime, bool DisplayChannelTitle, string strRecordTime, string strChTitle, bool preserveOldBitmap) {
			int i;
			Bitmap newBitmap = new Bitmap(OldBitmap, newSize);

			if (!preserveOldBitmap) { OldBitmap.Dispose();  }

			if ( DisplayRecordTime || DisplayChannelTitle ) {
				Graphics g = Graphics.FromImage(newBitmap);
				StringFormat format = new StringFormat();
				Font font = new Font("Arial Black", 28);
				SizeF RecTimeStringSize = new SizeF(0, 0);
				SizeF ChTitleStringSize = new SizeF(0, 0);

				// Starts at 28 points and steps down by one until both strings are narrower than
				// three quarters of the width; for a 720-pixel bitmap the limit is 720 / 4 * 3 =
				// 540. If nothing fits, the loop ends with a 9-point font.
				for (i = (int)font.Size;i >= 9; i = i - 1) {
					Font fontOld = font;
					font = new Font(font.FontFamily, (float)i);
					fontOld.Dispose();
					RecTimeStringSize = g.MeasureString(strRecordTime, font);
					ChTitleStringSize = g.MeasureString(strChTitle, font);
					if (RecTimeStringSize.Width < newBitmap.Width / 4 * 3 && ChTitleStringSize.Width < newBitmap.Width / 4 * 3) {
						break;
					}
				}
				// Alpha 125 makes the red fill half see-through, and the white outline keeps the
				// text readable on any background.
				SolidBrush brush = new SolidBrush(Color.FromArgb(125, Color.Red));
				Pen pen = new Pen(Color.White);

				if ( DisplayRecordTime ) {
					PointF originRecord = new PointF(5, 2);
					System.Drawing.Drawing2D.GraphicsPath pathRecord = new System.Drawing.Drawing2D.GraphicsPath();
					pathRecord.AddString(strRecordTime,
						font.FontFamily,
						(int)(font.Style),
						font.Size,
						originRecord,
						format);
					g.FillPath(brush, pathRecord);
					g.DrawPath(pen, pathRecord);
					pathRecord.Dispose();
				}

				if ( DisplayChannelTitle ) {
					// Puts the baseline region a quarter of a line below the bottom edge minus one
					// line: for height 480 and a 40-pixel line, y = 480 - 40 + 10 = 450.
					PointF originChTitle = new PointF(5, newBitmap.Height - ChTitleStringSize.Height + ChTitleStringSize.Height / 4);
					System.Drawing.Drawing2D.GraphicsPath pathChTitle = new System.Drawing.Drawing2D.GraphicsPath();
					pathChTitle.AddString(strChTitle,
						font.FontFamily,
						(int)(font.Style),
						font.Size,
						originChTitle,
						format);
					g.FillPath(brush, pathChTitle);
					g.DrawPath(pen, pathChTitle);
					pathChTitle.Dispose();
				}
				pen.Dispose();
				brush.Dispose();
				font.Dispose();
				format.Dispose();
				g.Dispose();
			}
			return newBitmap;
		}

		private void chkMarkRecTime_CheckedChanged(object sender, System.EventArgs e) {
			ChangeOrgImageForSave();
		}

		private void chkMarkChTitle_CheckedChanged(object sender, System.EventArgs e) {
			ChangeOrgImageForSave();
		}

		private void cboSaveSize_SelectedIndexChanged(object sender, System.EventArgs e) {
			ChangeOrgImageForSave();
		}

		/// <summary>
		/// Always rebuilds from bmpCapture, not from the previous bmpSave, so repeated changes do
		/// not add up blur or stack text.
		/// </summary>
		private void ChangeOrgImageForSave() {
			Size imageSize = new Size(0, 0);
			string[] wh;
			// "720 x 480" splits into "720 " and " 480", and the conversion accepts the
			// surrounding spaces.
			wh = cboSaveSize.Text.Split('x');
			imageSize = new Size(Convert.ToUInt16(wh[0]), Convert.ToUInt16(wh[1]));
			Bitmap bmpOld = bmpSave;
			bmpSave = ModifyBitmap(bmpCapture, imageSize, chkMarkRecTime.Checked, chkMarkChTitle.Checked, strImageRecordTime, strImageChannelTitle, true);
			picCapture.Image = bmpSave;
			// The old bitmap is disposed only after the picture box shows the new one, so the
			// control never holds a disposed image.
			bmpOld.Dispose();
		}

		private void butSave_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog fileDlg = new SaveFileDialog();
			fileDlg.RestoreDirectory = true;
			fileDlg.Filter = "JPEG (*.jpg)|*.jpg;";
			if (fileDlg.ShowDialog() == DialogResult.OK) {
				this.Cursor = Cursors.WaitCursor;
				FileStream reader = null;
				FileStream writer = null;
				try {
					// The JPEG is written first and read back so its exact encoded length and
					// bytes are known before the prefix is added.
					bmpSave.Save(fileDlg.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);

					reader = File.OpenRead(fileDlg.FileName);
					byte[] tmpFileSize = new byte[4];
					byte[] tmpWidth = new byte[2];
					byte[] tmpHeight = new byte[2];
					// Leaves room for the 64-byte prefix at the front; the encoded image is read
					// in starting at offset 64.
					byte[] finalData = new byte[reader.Length + 64];
					reader.Read(finalData, 64, finalData.Length - 64);

					// Stores the total length in four little-endian bytes: 70000 bytes of image
					// give 70064, stored as 176, 17, 1, 0.
					long fileSize = reader.Length + 64;
					tmpFileSize[0] = (byte)(fileSize % 256);
					fileSize = fileSize / 256;
					tmpFileSize[1] = (byte)(fileSize % 256);
					fileSize = fileSize / 256;
					tmpFileSize[2] = (byte)(fileSize % 256);
					fileSize = fileSize / 256;
					tmpFileSize[3] = (byte)(fileSize);

					tmpJPEGHeader[8] = tmpFileSize[0];
					tmpJPEGHeader[9] = tmpFileSize[1];
					tmpJPEGHeader[10] = tmpFileSize[2];
					tmpJPEGHeader[11] = tmpFileSize[3];
					
					// Width and height are stored as two little-endian bytes each: 720 becomes
					// 208, 2.
					long tmp = bmpSave.Width;
					tmpWidth[0] = (byte)(tmp % 256);
					tmp = tmp / 256;
					tmpWidth[1] = (byte)(tmp);
					tmpJPEGHeader[36] = tmpWidth[0];
					tmpJPEGHeader[37] = tmpWidth[1];
					
					tmp = bmpSave.Height;
					tmpHeight[0] = (byte)(tmp % 256);
					tmp = tmp / 256;
					tmpHeight[1] = (byte)(tmp);
					tmpJPEGHeader[38] = tmpHeight[0];
					tmpJPEGHeader[39] = tmpHeight[1];

					// The header is copied in before the checksums, so byte 6 covers the header
					// bytes actually written.
					Array.Copy(tmpJPEGHeader, 0, finalData, 0, 64);

					// Byte 6 is the XOR of bytes 12 to 19 of the prefix.
					byte tmpEorg = finalData[12];
					for (int i = 13; i <= 19; i++) {
						tmpEorg = (byte)(tmpEorg ^ finalData[i]);
					}
					finalData[6] = tmpEorg;

					// Byte 7 is the XOR of every image byte from offset 64 to the end.
					tmpEorg = finalData[64];
					for (int i = 65; i <= finalData.Length - 1; i++) {
						tmpEorg = (byte)(tmpEorg ^ finalData[i]);
					}
					finalData[7] = tmpEorg;

					reader.Close();

					// OpenWrite does not truncate, but finalData is 64 bytes longer than the file
					// it replaces, so no old bytes are left over.
					writer = File.OpenWrite(fileDlg.FileName);
					writer.Write(finalData, 0, finalData.Length);
					writer.Close();
				} catch(Exception ex) {
					if (reader != null) reader.Close();
					if (writer != null) writer.Close();
					MessageBox.Show(this, "Save File Error : " + ex.Message + ":" + ex.StackTrace, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.Cursor = Cursors.Default;
					return;
				}
				this.Cursor = Cursors.Default;
 
				MessageBox.Show(this, MsgbutSave, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Prints the print time and the record time as two lines, leaves one blank line, then
		/// draws bmpPrint at its own size, all on one page.
		/// </summary>
		private void printDoc_PrintPage(object sender, PrintPageEventArgs e) {
			float leftMargin = e.MarginBounds.Left;
			float topMargin = e.MarginBounds.Top;
			float yPos = topMargin;
			if ( m_DisplayNPterm==0 ) {
				e.Graphics.DrawString("Print DateTime : " + DateTime.Now.ToString("MM/dd/yyyy") + "  " + DateTime.Now.ToString("HH:mm:ss"), printFont, Brushes.Black, leftMargin, yPos, new StringFormat());
			}
			else {
				e.Graphics.DrawString("Print DateTime : " + DateTime.Now.ToString("dd/MM/yyyy") + "  " + DateTime.Now.ToString("HH:mm:ss"), printFont, Brushes.Black, leftMargin, yPos, new StringFormat());
			}
			yPos = yPos + printFont.GetHeight(e.Graphics);

			e.Graphics.DrawString("Image DateTime : " + strImageRecordTime, printFont, Brushes.Black, leftMargin, yPos, new StringFormat());

			yPos = yPos + printFont.GetHeight(e.Graphics) * 2;
			e.Graphics.DrawImage(bmpPrint, leftMargin, yPos);

			e.HasMorePages = false;
		}

        private void butCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void butCancel2_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

		/// <summary>
		/// The dialog edits printDoc's default settings directly. Reassigning the document
		/// afterwards makes the preview redraw with the new page.
		/// </summary>
		private void butPageSetup_Click(object sender, System.EventArgs e) {
			try	{
				PageSetupDialog pgSetupDlg = new PageSetupDialog();
				pgSetupDlg.Document = printDoc;
				if (pgSetupDlg.ShowDialog() == DialogResult.OK) {
					if ( RegionInfo.CurrentRegion.IsMetric ) {
						pgSetupDlg.Document.DefaultPageSettings.Margins = PrinterUnitConvert.Convert(pgSetupDlg.Document.DefaultPageSettings.Margins, PrinterUnit.Display, PrinterUnit.TenthsOfAMillimeter);
					}
                    //실인쇄미리보기 문서 객체
					printPreview.Document = printDoc;
				}
			} catch(Exception ex) {
				MessageBox.Show(this, "Error - " + ex.Message, "Printer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void cboZoom_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Index 0 is the automatic zoom entry. Any other entry has its percent sign dropped
			// and is divided by 100: "200%" becomes 2.0.
			if ( cboZoom.SelectedIndex == 0 ) {
				printPreview.AutoZoom = true ;
			}
			else {
				printPreview.AutoZoom = false ;
				printPreview.Zoom = Convert.ToDouble(cboZoom.Text.Substring(0, cboZoom.Text.Length - 1)) / 100;
			}
		}

		private void butPrint_Click(object sender, System.EventArgs e) {
			try	{
				if (printDoc.PrinterSettings.IsValid)	{
					// Mono's preview leaves its own controller on the document; put the default one back so Print reaches the printer
					printDoc.PrintController = new PrintControllerWithStatusDialog(new StandardPrintController());
					printDoc.Print();
				} else {
					MessageBox.Show(this, MsgbutPrint, "Printer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			} catch(Exception ex) {
				MessageBox.Show(this, "Error - " + ex.Message, "Printer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void cboFrameSize_SelectedIndexChanged(object sender, System.EventArgs e) {
			ChangeOrgImageForPrint();
		}

		private void chkMarkRecTime2_CheckedChanged(object sender, System.EventArgs e) {
			ChangeOrgImageForPrint();
		}

		private void chkMarkChTitle2_CheckedChanged(object sender, System.EventArgs e) {
			ChangeOrgImageForPrint();
		}

		/// <summary>
		/// Rebuilds bmpPrint only when a printer is usable, so with no valid printer it keeps the
		/// full-size copy from the constructor. Reassigning the document makes the preview show the
		/// new bitmap.
		/// </summary>
		private void ChangeOrgImageForPrint() {
			if (printDoc.PrinterSettings.IsValid)	{
				Size imageSize = new Size(0, 0);
				string[] wh;
				wh = cboFrameSize.Text.Split('x');
				imageSize = new Size(Convert.ToUInt16(wh[0]), Convert.ToUInt16(wh[1]));
				Bitmap bmpOld = bmpPrint;
				bmpPrint = ModifyBitmap(bmpCapture, imageSize, chkMarkRecTime2.Checked, chkMarkChTitle2.Checked, strImageRecordTime, strImageChannelTitle, true);
				bmpOld.Dispose();
                //인쇄미리보기
				printPreview.Document = printDoc;
			}
		}

        // 다국어 구현을 위한 메써드
		private void InitializeString()
		{
			// Reads the localised texts for the current thread's culture from the VALDATO.Viewer
			// resources and applies most of them to controls straight away.
			rm = new System.Resources.ResourceManager("VALDATO.Viewer", System.Reflection.Assembly.GetExecutingAssembly());
			ci = Thread.CurrentThread.CurrentCulture;

            // 알림 메세지
            MsgtabControl = rm.GetString("frmCaptureMsg1", ci);
            MsgbutPrint = rm.GetString("frmCaptureMsg2", ci);
            MsgbutSave = rm.GetString("frmCaptureMsg3", ci);

            Ui1 = rm.GetString("frmCaptureUi1",ci); 
            tpPicPreview.Text = Ui1;
            Ui2= rm.GetString("frmCaptureUi2",ci); 
            groupBox2.Text = Ui2;
            Ui3= rm.GetString("frmCaptureUi3",ci); 
            label4.Text = Ui3;
            Ui4= rm.GetString("frmCaptureUi4",ci); 
            label5.Text = Ui4;
            Ui5= rm.GetString("frmCaptureUi5",ci); 
            chkMarkRecTime.Text = Ui5;
            Ui6= rm.GetString("frmCaptureUi6",ci); 
            butSave.Text = Ui6;
            Ui7= rm.GetString("frmCaptureUi7",ci); 
            butCancel.Text = Ui7;
            Ui8 = rm.GetString("frmCaptureUi8",ci); 
            tpPrintPreview.Text = Ui8;
            Ui9 = rm.GetString("frmCaptureUi9",ci); 
            groupBox4.Text = Ui9;
            Ui10 = rm.GetString("frmCaptureUi10",ci); 
            label1.Text = Ui10;
            Ui11 = rm.GetString("frmCaptureUi11",ci); 
            chkMarkRecTime2.Text = Ui11;
            Ui12 = rm.GetString("frmCaptureUi12",ci); 
            butPageSetup.Text = Ui12;
            Ui13 = rm.GetString("frmCaptureUi13",ci); 
            label3.Text = Ui13;
            Ui14 = rm.GetString("frmCaptureUi14",ci); 
            groupBox3.Text = Ui14;
            Ui15 = rm.GetString("frmCaptureUi15",ci); 
            label2.Text = Ui15;
            Ui16 = rm.GetString("frmCaptureUi16",ci); 
            butCancel2.Text = Ui16;
            Ui17 = rm.GetString("frmCaptureUi17",ci); 
            butPrint.Text = Ui17;
            // Kept rather than applied, because the form title is set from it in the Load handler.
            Ui18 = rm.GetString("frmCaptureUi18",ci); //this.Text 
            Ui19 = rm.GetString("frmCaptureUi19",ci); 
            chkMarkChTitle.Text = Ui19;
            Ui20 = rm.GetString("frmCaptureUi20",ci); 
            chkMarkChTitle2.Text = Ui20;
            
		}
	}
}
