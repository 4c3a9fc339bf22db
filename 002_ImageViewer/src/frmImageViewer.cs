/*
 * A Windows Forms image browser: the user picks a drive and a folder in the left-hand list boxes,
 * and a background thread reads each file the file box lists, shrinks it to a thumbnail and posts
 * it to the UI thread with BeginInvoke, where it joins the ImageList and the ListView. Only one
 * loader runs at a time, because starting a run first signals the shared ManualResetEvent and
 * joins any earlier thread. Viewing, printing and deleting all act on the selected item, whose
 * second subitem holds the full path. GetImageFromFile reads a file into memory and recognises a
 * capture with a 64-byte header and time stamp.
 */
namespace ImageViewer
{
    using System;
    using System.Drawing;
    using System.Resources;
    using System.Threading;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Drawing.Printing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Reflection;

    public partial class frmImageViewer : System.Windows.Forms.Form
    {
        #region 私有变量
        /// <summary>
        /// Thumbnail cell size in pixels. ThumbnailConverter keeps a 1-pixel frame inside it, so
        /// the picture itself fits a 92x92 box.
        /// </summary>
        private const int intImgWidth = 94;
        private const int intImgHeight = 94;

        /// <summary>
        /// Scratch images, written only by the loader thread once for each file and passed on at
        /// once through BeginInvoke.
        /// </summary>
        private Image imgThumbnail;
        private Image imgOriginal;
        /// <summary>
        /// Drawn in place of any file that has no thumbnail; built once in the constructor at
        /// thumbnail size.
        /// </summary>
        private Image imgError;

        /// <summary>
        /// The running loader thread, or null when none has been started or Free has released it.
        /// </summary>
        private Thread threadAddImages;
        /// <summary>
        /// Made new for each run before the thread starts. WaitForStop sets it, and the loader
        /// checks it after each file.
        /// </summary>
        private ManualResetEvent stopEvent = null;
        /// <summary>
        /// These three hold the last result of GetImageFromFile on the UI thread. PrintItems fills
        /// them and printDoc_PrintPage reads them.
        /// </summary>
        private bool isApproPic;
        private DateTime showDateTime;
        private Image showImage;
        private ResReader rsReader;

        private Microsoft.VisualBasic.Compatibility.VB6.DriveListBox drvBox;
        private Microsoft.VisualBasic.Compatibility.VB6.DirListBox dirBox;
        private Microsoft.VisualBasic.Compatibility.VB6.FileListBox fileBox;
        private System.Windows.Forms.ListView lstImgViewer;
        private System.Windows.Forms.ImageList imgList;
        private System.Windows.Forms.Label lblLoadedMsg;
        private System.Windows.Forms.ImageList imgTools;
        private System.Drawing.Printing.PrintDocument printDoc;
        private System.Windows.Forms.Button btnReload;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel pnlLeft;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel pnlRight;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem miPrint;
        private System.Windows.Forms.MenuItem miDelete;
        private System.ComponentModel.IContainer components;
        #endregion

        public frmImageViewer()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Supplies the localised texts used below for tooltips, titles and messages.
            rsReader = new ResReader();

            this.Width = 704;
            showDateTime = DateTime.MinValue;

            //设置一些初始的属性控制
            drvBox.Drive = @"c:";

            // The loader walks fileBox.Items, so only files matching these extensions ever get a
            // thumbnail.
            fileBox.Pattern = "*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.ico";

            lstImgViewer.Sorting = SortOrder.None;
            lstImgViewer.Items.Clear();
            
            SetToolbarState(MainToolBarState.NonSelectedImage);
            // Overrides the designer's 92x92, so the 94x94 bitmaps from ThumbnailConverter go in
            // at full size; it is set before any image is added.
            imgList.ImageSize = new Size( intImgWidth, intImgHeight );
            imgList.Images.Clear();

            // The error picture is an embedded resource and goes through the same converter as the
            // thumbnails, so it has the same size and frame.
            System.IO.Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("ImageViewer.Pictures.errorImageFile.gif");
            imgError = ThumbnailConverter(Image.FromStream(s),intImgWidth, intImgHeight);

            // Stop sets reload, stop, clear and exit, and NonSelectedImage sets print and delete,
            // so together the two calls give all six buttons a starting state.
            SetToolbarState(MainToolBarState.Stop);
            SetToolbarState(MainToolBarState.NonSelectedImage);

