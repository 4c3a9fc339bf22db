/*
 * Shows live video from a device full screen in a split layout held by the DivisionMonitor dm2.
 * The owner calls SetDataSource to store the default channel URIs, the titles, the division
 * DataView and the login details. It then calls one of the Display overloads, which fills dm2's
 * cells, restarts the background scan thread and starts alarm detection. Both Display overloads
 * read the stored titles, so SetDataSource has to run first. The context menu either rebuilds the
 * cells for a chosen split mode from the DataView rows, or restores the layout that the last
 * Display call recorded. The scan thread polls the device's channel state and marshals each result
 * to the UI thread, where cells are run or paused, or a login is retried.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Threading;
using System.Data;
using lordaTor;
using VALDATO.Class;

namespace VALDATO
{
    public class frmFullScreen : System.Windows.Forms.Form
    {
        #region "Variable"

        //顯示類型
        private InitDisplayType mDisplayType;

        //目前的Channel
        private int miCurChannel;
        /// <summary>
        /// muCurUri and miRealChannelID hold the cell recorded by the single-channel Display
        /// overload, and menuCurrectItem_Click replays them.
        /// </summary>
        private System.Uri muCurUri;
        private int miRealChannelID;

        //目前的分割模式
        private DivisionMode mdCurDivisionMode;
        /// <summary>
        /// These are parallel arrays recorded by the multi-channel Display overload: index i-1
        /// belongs to dm2 cell i. When menuCurrectItem_Click replays them, a real channel ID of 0
        /// marks a cell to skip.
        /// </summary>
        private System.Uri[] maCurUris;
        private int[] maCurRealChannelID;

        //預設要顯示的頻道
        private System.Uri[] maDefaultUris;

        //全部的頻道Title
        private string[] maAllChannelsTitle;

        //自動更新頻道執行緒
        private Thread tAutoScanChannels;

        //使用者名稱與密碼
        private string strUserName;
        private string strPassword;

        /// <summary>
        /// The view is sorted by DIVISION_CODE then SCREEN_ID, so row order gives cell order.
        /// strDefaultFilter keeps the caller's original RowFilter, so each menu choice adds its
        /// DIVISION_CODE condition to that filter rather than to the previous choice.
        /// </summary>
        private DataView dvChannels;
        private string strDefaultFilter;

        //顯示影像和警報的控制項
        public DivisionMonitor dm2;

        #endregion

        #region "Windows Form 設計工具產生的程式碼"

        /// <summary>
        /// The device object serves logins, channel-state polling, the machine code for
        /// SetChannelNO1, the multi-play flag and the channel count that limits the split modes.
        /// </summary>
        private IDvrWorkOrg m_dw = null;

        private System.Windows.Forms.ContextMenu ctxMenuDivision;
        private System.Windows.Forms.MenuItem menuItemDiv16;
        private System.Windows.Forms.MenuItem menuItemDiv9;
        private System.Windows.Forms.MenuItem menuItemDiv4;
        private System.Windows.Forms.MenuItem menuItemDiv1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuCurrectItem;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuClose;
        private System.Windows.Forms.MenuItem menuItemDiv6;
        private System.Windows.Forms.MenuItem menuItemDiv8;
        private MenuItem menuItemDiv10;
        private MenuItem menuItemDiv13;

        // 宣告容器
        private System.Resources.ResourceManager rm;
        // 宣告所用系統的語系
        private System.Globalization.CultureInfo ci;

        /// <summary>
        /// Each Ui field holds the localized text that InitializeString loads and also writes to
        /// one menu item.
        /// </summary>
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

        /// <summary>
        /// Seconds between channel-state polls; the scan thread multiplies it by 1000 for
        /// Thread.Sleep and reads it again on every pass.
        /// </summary>
        public int intInterval = 1;

        public frmFullScreen(IDvrWorkOrg dw)
        {
            //
            // Windows Form 設計工具支援的必要項
            //
            InitializeComponent();

            // InitializeString writes into menu items that InitializeComponent creates, so it has
            // to follow it.
            InitializeString();


            if (dw != null)
            {
                // A split mode is offered only when the device has at least as many channels as
                // the mode has cells. An 8-channel device keeps 1, 4, 6 and 8 and disables 9, 10,
                // 13 and 16. The 1-division item is never disabled, and a null device disables
                // nothing.
                if (dw.NumberOfChannels < 4)
                {
                    this.menuItemDiv4.Enabled = false;
                }
                if (dw.NumberOfChannels < 6)
                {
                    this.menuItemDiv6.Enabled = false;
                }
                if (dw.NumberOfChannels < 8)
                {
                    this.menuItemDiv8.Enabled = false;
                }
                if (dw.NumberOfChannels < 9)
                {
                    this.menuItemDiv9.Enabled = false;
                }
                if (dw.NumberOfChannels < 10)
                {
                    this.menuItemDiv10.Enabled = false;
                }
                if (dw.NumberOfChannels < 13)
                {
                    this.menuItemDiv13.Enabled = false;
                }
                if (dw.NumberOfChannels < 16)
                {
                    this.menuItemDiv16.Enabled = false;
                }
            }
            m_dw = dw;
        }

        //Form 覆寫 Dispose，確定清除元件清單。
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The brand image that frmFullScreen_Load reads is freed with the form.
                if (this.dm2.ChannelBrandImage != null)
                {
                    this.dm2.ChannelBrandImage.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //Windows Form 設計工具需要此項。
        private System.ComponentModel.Container components = null;

        //注意: 以下為 Windows Form 設計工具所需要的程式。
        //它可以使用 Windows Form 設計工具來進行修改。
        //請不要使用程式碼編輯器進行修改。
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.dm2 = new lordaTor.DivisionMonitor();
            this.ctxMenuDivision = new System.Windows.Forms.ContextMenu();
            this.menuClose = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuCurrectItem = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemDiv1 = new System.Windows.Forms.MenuItem();
            this.menuItemDiv4 = new System.Windows.Forms.MenuItem();
            this.menuItemDiv6 = new System.Windows.Forms.MenuItem();
            this.menuItemDiv8 = new System.Windows.Forms.MenuItem();
            this.menuItemDiv9 = new System.Windows.Forms.MenuItem();
            this.menuItemDiv10 = new System.Windows.Forms.MenuItem();
            this.menuItemDiv13 = new System.Windows.Forms.MenuItem();
            this.menuItemDiv16 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // dm2
            // 
            this.dm2.BackColor = System.Drawing.SystemColors.Control;
            this.dm2.ContextMenu = this.ctxMenuDivision;
            this.dm2.DisplayCHBorderColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(255)));
            this.dm2.DisplayCHColor = System.Drawing.Color.Red;
            this.dm2.DisplayRecordData = ((System.Int16)(0));
            this.dm2.DisplayRTBorderColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(255)));
            this.dm2.DisplayRTColor = System.Drawing.Color.Red;
            this.dm2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dm2.Location = new System.Drawing.Point(0, 0);
            this.dm2.MonitorDiskFullWorkState = lordaTor.ImgDiskFullState.NoDiskFull;
            this.dm2.MonitorMotionAlarmWorkState = lordaTor.ImgMotionAlarmState.NoMotion;
            this.dm2.MonitorPlayRate = ((System.Int16)(0));
            this.dm2.MonitorRecWorkState = lordaTor.ImgRecordState.NoRecord;
            this.dm2.MonitorSensorAlarmWorkState = lordaTor.ImgSensorAlarmState.NoSensorAlarm;
            this.dm2.MonitorTextInsIndex = ((System.Byte)(0));
            this.dm2.MonitorVlossWorkState = ((System.Byte)(255));
            this.dm2.MonitorWorkState = lordaTor.ImgWorkStatus.None;
            this.dm2.Name = "dm2";
            this.dm2.SequencePlayTimeOut = 15000;
            this.dm2.SequencePlayUri = null;
            this.dm2.Size = new System.Drawing.Size(292, 236);
            this.dm2.TabIndex = 0;
            this.dm2.VideoReceiver = null;
            this.dm2.WebProxy = null;
            // 
            // ctxMenuDivision
            // 
            this.ctxMenuDivision.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuClose,
            this.menuItem2,
            this.menuCurrectItem,
            this.menuItem1,
            this.menuItemDiv1,
            this.menuItemDiv4,
            this.menuItemDiv6,
            this.menuItemDiv8,
            this.menuItemDiv9,
            this.menuItemDiv10,
            this.menuItemDiv13,
            this.menuItemDiv16});
            // 
            // menuClose
            // 
            this.menuClose.Index = 0;
            this.menuClose.Text = "Close";
            this.menuClose.Click += new System.EventHandler(this.menuClose_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.Text = "-";
            // 
            // menuCurrectItem
            // 
            this.menuCurrectItem.Checked = true;
            this.menuCurrectItem.Index = 2;
            this.menuCurrectItem.Text = "Now";
            this.menuCurrectItem.Click += new System.EventHandler(this.menuCurrectItem_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 3;
            this.menuItem1.Text = "-";
            // 
            // menuItemDiv1
            // 
            this.menuItemDiv1.Index = 4;
            this.menuItemDiv1.Text = "1 division mode";
            this.menuItemDiv1.Click += new System.EventHandler(this.menuItemDiv1_Click);
            // 
            // menuItemDiv4
            // 
            this.menuItemDiv4.Index = 5;
            this.menuItemDiv4.Text = "4 division mode";
            this.menuItemDiv4.Click += new System.EventHandler(this.menuItemDiv4_Click);
            // 
            // menuItemDiv6
            // 
            this.menuItemDiv6.Index = 6;
            this.menuItemDiv6.Text = "6 division mode";
            this.menuItemDiv6.Click += new System.EventHandler(this.menuItemDiv6_Click);
            // 
            // menuItemDiv8
            // 
            this.menuItemDiv8.Index = 7;
            this.menuItemDiv8.Text = "8 division mode";
            this.menuItemDiv8.Click += new System.EventHandler(this.menuItemDiv8_Click);
            // 
            // menuItemDiv9
            // 
            this.menuItemDiv9.Index = 8;
            this.menuItemDiv9.Text = "9 division mode";
            this.menuItemDiv9.Click += new System.EventHandler(this.menuItemDiv9_Click);
            // 
            // menuItemDiv10
            // 
            this.menuItemDiv10.Index = 9;
            this.menuItemDiv10.Text = "10 division mode";
            this.menuItemDiv10.Click += new System.EventHandler(this.menuItemDiv10_Click);
            // 
            // menuItemDiv13
            // 
            this.menuItemDiv13.Index = 10;
            this.menuItemDiv13.Text = "13 division mode";
            this.menuItemDiv13.Click += new System.EventHandler(this.menuItemDiv13_Click);
            // 
            // menuItemDiv16
            // 
            this.menuItemDiv16.Index = 11;
            this.menuItemDiv16.Text = "16 division mode";
            this.menuItemDiv16.Click += new System.EventHandler(this.menuItemDiv16_Click);
            // 
            // frmFullScreen
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 236);
            this.Controls.Add(this.dm2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmFullScreen";
            this.ShowInTaskbar = false;
            this.Text = "frmFullScreen";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmFullScreen_Load);
            this.ResumeLayout(false);

        }

        #endregion

        #region "控制項事件處理常式"

        /// <summary>
        /// Forces one cell and shows uUri in cell 1 (dm2's Channels are indexed from 1). The title
        /// comes from the real ID minus one: real ID 3 takes maAllChannelsTitle[2]. A double-click
        /// on the cell's text closes the form.
        /// </summary>
        public void Display(System.Uri uUri, int intChannelNo, int intRealChannelID)
        {
            this.dm2.DivisionMode = DivisionMode.Division1;

            if (uUri != null)
            {
                this.dm2.Channels[1].Uri = uUri;
                SetChannelNO1(intChannelNo);
                this.dm2.Channels[1].RealChannelID = intRealChannelID;
                this.dm2.Channels[1].ChannelTitle = this.maAllChannelsTitle[this.dm2.Channels[1].RealChannelID - 1];
                this.dm2.Channels[1].TextControl.DoubleClick += new EventHandler(this.TextControl_DoubleClick);
                this.dm2.Channels[1].Run();
            }

            // The state is recorded even when uUri is null, so the "Now" item restores exactly
            // what was asked for here.
            this.mDisplayType = InitDisplayType.SingleChannel;
            this.miCurChannel = intChannelNo;
            this.muCurUri = uUri;
            this.miRealChannelID = intRealChannelID;

            // StartAutoScanChannels first ends any running scan thread, so repeated Display calls
            // keep a single poller.
            StartAutoScanChannels();
            this.dm2.StartDetectAlarm();
        }

        /// <summary>
        /// Cell i takes uaUri[i-1] and aRealChannelID[i-1], so aRealChannelID must be at least as
        /// long as uaUri. Run is called on every cell, including those whose URI is null and were
        /// left unset.
        /// </summary>
        public void Display(DivisionMode dmd, System.Uri[] uaUri, int[] aRealChannelID)
        {
            this.dm2.DivisionMode = dmd;

            for (int i = 1; i <= uaUri.Length; i++)
            {
                if (i== 1)
                {
                    SetChannelNO1(1);
                }
                
                if (uaUri[i - 1] != null)
                {
                    this.dm2.Channels[i].Uri = uaUri[i - 1];
                    this.dm2.Channels[i].RealChannelID = aRealChannelID[i - 1];
                    this.dm2.Channels[i].ChannelTitle = this.maAllChannelsTitle[this.dm2.Channels[i].RealChannelID - 1];
                    this.dm2.Channels[i].TextControl.DoubleClick += new EventHandler(this.TextControl_DoubleClick);
                }
                this.dm2.Channels[i].Run();
            }

            this.mDisplayType = InitDisplayType.MultiChannels;
            this.mdCurDivisionMode = dmd;
            this.maCurUris = uaUri;
            this.maCurRealChannelID = aRealChannelID;

            StartAutoScanChannels();
            this.dm2.StartDetectAlarm();
        }

        /// <summary>
        /// RowFilter is captured here, before any menu choice changes it.
        /// </summary>
        public void SetDataSource(System.Uri[] Uris, string[] AllChannelsTitle, DataView dvDIVISION_SET, string UserName, string Password)
        {
            this.maDefaultUris = Uris;
            this.maAllChannelsTitle = AllChannelsTitle;
            this.dvChannels = dvDIVISION_SET;
            this.strDefaultFilter = dvChannels.RowFilter;
            this.dvChannels.Sort = "DIVISION_CODE,SCREEN_ID";
            this.strUserName = UserName;
            this.strPassword = Password;
        }

        private void menuClose_Click(object sender, System.EventArgs e)
        {
            CloseFullScreen();
        }

        /// <summary>
        /// Clicking the already checked mode does nothing. Otherwise the clicked item is the only
        /// one left checked; items are matched by Text, so menu texts must differ. Rows are then
        /// filtered to this mode and the cells are rebuilt. For a default filter F, the filter
        /// becomes "F and DIVISION_CODE ='D16'".
        /// </summary>
        private void menuItemDiv16_Click(object sender, System.EventArgs e)
        {
            if (((MenuItem)sender).Checked) return;

            this.dm2.DivisionMode = DivisionMode.Division16;
            foreach (MenuItem mItem in this.ctxMenuDivision.MenuItems)
            {
                if (mItem.Text == ((MenuItem)sender).Text)
                {
                    mItem.Checked = true;
                }
                else
                {
                    mItem.Checked = false;
                }
            }

            this.dvChannels.RowFilter = strDefaultFilter + " and DIVISION_CODE ='D16'";

            DisplayDivision();
        }

        /// <summary>
        /// Same steps as the 16-division handler, with Division9 and rows coded 'D9'.
        /// </summary>
        private void menuItemDiv9_Click(object sender, System.EventArgs e)
        {
            if (((MenuItem)sender).Checked) return;

            this.dm2.DivisionMode = DivisionMode.Division9;
            foreach (MenuItem mItem in this.ctxMenuDivision.MenuItems)
            {
                if (mItem.Text == ((MenuItem)sender).Text)
                {
                    mItem.Checked = true;
                }
                else
                {
                    mItem.Checked = false;
                }
            }

            this.dvChannels.RowFilter = strDefaultFilter + " and DIVISION_CODE ='D9'";

            DisplayDivision();
        }

        /// <summary>
        /// Same steps as the 16-division handler, with Division13 and rows coded 'D13'.
        /// </summary>
        private void menuItemDiv13_Click(object sender, EventArgs e)
        {
            if (((MenuItem)sender).Checked) return;

            this.dm2.DivisionMode = DivisionMode.Division13;
            foreach (MenuItem mItem in this.ctxMenuDivision.MenuItems)
            {
                if (mItem.Text == ((MenuItem)sender).Text)
                {
                    mItem.Checked = true;
                }
                else
                {
                    mItem.Checked = false;
                }
            }

            this.dvChannels.RowFilter = strDefaultFilter + " and DIVISION_CODE ='D13'";

            DisplayDivision();
        }

        /// <summary>
        /// Same steps as the 16-division handler, with Division10 and rows coded 'D10'.
        /// </summary>
        private void menuItemDiv10_Click(object sender, EventArgs e)
        {
            if (((MenuItem)sender).Checked) return;

            this.dm2.DivisionMode = DivisionMode.Division10;
            foreach (MenuItem mItem in this.ctxMenuDivision.MenuItems)
            {
                if (mItem.Text == ((MenuItem)sender).Text)
                {
                    mItem.Checked = true;
                }
                else
                {
                    mItem.Checked = false;
                }
            }

            this.dvChannels.RowFilter = strDefaultFilter + " and DIVISION_CODE ='D10'";

            DisplayDivision();
        }

        /// <summary>
        /// Same steps as the 16-division handler, with Division8 and rows coded 'D8'.
        /// </summary>
        private void menuItemDiv8_Click(object sender, System.EventArgs e)
        {
            if (((MenuItem)sender).Checked) return;

            this.dm2.DivisionMode = DivisionMode.Division8;
            foreach (MenuItem mItem in this.ctxMenuDivision.MenuItems)
            {
                if (mItem.Text == ((MenuItem)sender).Text)
                {
                    mItem.Checked = true;
                }
                else
                {
                    mItem.Checked = false;
                }
            }

            this.dvChannels.RowFilter = strDefaultFilter + " and DIVISION_CODE ='D8'";

            DisplayDivision();
        }

        /// <summary>
        /// Same steps as the 16-division handler, with Division6 and rows coded 'D6'.
        /// </summary>
        private void menuItemDiv6_Click(object sender, System.EventArgs e)
        {
            if (((MenuItem)sender).Checked) return;

            this.dm2.DivisionMode = DivisionMode.Division6;
            foreach (MenuItem mItem in this.ctxMenuDivision.MenuItems)
            {
                if (mItem.Text == ((MenuItem)sender).Text)
                {
                    mItem.Checked = true;
                }
                else
                {
                    mItem.Checked = false;
                }
            }

            this.dvChannels.RowFilter = strDefaultFilter + " and DIVISION_CODE ='D6'";

            DisplayDivision();
        }

        /// <summary>
        /// Same steps as the 16-division handler, with Division4 and rows coded 'D4'.
        /// </summary>
        private void menuItemDiv4_Click(object sender, System.EventArgs e)
        {
            if (((MenuItem)sender).Checked) return;

            this.dm2.DivisionMode = DivisionMode.Division4;
            foreach (MenuItem mItem in this.ctxMenuDivision.MenuItems)
            {
                if (mItem.Text == ((MenuItem)sender).Text)
                {
                    mItem.Checked = true;
                }
                else
                {
                    mItem.Checked = false;
                }
            }

            this.dvChannels.RowFilter = strDefaultFilter + " and DIVISION_CODE ='D4'";

            DisplayDivision();
        }

        /// <summary>
        /// Same steps as the 16-division handler, with Division1 and rows coded 'D1'.
        /// </summary>
        private void menuItemDiv1_Click(object sender, System.EventArgs e)
        {
            if (((MenuItem)sender).Checked) return;

            this.dm2.DivisionMode = DivisionMode.Division1;
            foreach (MenuItem mItem in this.ctxMenuDivision.MenuItems)
            {
                if (mItem.Text == ((MenuItem)sender).Text)
                {
                    mItem.Checked = true;
                }
                else
                {
                    mItem.Checked = false;
                }
            }

            this.dvChannels.RowFilter = strDefaultFilter + " and DIVISION_CODE ='D1'";

            DisplayDivision();
        }

        /// <summary>
        /// Restores the layout recorded by the last Display call after a split mode was chosen from
        /// the menu.
        /// </summary>
        private void menuCurrectItem_Click(object sender, System.EventArgs e)
        {
            if (((MenuItem)sender).Checked) return;

            foreach (MenuItem mItem in this.ctxMenuDivision.MenuItems)
            {
                if (mItem.Text == ((MenuItem)sender).Text)
                {
                    mItem.Checked = true;
                }
                else
                {
                    mItem.Checked = false;
                }
            }

            // Every cell is stopped before refilling, so cells from the menu layout do not keep
            // playing in the restored layout.
            this.dm2.AllStop();
            if (this.mDisplayType == InitDisplayType.SingleChannel)
            {
                this.dm2.DivisionMode = DivisionMode.Division1;

                this.dm2.Channels[1].Uri = this.muCurUri;
                if (this.dm2.VideoReceiver != null)
                {
                    // GetViewerPosFromChID takes a 0-based channel ID and returns a 0-based
                    // position, hence the -1 and +1. Real ID 5 asks for position of ID 4; a result
                    // of 2 makes channel number 3. The call is skipped when no receiver is set.
                    SetChannelNO1(this.dm2.VideoReceiver.GetViewerPosFromChID(this.miRealChannelID - 1) + 1);
                }
                this.dm2.Channels[1].RealChannelID = this.miRealChannelID;
                this.dm2.Channels[1].ChannelTitle = this.maAllChannelsTitle[this.dm2.Channels[1].RealChannelID - 1];
                this.dm2.Channels[1].TextControl.DoubleClick += new EventHandler(this.TextControl_DoubleClick);
                this.dm2.Channels[1].Run();
            }
            else
            {
                this.dm2.DivisionMode = this.mdCurDivisionMode;
                for (int i = 1; i <= this.maCurUris.Length; i++)
                {
                    int intRealChannelID = this.maCurRealChannelID[i - 1];
                    // Unlike the multi-channel Display, cells whose real ID is 0 are neither
                    // filled nor run here.
                    if (intRealChannelID != 0)
                    {
                        this.dm2.Channels[i].Uri = this.maCurUris[i - 1];
                        if (i == 1)
                        {
                            SetChannelNO1(1);
                        }
                        this.dm2.Channels[i].RealChannelID = intRealChannelID;
                        this.dm2.Channels[i].ChannelTitle = this.maAllChannelsTitle[this.dm2.Channels[i].RealChannelID - 1];
                        this.dm2.Channels[i].TextControl.DoubleClick += new EventHandler(this.TextControl_DoubleClick);
                        this.dm2.Channels[i].Run();
                    }
                }
            }
            this.dm2.StartDetectAlarm();
        }

        /// <summary>
        /// Rebuilds the cells after a split mode change. Nothing happens when no default URIs were
        /// supplied, and then alarm detection is not restarted either.
        /// </summary>
        private void DisplayDivision()
        {
            if (this.maDefaultUris != null && this.maDefaultUris.Length != 0)
            {
                if (this.dvChannels.Count > 0)
                {
                    // Row k, in SCREEN_ID order, fills cell k with the default URI of its
                    // CHANNEL_ID. A row 2 with CHANNEL_ID 5 puts maDefaultUris[4] and title[4]
                    // into cell 2. A CHANNEL_ID of 0 or a null URI leaves that cell as it was.
                    for (int i = 1; i <= this.dvChannels.Count; i++)
                    {
                        // The unboxing cast needs CHANNEL_ID to be stored as Int32; any other
                        // column type throws InvalidCastException.
                        int intRealChannelID = (int)dvChannels[i - 1]["CHANNEL_ID"];
                        if (intRealChannelID != 0)
                        {
                            if (this.maDefaultUris[intRealChannelID - 1] != null)
                            {
                                if (i == 1)
                                {
                                    SetChannelNO1(1);
                                }
                                this.dm2.Channels[i].TextControl.DoubleClick += new EventHandler(this.TextControl_DoubleClick);
                                this.dm2.Channels[i].Uri = this.maDefaultUris[intRealChannelID - 1];
                                this.dm2.Channels[i].RealChannelID = intRealChannelID;
                                this.dm2.Channels[i].ChannelTitle = this.maAllChannelsTitle[intRealChannelID - 1];
                                this.dm2.Channels[i].Run();
                            }
                        }
                    }
                }
                else
                {
                    // With no rows for this mode, cell i shows default channel i in order. This
                    // reads maDefaultUris up to dm2.Channels.Count, so the array must be at least
                    // that long.
                    for (int i = 1; i <= this.dm2.Channels.Count; i++)
                    {
                        if (this.maDefaultUris[i - 1] != null)
                        {
                            if (i == 1)
                            {
                                SetChannelNO1(1);
                            }
                            this.dm2.Channels[i].TextControl.DoubleClick += new EventHandler(this.TextControl_DoubleClick);
                            this.dm2.Channels[i].Uri = this.maDefaultUris[i - 1];
                            this.dm2.Channels[i].RealChannelID = i;
                            this.dm2.Channels[i].ChannelTitle = this.maAllChannelsTitle[i - 1];
                            this.dm2.Channels[i].Run();
                        }
                    }
                }
                this.dm2.StartDetectAlarm();
            }
        }

        /// <summary>
        /// Sets cell 1's channel number only when DVRUtil reports MPEG4 support for the device's
        /// machine code; otherwise this does nothing. It reads m_dw, so a device must have been
        /// given.
        /// </summary>
        private void SetChannelNO1(int channelNO)
        {
            if (DVRUtil.IsSupportMpeg4(m_dw.MachineCode))
            {
                this.dm2.Channels[1].ChannelNO = channelNO;
            }
        }

        #endregion

        #region "函式庫"

        /// <summary>
        /// 登入系統
        /// </summary>
        private void TryLogin()
        {
            // Runs on the UI thread, reached through Invoke from the scan thread. It tries the
            // stored credentials up to three times and stops at the first success. After three
            // failures it closes the full-screen form.
            this.Cursor = Cursors.WaitCursor;

            bool bSuccess = false;

            for (int i = 1; i <= 3; i++)
            {
                if (this.m_dw.DoLogin(this.strUserName, this.strPassword))
                {
                    bSuccess = true;
                    break;
                }
            }

            if (!bSuccess)
            {
                CloseFullScreen();
                return;
            }

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// 關閉FullScreen
        /// </summary>
        private void CloseFullScreen()
        {
            // The scan thread is ended first because it calls Invoke on this form. Then every cell
            // is stopped, and only then is the form closed.
            this.Cursor = Cursors.WaitCursor;

            EndAutoScanChannels();

            this.dm2.AllStop();

            this.Close();

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// 啟動AutoScanChannels執行緒
        /// </summary>
        private void StartAutoScanChannels()
        {
            // The thread is a background thread, so it does not keep the process alive after the
            // application exits.
            EndAutoScanChannels();

            this.tAutoScanChannels = new Thread(new System.Threading.ThreadStart(AutoScanChannelsThread));
            this.tAutoScanChannels.IsBackground = true;
            this.tAutoScanChannels.Name = "AutoScanChannelsThread(Full Screen)";
            this.tAutoScanChannels.Priority = System.Threading.ThreadPriority.Normal;
            this.tAutoScanChannels.Start();
        }

        /// <summary>
        /// 結束AutoScanChannels執行緒
        /// </summary>
        private void EndAutoScanChannels()
        {
            // Interrupt wakes the thread out of Thread.Sleep with ThreadInterruptedException. The
            // thread catches it and leaves its loop, and Join waits until it has exited.
            if (this.tAutoScanChannels != null)
            {
                if (this.tAutoScanChannels.IsAlive)
                {
                    this.tAutoScanChannels.Interrupt();
                    this.tAutoScanChannels.Join();
                }
            }
        }

        //Delegate
        public delegate void UpdateUIInvoker(bool bSuccess);

        //自動更新頻道執行緒函式
        private void AutoScanChannelsThread()
        {
            // Each pass sleeps intInterval seconds, then asks the device for channel state. On
            // failure it runs TryLogin on the UI thread and skips that pass's refresh. On success
            // it hands the result to RefreshLiveUI through Invoke.
            string strErrMsg;

            UpdateUIInvoker uiUpdateUIInvoker = null;
            object[] oArgs = null;

            try
            {
                while (true)
                {
                    Thread.Sleep(intInterval * 1000);

                    bool bSuccess = false;
                    // The assignment keeps the poll result, which is true on every path that
                    // reaches RefreshLiveUI from here.
                    if (!(bSuccess = this.m_dw.GetChannelsState(out strErrMsg)))
                    {
                        //自動登入
                        // Invoke marshals TryLogin onto the UI thread, because it changes the
                        // cursor and may close the form.
                        this.Invoke(new MethodInvoker(TryLogin));
                        continue;
                    }

                    oArgs = new object[1] { bSuccess };
                    uiUpdateUIInvoker = new UpdateUIInvoker(RefreshLiveUI);
                    this.Invoke(uiUpdateUIInvoker, oArgs);
                }
            }
            catch (System.Threading.ThreadInterruptedException)
            {

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 更新UI函式
        /// </summary>
        /// <param name="bSuccess"></param>
        private void RefreshLiveUI(bool bSuccess)
        {
            // Device channels are 0-based and real IDs are 1-based. When ChannelsState[2] is
            // false, every cell with RealChannelID 3 is paused; when it is true, those cells are
            // run. Several cells showing the same channel all follow its state. A false argument
            // pauses every cell, and any exception is swallowed so one failed refresh leaves the
            // form running.
            try
            {
                if (bSuccess)
                {
                    for (int i = 0; i < this.m_dw.NumberOfChannels; i++)
                    {

                        if (this.m_dw.ChannelsState[i])
                        {
                            //開啟影像
                            for (int j = 1; j <= this.dm2.Channels.Count; j++)
                            {
                                if (this.dm2.Channels[j].RealChannelID == i + 1)
                                {
                                    this.dm2.Channels[j].Run();
                                }
                            }
                        }
                        else
                        {
                            //關閉影像
                            for (int j = 1; j <= this.dm2.Channels.Count; j++)
                            {
                                if (this.dm2.Channels[j].RealChannelID == i + 1)
                                {
                                    this.dm2.Channels[j].Pause();
                                }
                            }
                        }
                    }
                }
                else
                {
                    this.dm2.AllPause();
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        /// <summary>
        /// The owner must be a frmMain, or the cast throws. Cells are stopped, the multi-play flags
        /// are set, and then all are run again. Multi-play support comes from the device, and it is
        /// used only when the owner's mode combo has index 0 selected.
        /// </summary>
        private void frmFullScreen_Load(object sender, System.EventArgs e)
        {
            string strBrandFolder = System.Windows.Forms.Application.StartupPath + @"\Brand\";

            this.dm2.AllStop();

            frmMain frmmain = (frmMain)this.Owner;

            //設定MultiChannel支援
            this.dm2.SupportMultiPlay = this.m_dw.SupportMultiPlay;
            this.dm2.UseMultiPlay = (frmmain.cmbMode.SelectedIndex == 0);

            this.dm2.AllRun();

            // The brand image is loaded only when ChannelBrand.jpg exists in the Brand folder
            // under the startup path. Reading all the bytes first means no handle on the file
            // stays open.
            if (System.IO.File.Exists(strBrandFolder + "ChannelBrand.jpg"))
            {
                // Read through File, which MONO_IOMAP maps; the image is freed in Dispose.
                this.dm2.ChannelBrandImage = Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(strBrandFolder + "ChannelBrand.jpg")));
            }
        }


        /// <summary>
        /// Attached to each filled cell's text control, so a double-click anywhere on a channel
        /// title leaves full screen.
        /// </summary>
        private void TextControl_DoubleClick(object sender, System.EventArgs e)
        {
            CloseFullScreen();
        }

        #region "String"

        /// <summary>
        /// Texts come from the VALDATO.Viewer resources in this assembly, looked up for the current
        /// thread's culture. Each key frmFullScreenUi1 to Ui10 maps to one menu item.
        /// </summary>
        private void InitializeString()
        {
            rm = new System.Resources.ResourceManager("VALDATO.Viewer", System.Reflection.Assembly.GetExecutingAssembly());
            ci = System.Threading.Thread.CurrentThread.CurrentCulture;

            //UI初始化
            Ui1 = rm.GetString("frmFullScreenUi1", ci); this.menuClose.Text = Ui1;
            Ui2 = rm.GetString("frmFullScreenUi2", ci); this.menuCurrectItem.Text = Ui2;
            Ui3 = rm.GetString("frmFullScreenUi3", ci); this.menuItemDiv1.Text = Ui3;
            Ui4 = rm.GetString("frmFullScreenUi4", ci); this.menuItemDiv4.Text = Ui4;
            Ui5 = rm.GetString("frmFullScreenUi5", ci); this.menuItemDiv6.Text = Ui5;
            Ui6 = rm.GetString("frmFullScreenUi6", ci); this.menuItemDiv8.Text = Ui6;
            Ui7 = rm.GetString("frmFullScreenUi7", ci); this.menuItemDiv9.Text = Ui7;
            Ui8 = rm.GetString("frmFullScreenUi8", ci); this.menuItemDiv10.Text = Ui8;
            Ui9 = rm.GetString("frmFullScreenUi9", ci); this.menuItemDiv13.Text = Ui9;
            Ui10 = rm.GetString("frmFullScreenUi10", ci); this.menuItemDiv16.Text = Ui10;
        }
        #endregion

    }
}