            //显示各种文字
            this.toolTip1.SetToolTip(this.btnReload, rsReader.btnReload);
            this.toolTip1.SetToolTip(this.btnStop, rsReader.btnStop);
            this.toolTip1.SetToolTip(this.btnClear, rsReader.btnClear);
            this.toolTip1.SetToolTip(this.btnPrint, rsReader.btnPrint);
            this.toolTip1.SetToolTip(this.btnDelete, rsReader.btnDelete);
            this.toolTip1.SetToolTip(this.btnExit, rsReader.btnExit);

            this.miPrint.Text = rsReader.btnPrint;
            this.miDelete.Text = rsReader.btnDelete;

            //增加自定义图标
            string icofile = Application.StartupPath + @"\imgViewer.ICO";
            // The icon file beside the executable is optional; without it the icon set by the
            // designer stays.
            if (System.IO.File.Exists(icofile))
            {
                this.Icon = new System.Drawing.Icon(icofile);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmImageViewer));
            this.drvBox = new Microsoft.VisualBasic.Compatibility.VB6.DriveListBox();
            this.dirBox = new Microsoft.VisualBasic.Compatibility.VB6.DirListBox();
            this.fileBox = new Microsoft.VisualBasic.Compatibility.VB6.FileListBox();
            this.lstImgViewer = new System.Windows.Forms.ListView();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.miPrint = new System.Windows.Forms.MenuItem();
            this.miDelete = new System.Windows.Forms.MenuItem();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.lblLoadedMsg = new System.Windows.Forms.Label();
            this.imgTools = new System.Windows.Forms.ImageList(this.components);
            this.printDoc = new System.Drawing.Printing.PrintDocument();
            this.btnReload = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnStop = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pnlLeft = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlRight = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            this.pnlLeft.SuspendLayout();
            this.pnlRight.SuspendLayout();
            this.SuspendLayout();
            // 
            // drvBox
            // 
            this.drvBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.drvBox.Location = new System.Drawing.Point(0, 0);
            this.drvBox.Name = "drvBox";
            this.drvBox.Size = new System.Drawing.Size(128, 21);
            this.drvBox.TabIndex = 0;
            this.drvBox.SelectedIndexChanged += new System.EventHandler(this.drvBox_SelectedIndexChanged);
            // 
            // dirBox
            // 
            this.dirBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.dirBox.IntegralHeight = false;
            this.dirBox.Location = new System.Drawing.Point(0, 21);
            this.dirBox.Name = "dirBox";
            this.dirBox.Size = new System.Drawing.Size(128, 179);
            this.dirBox.TabIndex = 1;
            this.dirBox.DoubleClick += new System.EventHandler(this.dirBox_DoubleClick);
            // 
            // fileBox
            // 
            this.fileBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileBox.Location = new System.Drawing.Point(0, 200);
            this.fileBox.Name = "fileBox";
            this.fileBox.Pattern = "*.*";
            this.fileBox.Size = new System.Drawing.Size(128, 186);
            this.fileBox.TabIndex = 2;
            // 
            // lstImgViewer
            // 
            this.lstImgViewer.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.lstImgViewer.ContextMenu = this.contextMenu1;
            this.lstImgViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstImgViewer.LargeImageList = this.imgList;
            this.lstImgViewer.Location = new System.Drawing.Point(0, 0);
            this.lstImgViewer.MultiSelect = false;
            this.lstImgViewer.Name = "lstImgViewer";
            this.lstImgViewer.Size = new System.Drawing.Size(565, 394);
            this.lstImgViewer.TabIndex = 4;
            this.lstImgViewer.DoubleClick += new System.EventHandler(this.lstImgViewer_DoubleClick);
            this.lstImgViewer.SelectedIndexChanged += new System.EventHandler(this.lstImgViewer_SelectedIndexChanged);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.miPrint,
																						 this.miDelete});
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // miPrint
            // 
            this.miPrint.Index = 0;
            this.miPrint.Text = "Print";
            this.miPrint.Click += new System.EventHandler(this.miPrint_Click);
            // 
            // miDelete
            // 
            this.miDelete.Index = 1;
            this.miDelete.Text = "Delete";
            this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
            // 
            // imgList
            // 
            this.imgList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imgList.ImageSize = new System.Drawing.Size(92, 92);
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // lblLoadedMsg
            // 
            this.lblLoadedMsg.AutoSize = true;
            this.lblLoadedMsg.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblLoadedMsg.Location = new System.Drawing.Point(307, 24);
            this.lblLoadedMsg.Name = "lblLoadedMsg";
            this.lblLoadedMsg.Size = new System.Drawing.Size(134, 18);
            this.lblLoadedMsg.TabIndex = 5;
            this.lblLoadedMsg.Text = "No thumbnails loaded";
            // 
            // imgTools
            // 
            this.imgTools.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imgTools.ImageSize = new System.Drawing.Size(48, 48);
            this.imgTools.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgTools.ImageStream")));
            this.imgTools.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // printDoc
            // 
            this.printDoc.DocumentName = "[Image]";
            this.printDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDoc_PrintPage);
            // 
            // btnReload
            // 
            this.btnReload.ImageIndex = 0;
            this.btnReload.ImageList = this.imgTools;
            this.btnReload.Location = new System.Drawing.Point(4, 8);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(48, 48);
            this.btnReload.TabIndex = 10;
            this.btnReload.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // btnStop
            // 
            this.btnStop.ImageIndex = 1;
            this.btnStop.ImageList = this.imgTools;
            this.btnStop.Location = new System.Drawing.Point(52, 8);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(48, 48);
            this.btnStop.TabIndex = 11;
            this.btnStop.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnClear
            // 
            this.btnClear.ImageIndex = 2;
            this.btnClear.ImageList = this.imgTools;
            this.btnClear.Location = new System.Drawing.Point(100, 8);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(48, 48);
            this.btnClear.TabIndex = 12;
            this.btnClear.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.ImageIndex = 3;
            this.btnPrint.ImageList = this.imgTools;
            this.btnPrint.Location = new System.Drawing.Point(148, 8);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(48, 48);
            this.btnPrint.TabIndex = 13;
            this.btnPrint.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.ImageIndex = 4;
            this.btnDelete.ImageList = this.imgTools;
            this.btnDelete.Location = new System.Drawing.Point(196, 8);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(48, 48);
            this.btnDelete.TabIndex = 14;
            this.btnDelete.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnExit
            // 
            this.btnExit.ImageIndex = 5;
            this.btnExit.ImageList = this.imgTools;
            this.btnExit.Location = new System.Drawing.Point(244, 8);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(48, 48);
            this.btnExit.TabIndex = 15;
            this.btnExit.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnReload);
            this.groupBox1.Controls.Add(this.btnStop);
            this.groupBox1.Controls.Add(this.btnClear);
            this.groupBox1.Controls.Add(this.btnPrint);
            this.groupBox1.Controls.Add(this.btnDelete);
            this.groupBox1.Controls.Add(this.btnExit);
            this.groupBox1.Controls.Add(this.lblLoadedMsg);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(696, 60);
            this.groupBox1.TabIndex = 16;
            this.groupBox1.TabStop = false;
            // 
            // pnlLeft
            // 
            this.pnlLeft.Controls.Add(this.fileBox);
            this.pnlLeft.Controls.Add(this.dirBox);
            this.pnlLeft.Controls.Add(this.drvBox);
            this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLeft.Location = new System.Drawing.Point(0, 60);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.Size = new System.Drawing.Size(128, 394);
            this.pnlLeft.TabIndex = 17;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(128, 60);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 394);
            this.splitter1.TabIndex = 18;
            this.splitter1.TabStop = false;
            // 
            // pnlRight
            // 
            this.pnlRight.Controls.Add(this.lstImgViewer);
            this.pnlRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlRight.Location = new System.Drawing.Point(131, 60);
            this.pnlRight.Name = "pnlRight";
            this.pnlRight.Size = new System.Drawing.Size(565, 394);
            this.pnlRight.TabIndex = 19;
            // 
            // frmImageViewer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(696, 454);
            this.Controls.Add(this.pnlRight);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlLeft);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmImageViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Image View";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmImageViewer_Closing);
            this.Load += new System.EventHandler(this.frmImageViewer_Load);
            this.groupBox1.ResumeLayout(false);
            this.pnlLeft.ResumeLayout(false);
            this.pnlRight.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() 
        {
            // Runs the message loop on this STA thread until the form closes.
            Application.Run(new frmImageViewer());
        }

        /// <summary>
        /// 移动用户界面中一些工具条位置
        /// </summary>
        private void frmImageViewer_Load(object sender, System.EventArgs e)
        {
            //设置打印参数
            // Without a printer the page settings can't be read; the window opens all the same.
            try
            {
            // In metric regions the default margins are converted from tenths of a millimetre to
            // display units, hundredths of an inch.
            if (RegionInfo.CurrentRegion.IsMetric)
            {
                printDoc.DefaultPageSettings.Margins = PrinterUnitConvert.Convert(printDoc.DefaultPageSettings.Margins, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
            }
            }
            catch (InvalidPrinterException)
            {
            }

            //下面设置装入时的大小
            groupBox1.Size = new Size(696, 60);
            btnReload.Size = new Size( 48, 48 );
            btnStop.Size = new Size( 48, 48 );
            btnClear.Size = new Size( 48, 48 );
            btnPrint.Size = new Size( 48, 48 );
            btnDelete.Size = new Size( 48, 48 );
            btnExit.Size = new Size( 48, 48 );
        }

        /// <summary>
        /// Any loader still running is signalled and joined before the form closes. The loader
        /// posts with BeginInvoke, which does not wait for the UI thread, so this join does not
        /// hang.
        /// </summary>
        private void frmImageViewer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.EndAddImageToListView();
        }

        /// <summary>
        /// 磁盘选择
        /// </summary>
        private void drvBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // The folder list moves to the new drive's path and the file list follows it.
                // Thumbnails are not loaded until a folder is double-clicked.
                dirBox.Path = drvBox.Drive;
                fileBox.Path = dirBox.Path;

                dirBox.Refresh();
                fileBox.Refresh();
                // Lets both lists repaint before the handler returns.
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                // Any exception from changing paths is shown, and the lists keep their previous
                // state.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 目录选择
        /// </summary>
        private void dirBox_DoubleClick(object sender, System.EventArgs e)
        {
            try
            {
                // The file box follows the chosen folder before loading starts, because the loader
                // reads its path and items.
                fileBox.Path = dirBox.Path;
                fileBox.Refresh();
                this.BeginAddImageToListView();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 选择某一个图象（双击后以大图象方式显示）
        /// </summary>
        private void lstImgViewer_DoubleClick(object sender, System.EventArgs e)
        {
            if (lstImgViewer.SelectedItems.Count == 0)
            {
                return;
            }

            // The loader stores the full path as the second subitem; the item text is only the
            // file name.
            string strSelectedImageFullPath=lstImgViewer.SelectedItems[0].SubItems[1].Text;
            // The file is read again from disk, so the view shows the current contents, not the
            // thumbnail.
            showImage = GetImageFromFile(strSelectedImageFullPath, out isApproPic, out showDateTime);

            string strTitle = "";
            // Only a recognised capture has a record time for the title; any other image gets the
            // plain title and a warning.
            if (isApproPic)
            {
                strTitle = string.Format(rsReader.ImageShow_Title1,showDateTime.ToShortDateString() + " " + showDateTime.ToShortTimeString());
            }
            else
            {
                strTitle = string.Format(rsReader.ImageShow_Title2);
                MessageBox.Show(rsReader.ImageShow_Alarm, rsReader.AlarmWord, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Shown modally, so this handler returns only after the viewer closes.
            frmImageShow frm = new frmImageShow(showImage,strTitle);
            frm.ShowDialog();
        }

        /// <summary>
        /// 选择不同的工具条
        /// </summary>
        private void lstImgViewer_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lstImgViewer.SelectedItems.Count == 0)
            {
                SetToolbarState(MainToolBarState.NonSelectedImage);
                return;
            }
            
            //与缩略图保持一致
            fileBox.SelectedIndex=fileBox.FindStringExact(lstImgViewer.SelectedItems[0].Text);

            SetToolbarState(MainToolBarState.SelectedImage);
        }

        /// <summary>
        /// 刷新当前目录下新增加的文件与进程联动
        /// </summary>
        private void btnReload_Click(object sender, System.EventArgs e)
        {
            // The file box is read again, so files added to the folder since are loaded too.
            fileBox.Refresh();
            this.BeginAddImageToListView();
        }

        /// <summary>
        /// 打断装载缩略图进程
        /// </summary>
        private void btnStop_Click(object sender, System.EventArgs e)
        {
            // Waits for the loader to end; thumbnails already posted stay in the list.
            this.EndAddImageToListView();
        }

        private void btnClear_Click(object sender, System.EventArgs e)
        {
            this.ClearItems();
        }

        private void btnPrint_Click(object sender, System.EventArgs e)
        {
            this.PrintItems();
        }

        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            this.DeleteItems();
        }

        private void btnExit_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void contextMenu1_Popup(object sender, System.EventArgs e)
        {
            // Print and delete are offered only when the menu opens over a ListView that has a
            // selection.
            if( contextMenu1.SourceControl.GetType() == typeof(ListView) )
            {
                ListView theListView = (ListView)contextMenu1.SourceControl;
                if( theListView.SelectedItems.Count != 0 )
                {
                    miPrint.Enabled = true;
                    miDelete.Enabled = true;
                }
                else
                {
                    miPrint.Enabled = false;
                    miDelete.Enabled = false;
                }
            }
        }

        private void miPrint_Click(object sender, System.EventArgs e)
        {
            this.PrintItems();
        }

        private void miDelete_Click(object sender, System.EventArgs e)
        {
            this.DeleteItems();
        }

        /// <summary>
        /// Update the state of the toolbar
        /// </summary>
        private void SetToolbarState( MainToolBarState state )
        {
            // The Loading and Stop states touch reload, stop, clear and exit, and the two
            // selection states touch only print and delete. Changing one group leaves the other as
            // it was. The loader thread reaches this method only through BeginInvoke.
            switch( state )
            {
                case MainToolBarState.Loading:
                {
                    btnReload.Enabled = false;
                    btnStop.Enabled = true;
                    btnClear.Enabled = false;
                    btnExit.Enabled = true;
                    break;
                }
                case MainToolBarState.Stop:
                {
                    btnReload.Enabled = true;
                    btnStop.Enabled = false;
                    btnClear.Enabled = true;
                    btnExit.Enabled = true;
                    break;
                }
                case MainToolBarState.NonSelectedImage:
                {
                    btnPrint.Enabled = false;
                    btnDelete.Enabled = false;
                    break;
                }
                case MainToolBarState.SelectedImage:
                {
                    btnPrint.Enabled = true;
                    btnDelete.Enabled = true;
                    break;
                }
            }
        }

        private void ClearItems()
        {
            // Clearing is refused while a load runs, so items still being posted are not mixed
            // into an empty list.
            if( Running )
            {
                return; // abort
            }

            // Only the ListView is emptied; the ImageList keeps its images until the next load
            // clears both.
            lstImgViewer.Items.Clear();
            SetToolbarState( MainToolBarState.NonSelectedImage );
            // Stays disabled until a later load posts the Stop state.
            btnClear.Enabled = false;
        }

        private void PrintItems()
        {
            // Needs a selected item; the print button and the menu item are enabled only when one
            // exists.
            string strSelectedImageFullPath=lstImgViewer.SelectedItems[0].SubItems[1].Text;
            // Fills the shared fields that printDoc_PrintPage reads while printing.
            showImage = GetImageFromFile(strSelectedImageFullPath, out isApproPic, out showDateTime);

            if (showImage == null)
            { 
                MessageBox.Show(rsReader.PrintError, rsReader.ErrorWord, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A missing printer is reported the same way, and the program goes on.
            try
            {
            // Print raises PrintPage, which draws the page from showImage, isApproPic and
            // showDateTime.
            printDoc.Print();
            }
            catch (InvalidPrinterException)
            {
                MessageBox.Show(rsReader.PrintError, rsReader.ErrorWord, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 打印过程实施
        /// </summary>
        private void printDoc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // The page shows two text lines at the top-left margin, then one blank line, then the
            // image at its own size. With font height h, line two starts at top + h and the image
            // at top + 3h.
            float leftMargin = e.MarginBounds.Left;
            float topMargin = e.MarginBounds.Top;
            float yPos = topMargin;

            Font printFont = new Font("Arial", 10);
            string showTimeStr = "";
            // Only a recognised capture has a record time; any other image prints a fixed text in
            // its place.
            if (isApproPic)
            {
                showTimeStr = showDateTime.ToShortDateString() +" "+showDateTime.ToShortTimeString();
            }
            else
            {
                showTimeStr = rsReader.PrintErrorTime;
            }



            Graphics g = e.Graphics;
            g.DrawString(rsReader.PrintString1 + " " + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString(), 
                printFont, Brushes.Black, leftMargin, yPos, new StringFormat());

            yPos += printFont.GetHeight(g);
            g.DrawString(rsReader.PrintString2 + " " + showTimeStr, printFont, Brushes.Black, leftMargin, yPos, new StringFormat());


            yPos+=printFont.GetHeight(g)*2;
            g.DrawImage(showImage, leftMargin,yPos);

            // The job is always one page.
            e.HasMorePages = false;
        }


        /// <summary>
        /// 删除 ListView中选中的图像文件
        /// </summary>
        private void DeleteItems()
        {
            if (lstImgViewer.SelectedItems.Count == 0)
            {  
                //不思议了为什么NoneSelectedImage时依然有效
                return;
            }

            try
            {
                // The designer sets MultiSelect to false, so a single selection is the usual case.
                if( lstImgViewer.SelectedItems.Count == 1 )
                {
                    //单图删除，直接删除
                    ListViewItem li=lstImgViewer.SelectedItems[0];
                    string filepath=li.SubItems[1].Text;
                    string filename=li.Text;

                    // The second button, Cancel, is the default, so pressing Enter does not
                    // delete.
                    DialogResult result = MessageBox.Show(
                        string.Format(rsReader.DelConfirm1,filename),
                        rsReader.AlarmWord,MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Warning, 
                        MessageBoxDefaultButton.Button2);

                    if( result == DialogResult.OK )
                    {
                        // The file can be deleted while its thumbnail is shown, because
                        // GetImageFromFile reads the bytes and returns a copy that holds no file
                        // open.
                        System.IO.File.Delete(filepath);
                        li.Remove();
                        
                        // Refreshed so the deleted name leaves the file box too.
                        fileBox.Refresh();
                    }
                }
                else
                {
                    DialogResult result = MessageBox.Show(
                        string.Format("Are you sure that you want to delete these {0} items?",lstImgViewer.SelectedItems.Count),
                        "Warning",MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Warning, 
                        MessageBoxDefaultButton.Button2);

                    if( result == DialogResult.OK )
                    {
                        // The selection is copied first, because removing items changes
                        // SelectedItems while the loop runs.
                        ListViewItem[] selection = new ListViewItem[lstImgViewer.SelectedItems.Count];
                        for( int i = 0; i <lstImgViewer.SelectedItems.Count; i++ )
                        {
                            selection[i] = lstImgViewer.SelectedItems[i];
                        }

                        for (int j = 0; j < selection.Length; j++)
                        {
                            ListViewItem li = selection[j];
                            string filepath=li.SubItems[1].Text;
                            System.IO.File.Delete(filepath);
                            li.Remove();

                        }
                        fileBox.Refresh();
                    }
                }

            }
            catch (Exception ex)
            {
                // An error stops the loop; files deleted before it stay deleted and their items
                // stay removed.
                MessageBox .Show("Error : " + ex.Message);
            }
        }

        /// <summary>
        /// Matches AddImageInvoke, so the loader can post each thumbnail to the UI thread.
        /// </summary>
        private delegate void AddImageCallback(Image img, ListViewItem item, string display);
        /// <summary>
        /// 另行处理预处理进程过程
        /// </summary>
        private void BeginAddImageToListView()
        {
            // Any earlier run is signalled, joined and freed first, so Running is false below
            // unless that stop failed.
            EndAddImageToListView();

            if (Running==false)
            {
                this.lblLoadedMsg.Text = rsReader.NoThumbnails ;

                SetToolbarState( MainToolBarState.Loading );

                // A new event is needed for each run, because Free closes the previous one.
                stopEvent = new ManualResetEvent( false );

                threadAddImages = new Thread( new ThreadStart( AddImageToListView ) );
                // A background thread does not keep the process alive after the form closes.
                threadAddImages.IsBackground = true;
                threadAddImages.Name = "AddImageToListView";
                threadAddImages.Priority = ThreadPriority.Normal;
                threadAddImages.Start();
            }
        }

        private void AddImageToListView()
        {
            // Read once, so every file of this run is combined with the same folder.
            string filepath = fileBox.Path;
            AddImageCallback updateUI = new AddImageCallback( AddImageInvoke );
            // The lists are cleared on the UI thread, posted before this run's items, after any
            // items a stopped run had already posted.
            BeginInvoke(new MethodInvoker(delegate { lstImgViewer.Items.Clear(); imgList.Images.Clear(); }));
            SetToolbarStateCallback setBar = new SetToolbarStateCallback(SetToolbarState);
            // The loader does not touch controls itself; toolbar changes are posted like the
            // thumbnails.
            BeginInvoke(setBar, new object[] { MainToolBarState.NonSelectedImage });

            for ( int i = 0; i < fileBox.Items.Count ; ++i )
            {
                string filename = fileBox.Items[i].ToString();
                string fullname= System.IO.Path.Combine(filepath, filename);

                // The item text is the file name, and the second subitem is the full path read by
                // view, print and delete.
                string[] text ={ filename,fullname };
                ListViewItem item=new ListViewItem(text);
                //检测图像文件合法性
                try
				{
					// GetImageFromFile gives null for a file it cannot read or decode, also one
					// deleted since the list was read, and a saved capture's JPEG without the
					// header in front that the decoder refuses. A null thumbnail here becomes the
					// error image in AddImageInvoke.
					imgOriginal = GetImageFromFile(fullname, out _, out _);
                    // A null original gives a null thumbnail, and out-of-memory during decoding is
                    // handled the same way.
                    imgThumbnail = imgOriginal == null ? null : ThumbnailConverter(imgOriginal, intImgWidth, intImgHeight);
				}
				catch (OutOfMemoryException )
				{
					imgOriginal = null;
					imgThumbnail = null;
				}

                // The counter is one-based, so the third of ten files gives "3" and "10".
                string loadingMsg = string.Format(rsReader.LoadThumbnails, (i + 1).ToString(), fileBox.Items.Count.ToString());

                // The posted array captures the current thumbnail, so reusing the fields for the
                // next file does not change it. The loader does not wait for the UI.
                BeginInvoke( updateUI, new object[] { imgThumbnail , item , loadingMsg});

                Thread.Sleep(5);
                // The stop signal is checked only after a file is posted, so a stop waits for at
                // most one more file to load.
                if ( stopEvent.WaitOne( 0, false ) ) // this checks state and doesn't block
                {
                    break; // stop
                }

            }
            // Posted after the loop ends or breaks, so it follows every thumbnail of this run.
            BeginInvoke(setBar, new object[] { MainToolBarState.Stop });
        }

        /// <summary>
        /// 向ImageList中添加图象文件
        /// </summary>
        private void AddImageInvoke( Image img, ListViewItem item, string display )
        {
            // Each call adds exactly one image, and posted calls run in order after the clear, so
            // the last index is this item's picture.
            if (img != null)
            {
                imgList.Images.Add(img);
            }
            else
            {
                imgList.Images.Add(imgError);
            }
            item.ImageIndex = imgList.Images.Count - 1;
            lstImgViewer.Items.Add(item);
            // Shows the progress text built by the loader.
            this.lblLoadedMsg.Text =display;
        }

        /// <summary>
        /// Does nothing when no loader is running, so it is safe to call before every new run and
        /// on close.
        /// </summary>
        private void EndAddImageToListView()
        {
            if( Running )
            {
                WaitForStop();
            }
        }


        /// <summary>
        /// Join(0) tests the thread without blocking. Reading this property also frees a finished
        /// thread, so it has a side effect.
        /// </summary>
        private bool Running
        {
            get
            {
                if (threadAddImages != null)
                {
                    if (!threadAddImages.Join(0)) // wait 0 ms to see if it's still running
                    {
                        return true;
                    }
                    Free(); // thread is not running! free the object
                }

                return false;
            }
        }

        /// <summary>
        /// Blocks the UI thread until the loader sees the event after its current file.
        /// </summary>
        private void WaitForStop()
        {
            if( threadAddImages != null )
            {
                stopEvent.Set(); // tell thread to stop ASAP
                threadAddImages.Join(); // wait forever until thread stops
                Free(); // free the object
            }
        }

        /// <summary>
        /// Drops the thread reference and closes the event; the next run creates both again.
        /// </summary>
        private void Free()
        {
            threadAddImages = null;
            if( stopEvent != null )
            {
                stopEvent.Close();
            }

            stopEvent = null;
        }

        /// <summary>
        /// Loading and Stop drive the load buttons, and SelectedImage and NonSelectedImage drive
        /// print and delete.
        /// </summary>
        public enum MainToolBarState
        {
            Loading,
            Stop,
            SelectedImage,
            NonSelectedImage
        }
        /// <summary>
        /// Lets the loader thread post SetToolbarState through BeginInvoke.
        /// </summary>
        private delegate void SetToolbarStateCallback(MainToolBarState state);

        /// <summary>
        /// Loads an image file. A capture saved by the viewer is the recorder's 64-byte header and
        /// then the JPEG; when both header checksums hold (byte 6: XOR of bytes 12-19, byte 7: XOR
        /// of bytes 64 to the end) the JPEG from byte 64 is returned with the record time in bytes
        /// 12-19 (year low and high, day, month, minute, hour, spare, second). Any other image
        /// loads as it is, with isApproPic false. An unreadable file gives null.
        /// </summary>
        private Image GetImageFromFile(string path, out bool isApproPic, out DateTime showDateTime)
        {
            // Both outputs start as for a plain image, so every early return or failure leaves
            // them cleared.
            isApproPic = false;
            showDateTime = DateTime.MinValue;
            try
            {
                byte[] data = System.IO.File.ReadAllBytes(path);
                int offset = 0;
                // More than 64 bytes are needed, so a header with no data after it is treated as a
                // plain file.
                if (data.Length > 64)
                {
                    byte headSum = 0, dataSum = 0;
                    // Both sums are byte-wise XOR; a file passes only if they equal bytes 6 and 7.
                    for (int i = 12; i <= 19; i++)
                        headSum ^= data[i];
                    for (int i = 64; i < data.Length; i++)
                        dataSum ^= data[i];
                    if (headSum == data[6] && dataSum == data[7])
                    {
                        try
                        {
                            // The year is little-endian, byte 12 plus byte 13 times 256. A field
                            // out of range, such as month 0, throws, and the file then loads as a
                            // plain image from offset 0.
                            showDateTime = new DateTime(data[12] + (data[13] << 8), data[15], data[14], data[17], data[16], data[19]);
                            isApproPic = true;
                            offset = 64;
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                        }
                    }
                }
                // The copy no longer needs the stream, so the file stays free to delete.
                using (Image image = Image.FromStream(new System.IO.MemoryStream(data, offset, data.Length - offset)))
                {
                    return new Bitmap(image);
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing file or data the decoder refuses, clears the
                // outputs and gives null.
                isApproPic = false;
                showDateTime = DateTime.MinValue;
                return null;
            }
        }

        //将文件转化为缩略图
        private Image ThumbnailConverter(Image image, int w, int h)
        {
            // Draws into a w x h bitmap that has a 1-pixel frame, so the picture fits a (w-2) x
            // (h-2) box.
            Bitmap newimage = new Bitmap(w, h);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(newimage);

            int x = w - 2, y = h - 2;
            // An image that already fits is centred at its own size and never enlarged.
            if (image.Width <= x && image.Height <= y)
            {
                int width = image.Width, height = image.Height;
                g.DrawImage(image, (x - width) / 2 + 1, (y - height) / 2 + 1, width, height);
            }
            else
            {
                //宽度比
                double widthRatio = (double)x / (double)image.Width;
                //高度比
                double heightRatio = (double)y / (double)image.Height;
                // The smaller ratio keeps the aspect ratio. A 400x200 image gives 92/400 = 0.23
                // and 92/200 = 0.46, so 0.23 scales it to 92x46, placed at x = 1 and y =
                // (92-46)/2+1 = 24.
                double scale = Math.Min(widthRatio, heightRatio);
                int width = (int)(image.Width * scale);
                int height = (int)(image.Height * scale);
                g.DrawImage(image, (x - width) / 2 + 1, (y - height) / 2 + 1, width, height);
            }

            Pen p = new Pen(Color.FromArgb(236, 236, 236), 1);

            // The light grey frame covers the outer pixel row and column on every side, 0 to w-1.
            g.DrawRectangle(p, 0, 0, w - 1, h - 1);
            p.Dispose();

            g.Dispose();

            // The caller owns the returned bitmap; the graphics object and the pen are disposed
            // here.
            return newimage;
        }
    }
}
