/*
 * Main window of a viewer for networked video recorders. On Load it reads the saved recorders from
 * the settings dataset into the device tree, and the add dialog appends new ones and writes them
 * back. Logging in asks the recorder for its machine code over HTTP, picks a work object from it,
 * logs in, then fetches the recorder's information asynchronously; when that arrives, channel
 * nodes whose Tags hold image Uris are built and dm1's tiles are filled from them. A background
 * thread then polls channel state about once a second and hands results to the UI thread with
 * BeginInvoke, logging in again when the recorder stops answering. m_dw, tnLoginDvr and bLoginFlag
 * hold the login state, and LogoutDvr clears it before any new login and when the window closes.
 * Toolbar clicks are routed by a button's Tag or by which button it is, and dm1's alarm events
 * become popups made on the UI thread.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Collections;

using VALDATO.Class;
using lordaTor;
using System.Net;
using System.Resources;
using System.Globalization;
using System.Threading;
using System.ComponentModel;
using Microsoft.Win32;
using System.Management;

namespace VALDATO
{
	/// <summary>
	/// frmMain에 대한 요약 설명입니다.
	/// </summary>
	public partial class frmMain : System.Windows.Forms.Form
	{
		private const string helpfile = "VIEWERSOFTWARE.chm";

		/// <summary>
		/// 32*1024*1024 is 33,554,432 bytes.
		/// </summary>
		private const long MIN_LIMIT_MEMORY = 32*1024*1024;

		private System.Drawing.Rectangle dragBoxFromMouseDown;
		private System.Drawing.Point screenOffset;
		private TreeNode TreeNodeUnderMouseToDrag;

		private ScanNetDevices scaner;
		private GetRemoteNetDevice getDvrLive;
		private Thread tManuScanChannels;
		private Thread tAutoScanChannels;
		/// <summary>
		/// Set true only at the end of a successful LoginDvr; the constructor and LogoutDvr set it
		/// false.
		/// </summary>
		private bool bLoginFlag;
		private int miLogcount;
		public frmPlay fPlay = null;
		public frmPlay3024 fPlay3024 = null;
		private frmBackup fBackup = null;
		private frmCaptureViewer fCViewer = null;
		public frmTISetting fTISetting = null;

		//setting - DVR DB 관련
		System.Data.OleDb.OleDbConnection conn;
		System.Data.OleDb.OleDbDataAdapter userDA;
		System.Data.OleDb.OleDbDataAdapter modeDA;
		System.Data.OleDb.OleDbDataAdapter mcDA;
		System.Data.OleDb.OleDbDataAdapter dvrDA;
		System.Data.OleDb.OleDbDataAdapter divDA;
		System.Data.OleDb.OleDbDataAdapter supportDA;

		/// <summary>
		/// Settings dataset read in frmMain_Load. AddNewDvr's Rows.Find with an address and a port
		/// needs the DVR table's primary key to be those two columns, in that order.
		/// </summary>
		private dsSetting ds;

		/// <summary>
		/// The user id given by frmLogin; ShowFullScreen uses it to filter DIVISION_SET rows.
		/// </summary>
		private string msUSER_ID;
		private System.Data.OleDb.OleDbDataAdapter alluserDA;
		private dsSetting dsUsers;

		// 이미지 시작
		private System.Drawing.Image imgLive;
		private System.Drawing.Image imgPlay;
		private System.Drawing.Image imgPause;
		private System.Drawing.Image imgForward;
		private System.Drawing.Image imgReward;
		private System.Drawing.Image imgRecord;
		private System.Drawing.Image imgMotion;
		private System.Drawing.Image imgSensor;
		private System.Drawing.Image imgDiskFull;
		// 이미지 끝

		// 커서 변수 시작
		private System.Windows.Forms.Cursor MyNoDropCursor;
		private System.Windows.Forms.Cursor MyNormalCursor;
		private System.Windows.Forms.Cursor MagnifyCursor;
		private System.Windows.Forms.Cursor PaletteCursor;
		// 커서 변수 끝 
		private frmLogin frmParent;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.ContextMenu ctxChannel;
		private System.Windows.Forms.Button btnReseach;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.MenuItem miFull;
		private System.Windows.Forms.Panel pnlDevice2;
		private System.Windows.Forms.Panel pnlDevice1;
		private System.Windows.Forms.Panel pnlInfo;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TreeView tvStorage;
		private System.Windows.Forms.TabPage tbDevices;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListView lvAvDevices;
		private System.Windows.Forms.MenuItem miClose;
		private System.Windows.Forms.Panel pnlAvailable;
		private System.Windows.Forms.TabControl tabDevices;
		private System.Windows.Forms.ContextMenu ctxADevice;
		private System.Windows.Forms.ContextMenu ctxWDevice;
		private System.Windows.Forms.MenuItem miAddDVR;
		private System.Windows.Forms.MenuItem miLoginDVR;
		private lordaTor.DivisionMonitor dm1;
		private System.Windows.Forms.TabControl tabWork;
		private System.Windows.Forms.TabPage tabWPage1;
		private System.Windows.Forms.MenuItem miAddNewDVR;
		private System.Windows.Forms.Label lblC2;
		private System.Windows.Forms.Label lblC1;
		private System.Windows.Forms.StatusBarPanel stsBarPanelDesc;
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		private lordaTor.DivisionMonitor dm2;
		private System.Windows.Forms.ContextMenu ctxDm2Channel;

		/// <summary>
		/// Work object of the logged-in recorder, or null when none. Toolbar actions other than
		/// layouts and the web site button are refused while it is null.
		/// </summary>
		private IDvrWorkOrg m_dw = null;

		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.MenuItem miDelDVRRec;
		private System.Windows.Forms.MenuItem miReconfigure;
		private System.Windows.Forms.TabPage tabWPage2;
		private System.Windows.Forms.TabPage tabWPage3;
		private System.Windows.Forms.Panel pnlInfo2;
		private System.Windows.Forms.Label lblInfo2;
		private System.Windows.Forms.Panel pnlInfo3;
		private System.Windows.Forms.Label lblInfo3;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox gbUsers;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.GroupBox gbEditUser;
		private System.Windows.Forms.TextBox txtUSER_ID;
		private System.Windows.Forms.TextBox txtUSER_PWD;
		private System.Windows.Forms.Button btnSaveUser;
		private System.Windows.Forms.Button btnCanelEditUser;
		private System.Windows.Forms.Button btnDelUser;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cboDisplayMode;
		private System.Windows.Forms.StatusBarPanel stsBarPanelFrameRate;


		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button butFillColor;
		private System.Windows.Forms.Label lblFillColor;
		private System.Windows.Forms.Label lblBorderColor;
		private System.Windows.Forms.Button butBorderColor;
		private System.Windows.Forms.PictureBox picDemo1;
		private System.Windows.Forms.Button butRefresh;
		public ArrayList ALgetIsDeviceLive = new ArrayList();
		private System.Windows.Forms.ToolBar tbMain;
		private System.Windows.Forms.ImageList imglTools;
		private System.Windows.Forms.ToolBarButton tbtmPlay;
		private System.Windows.Forms.ToolBarButton tbtmPause;
		private System.Windows.Forms.ToolBarButton tbtmStop;
		private System.Windows.Forms.ToolBarButton tbtmSeparator1;
		private System.Windows.Forms.ToolBarButton tbtmRecord;
		private System.Windows.Forms.ToolBarButton tbtmSeparator2;
		private System.Windows.Forms.ToolBarButton tbtmPrevious;
		private System.Windows.Forms.ToolBarButton tbtmReward;
		private System.Windows.Forms.ToolBarButton tbtmForward;
		private System.Windows.Forms.ToolBarButton tbtmNext;
		private System.Windows.Forms.ToolBarButton tbtmSeparator3;
		private System.Windows.Forms.ToolBarButton tbtmShrink;
		private System.Windows.Forms.ToolBarButton tbtmFullScreen;
		private System.Windows.Forms.ToolBarButton tbtmSeparator4;
		private System.Windows.Forms.ToolBarButton tbtmDivision1;
		private System.Windows.Forms.ToolBarButton tbtmDivision4;
		private System.Windows.Forms.ToolBarButton tbtmDivision6;
		private System.Windows.Forms.ToolBarButton tbtmDivision8;
		private System.Windows.Forms.ToolBarButton tbtmDivision9;
		private System.Windows.Forms.ToolBarButton tbtmDivision10;
		private System.Windows.Forms.ToolBarButton tbtmDivision13;
		private System.Windows.Forms.ToolBarButton tbtmDivision16;
		private System.Windows.Forms.ToolBarButton tbtmSeparator5;
		private System.Windows.Forms.ImageList imglICON;
		private System.Windows.Forms.Timer timerUDPScan;
		private System.Windows.Forms.Timer timerFrameRate;
		private System.Windows.Forms.StatusBarPanel stsBarPanelMainState;
		private System.Windows.Forms.StatusBarPanel stsBarPanelDetailState;
		private System.Windows.Forms.StatusBarPanel stsBarPanelRec;
		private System.Windows.Forms.StatusBarPanel stsBarPanelOther;
		private System.Windows.Forms.PictureBox picWorkState;

		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.PictureBox picDemo2;
		private System.Windows.Forms.Label lblBorderColor2;
		private System.Windows.Forms.Button butBorderColor2;
		private System.Windows.Forms.Label lblFillColor2;
		private System.Windows.Forms.Button butFillColor2;
		private System.Windows.Forms.ComboBox cboDisplayMode2;
		private System.Windows.Forms.NumericUpDown numWDInterval;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.NumericUpDown numADInterval;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label lblPlayRate;
		private System.Windows.Forms.ToolBarButton tbtmReconfigure;

		private System.Windows.Forms.ToolBarButton tbtmPTZ;
		private System.Windows.Forms.ToolBarButton tbtmBackup;
		private System.Windows.Forms.MenuItem miCapture;
		private System.Windows.Forms.MenuItem miCapture2;
		private System.Windows.Forms.PictureBox picRecState;
		private System.Windows.Forms.PictureBox picAlarmState;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.ComboBox cboDisplayMode3;
		private System.Windows.Forms.ToolBarButton toolBarButton1;

		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.Label lblconnectmode;
		private System.Windows.Forms.Panel panel5;
		public System.Windows.Forms.ComboBox cmbMode;
		private Thread memoryLimitChecker = null;
		private bool isRunMemoryCheck = false;
		private System.Windows.Forms.Button btnFilter;
		private System.Windows.Forms.Button butAddNewDvr;
		private System.Windows.Forms.ToolBarButton tbtmSeparator6;
		private System.Windows.Forms.ToolBarButton tbtmHelp;
		private System.ComponentModel.IContainer components;
		private PopupMessageHandler popupMessageHandler;
		private ResourceManager rm;
		private CultureInfo ci;
		private string MsgTabWorkSelect; 
		private string MsgtbmainRecord;
		private string MsgtbmainStopRecord;
		private string MsgtbmainPause;
		private string MsgtbmainResumePlay;
		private string MsgReconfigureChannels;
		private string MsgAddNewDVR1;
		private string MsgAddNewDVR2;
		private string MsglvAvDevices1;
		private string MsglvAvDevices2;
		private string MsgAddDVR1;
		private string MsgAddDVR2;
		private string MsgonGetChannelsState;
		private string MsgFillDataSet;
		private string MsgSaveUser;
		private string MsgSaveUserCatch1;
		private string MsgSaveUserCatch2;
		private string MsgSaveUserCatch3;
		private string MsgSaveUserCatch4;
		private string MsgDelUser;
		private string MsgtimerFrameRate;

		private string MsgDiskFull;
		private string MsgNoDisk;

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
		private string Ui21;
		private string Ui22;
		private string Ui23;
		private string Ui24;
		private string Ui25;
		private string Ui26;
		private string Ui27;
		private string Ui28;
		private string Ui29;
		private string Ui30;
		private string Ui31;
		private string Ui32;
		private string Ui33;
		private string Ui34;
		private string Ui35;
		private string Ui36;
		private string Ui37;
		private string Ui38;
		private string Ui39;
		private string Ui40;
		private string Ui41;
		private string Ui42;
		private string Ui43;
		private string Ui44;
		private string Ui45;
		private string Ui46;
		private string Ui47;
		private string Ui48;
		private string Ui49;
		private string Ui50;
		private string Ui51;
		private string Ui52;
		private string Ui53;
		private string Ui54;
		private string Ui55;
		private string Ui56;
		private string Ui57;
		private string Ui58;
		private string Ui59;
		private string Ui60;
		private string Ui61;
		private string Ui64;
		private string Ui65;
		private string Ui66;
		private string Tip1;
		private string Tip2;
		private string Tip3;
		private string Tip4;
		private string Tip5;
		private string Tip6;
		private string Tip7;
		private string Tip8;
		private string Tip9;
		private string Tip10;
		private string Tip11;
		private string Tip12;
		private string Tip13;
		private string Tip14;
		private string Tip15;
		private string Tip16;
		private string Tip17;
		private string Tip18;
		private string Tip19;
		private string Tip20;
		private string Tip21;
		private string Tip22;
		private string Tip23;
		private string Tip24;
		private string Tip25;
		private string Tip26;
		private string Tip27;
		private string Tip28;
		private string Tip29;
		private string Tip30;
		private string Tip31;
		private string Tip32;
		private string Tip33;
		private string Tip34;
		private string Tip35;
		private System.Windows.Forms.NotifyIcon notifyIcon1;

		private System.Windows.Forms.PictureBox picDiskFullState;
		private System.Windows.Forms.ToolBarButton tbtmWebSite;
		private string strLinkWebSite;

		/// <summary>
		/// Passed to GetMachineCode, StartWork and frmBackup for the recorder requests.
		/// </summary>
		private System.Net.WebProxy m_WepProxy = null;
		private System.Collections.Hashtable proxyMap = null;
		private System.Net.WebProxy userWebProxy = null; 

		private System.Windows.Forms.ToolBarButton tbtmTextPlay;
		private System.Windows.Forms.RadioButton rdoAlarmBuzzerOff;
		private System.Windows.Forms.RadioButton rdoAlarmBuzzerOn;
		private System.Windows.Forms.Panel panel7;
		private System.Windows.Forms.Label lblAlarmBuzzer;
		private System.Windows.Forms.ToolBarButton tbtmSeparator25;
		private System.Windows.Forms.ToolBarButton tbtmTextSetup;
		private System.Windows.Forms.Panel pnlWorkingDevice;


		/// <summary>
		/// Field initializers run before the constructor body, so this is already 180 when
		/// InitializeComponent sizes pnlDevice1 and butAddNewDvr with it.
		/// </summary>
		private int miLeftTabWidth = 180;
		private int miFPScount = 0;
		private bool bFPSdecided = false;

		/// <summary>
		/// The order matters: InitializeComponent creates components and the controls, which
		/// PopupMessageHandler and InitializeString then use.
		/// </summary>
		public frmMain(frmLogin parentForm, string strUserID)
		{

			proxyMap = new System.Collections.Hashtable();


			//
			// Windows Form 디자이너 지원에 필요합니다.
			//
			InitializeComponent();
			
			popupMessageHandler = new PopupMessageHandler(this.components);

			// Only the exact string "On" shows the web site button; any other value hides it.
			if( AppConstant.GetShowLinkVisible == "On" )
			{
				tbtmWebSite.Visible = true;
			}
			else
			{
				tbtmWebSite.Visible = false;
			}

			tbtmWebSite.ToolTipText = AppConstant.GetShowLinkTooltip;
			strLinkWebSite = AppConstant.GetShowLinkWebSite;

			// Must run after InitializeComponent, because it writes the Text and ToolTipText of
			// controls made there.
			InitializeString();
			frmParent = parentForm;

		
			bLoginFlag=false;
			// dm1 fills the area left by the docked panels; dm2 is docked the same way but stays
			// hidden.
			dm1.Dock = System.Windows.Forms.DockStyle.Fill;
			dm2.Dock = System.Windows.Forms.DockStyle.Fill;
			dm1.Visible = true;
			dm2.Visible = false;
			
			msUSER_ID = strUserID;

			// Navigate takes its optional arguments by ref, so one null object is passed for all
			// four.
			object o = null;
		
			// A failure of either navigation is swallowed, so the window still opens.
			try
			{
				axWebBrowser1.Navigate("http://www.google.com", ref o, ref o, ref o, ref o);
				axWebBrowser1.Navigate("about:blank", ref o, ref o, ref o, ref o);
			}
			catch{}

			// Processes pending window messages before the constructor returns to frmLogin.
			Application.DoEvents();
		}



		/// <summary>
		/// 사용 중인 모든 리소스를 정리합니다.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// When disposing is true, components is disposed, and with it the timers, tooltips and
			// popup handler registered on it. When it is false, only the base class cleans up.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Signatures used to marshal the poll thread's results onto the UI thread.
		/// </summary>
		public delegate void UpdateUIInvoker(string strReturnValue);
		public delegate void UpdateTimedOutUIInvoker(string strSourceIP);

		/// <summary>
		/// The recorder node logged in to; its Tag is the recorder's DVR row and its child nodes
		/// are the channels, each with Tag = the channel's image Uri.
		/// </summary>
		private TreeNode tnLoginDvr = null;

		#region Windows Form Designer generated code
		/// <summary>
		/// WinForms lays out docked controls starting from the end of the Controls list. The status
		/// bar and toolbar therefore take their edges first, then pnlDevice1 and splitter1 take the
		/// left side, and dm1 fills the rest. butAddNewDvr and miAddNewDVR share one Click handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tbMain = new System.Windows.Forms.ToolBar();
			this.tbtmDivision1 = new System.Windows.Forms.ToolBarButton();
			this.tbtmDivision4 = new System.Windows.Forms.ToolBarButton();
			this.tbtmDivision6 = new System.Windows.Forms.ToolBarButton();
			this.tbtmDivision8 = new System.Windows.Forms.ToolBarButton();
			this.tbtmDivision9 = new System.Windows.Forms.ToolBarButton();
			this.tbtmDivision10 = new System.Windows.Forms.ToolBarButton();
			this.tbtmDivision13 = new System.Windows.Forms.ToolBarButton();
			this.tbtmDivision16 = new System.Windows.Forms.ToolBarButton();
			this.tbtmSeparator4 = new System.Windows.Forms.ToolBarButton();
			this.tbtmFullScreen = new System.Windows.Forms.ToolBarButton();
			this.tbtmSeparator5 = new System.Windows.Forms.ToolBarButton();
			this.tbtmBackup = new System.Windows.Forms.ToolBarButton();
			this.tbtmTextSetup = new System.Windows.Forms.ToolBarButton();
			this.tbtmSeparator6 = new System.Windows.Forms.ToolBarButton();
			this.tbtmWebSite = new System.Windows.Forms.ToolBarButton();
			this.pnlDevice1 = new System.Windows.Forms.Panel();
			this.tvStorage = new System.Windows.Forms.TreeView();
			this.ctxWDevice = new System.Windows.Forms.ContextMenu();
			this.miLoginDVR = new System.Windows.Forms.MenuItem();
			this.miAddNewDVR = new System.Windows.Forms.MenuItem();
			this.butAddNewDvr = new System.Windows.Forms.Button();
			this.cmbMode = new System.Windows.Forms.ComboBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.dm1 = new lordaTor.DivisionMonitor();
			this.dm2 = new lordaTor.DivisionMonitor();
			this.ctxChannel = new System.Windows.Forms.ContextMenu();
			this.miFull = new System.Windows.Forms.MenuItem();
			this.miCapture = new System.Windows.Forms.MenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.stsBarPanelMainState = new System.Windows.Forms.StatusBarPanel();
			this.stsBarPanelDesc = new System.Windows.Forms.StatusBarPanel();
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			this.pnlDevice1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.stsBarPanelMainState)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.stsBarPanelDesc)).BeginInit();
			this.SuspendLayout();
			// 
			// tbMain
			// 
			this.tbMain.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					  this.tbtmDivision1,
																					  this.tbtmDivision4,
																					  this.tbtmDivision6,
																					  this.tbtmDivision8,
																					  this.tbtmDivision9,
																					  this.tbtmDivision10,
																					  this.tbtmDivision13,
																					  this.tbtmDivision16,
																					  this.tbtmSeparator4,
																					  this.tbtmFullScreen,
																					  this.tbtmSeparator5,
																					  this.tbtmBackup,
																					  this.tbtmTextSetup,
																					  this.tbtmSeparator6,
																					  this.tbtmWebSite});
			this.tbMain.DropDownArrows = true;
			this.tbMain.Name = "tbMain";
			this.tbMain.ShowToolTips = true;
			this.tbMain.TabIndex = 0;
			this.tbMain.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.tbMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbMain_ButtonClick);
			// The division buttons carry the layout they set.
			this.tbtmDivision1.Tag = lordaTor.DivisionMode.Division1;
			this.tbtmDivision1.Text = "1";
			this.tbtmDivision4.Tag = lordaTor.DivisionMode.Division4;
			this.tbtmDivision4.Text = "4";
			this.tbtmDivision6.Tag = lordaTor.DivisionMode.Division6;
			this.tbtmDivision6.Text = "6";
			this.tbtmDivision8.Tag = lordaTor.DivisionMode.Division8;
			this.tbtmDivision8.Text = "8";
			this.tbtmDivision9.Tag = lordaTor.DivisionMode.Division9;
			this.tbtmDivision9.Text = "9";
			this.tbtmDivision10.Tag = lordaTor.DivisionMode.Division10;
			this.tbtmDivision10.Text = "10";
			this.tbtmDivision13.Tag = lordaTor.DivisionMode.Division13;
			this.tbtmDivision13.Text = "13";
			this.tbtmDivision16.Tag = lordaTor.DivisionMode.Division16;
			this.tbtmDivision16.Text = "16";
			this.tbtmSeparator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.tbtmSeparator5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.tbtmSeparator6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// pnlDevice1
			// 
			this.pnlDevice1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.tvStorage,
																					 this.cmbMode,
																					 this.butAddNewDvr});
			this.pnlDevice1.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlDevice1.Name = "pnlDevice1";
			this.pnlDevice1.Size = new System.Drawing.Size(miLeftTabWidth, 500);
			this.pnlDevice1.TabIndex = 1;
			// 
			// tvStorage
			// 
			this.tvStorage.ContextMenu = this.ctxWDevice;
			this.tvStorage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvStorage.HideSelection = false;
			this.tvStorage.Name = "tvStorage";
			this.tvStorage.TabIndex = 0;
			this.tvStorage.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvStorage_ItemDrag);
			this.tvStorage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvStorage_MouseDown);
			// 
			// ctxWDevice
			// 
			this.ctxWDevice.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.miLoginDVR,
																					   this.miAddNewDVR});
			this.miLoginDVR.Index = 0;
			this.miLoginDVR.Click += new System.EventHandler(this.miLoginDVR_Click);
			this.miAddNewDVR.Index = 1;
			this.miAddNewDVR.Click += new System.EventHandler(this.butAddNewDvr_Click);
			// 
			// butAddNewDvr
			// 
			this.butAddNewDvr.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.butAddNewDvr.Name = "butAddNewDvr";
			this.butAddNewDvr.Size = new System.Drawing.Size(miLeftTabWidth, 26);
			this.butAddNewDvr.TabIndex = 2;
			this.butAddNewDvr.Click += new System.EventHandler(this.butAddNewDvr_Click);
			// 
			// cmbMode
			// 
			this.cmbMode.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbMode.Name = "cmbMode";
			this.cmbMode.TabIndex = 1;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Left;
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 500);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// dm1
			// 
			this.dm1.DisplayRecordData = ((System.Int16)(0));
			this.dm1.Name = "dm1";
			this.dm1.Size = new System.Drawing.Size(640, 480);
			this.dm1.TabIndex = 3;
			this.dm1.WorkStateRecChanged += new lordaTor.DivisionMonitor.WorkStateRecChangedCallBack(this.dm1_WorkStateRecChanged);
			this.dm1.WorkStateNotifyIconMotionAlarmChanged += new lordaTor.DivisionMonitor.WorkStateNotifyIconMotionAlarmChangedCallBack(this.dm1_WorkStateNotifyIconMotionAlarmChanged);
			this.dm1.WorkStateNotifyIconSensorAlarmChanged += new lordaTor.DivisionMonitor.WorkStateNotifyIconSensorAlarmChangedCallBack(this.dm1_WorkStateNotifyIconSensorAlarmChanged);
			this.dm1.WorkStateDiskFullChanged += new lordaTor.DivisionMonitor.WorkStateDiskFullChangedCallBack(this.dm1_WorkStateDiskFullChanged);
			// 
			// dm2
			// 
			this.dm2.Name = "dm2";
			this.dm2.Size = new System.Drawing.Size(640, 480);
			this.dm2.TabIndex = 4;
			// 
			// ctxChannel
			// 
			this.ctxChannel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.miFull,
																					   this.miCapture});
			this.miFull.Index = 0;
			this.miFull.Click += new System.EventHandler(this.miFull_Click);
			this.miCapture.Index = 1;
			this.miCapture.Click += new System.EventHandler(this.miCapture_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.stsBarPanelMainState,
																						  this.stsBarPanelDesc});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.TabIndex = 5;
			this.stsBarPanelMainState.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.stsBarPanelDesc.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			// 
			// axWebBrowser1
			// 
			this.axWebBrowser1.Name = "axWebBrowser1";
			this.axWebBrowser1.Visible = false;
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(880, 620);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.dm1,
																		  this.dm2,
																		  this.splitter1,
																		  this.pnlDevice1,
																		  this.tbMain,
																		  this.statusBar1,
																		  this.axWebBrowser1});
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.Closed += new System.EventHandler(this.frmMain_Closed);
			this.pnlDevice1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.stsBarPanelMainState)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.stsBarPanelDesc)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Loads the form's strings from the "VALDATO.Viewer" resources for the current thread's
		/// culture. Ui11 to Ui16 label the add dialog, Ui17 and Ui18 prefix the motion and sensor
		/// popups, Ui19 prefixes the login status, and Ui20 prefixes an unknown machine code.
		/// </summary>
		private void InitializeString()
		{
			rm = new ResourceManager("VALDATO.Viewer", System.Reflection.Assembly.GetExecutingAssembly());
			ci = System.Threading.Thread.CurrentThread.CurrentCulture;

			Ui1 = rm.GetString("frmMainUi1", ci); this.Text = Ui1;
			Ui2 = rm.GetString("frmMainUi2", ci); this.miLoginDVR.Text = Ui2;
			Ui3 = rm.GetString("frmMainUi3", ci); this.miAddNewDVR.Text = Ui3; this.butAddNewDvr.Text = Ui3;
			Ui4 = rm.GetString("frmMainUi4", ci); this.miFull.Text = Ui4; this.tbtmFullScreen.Text = Ui4;
			Ui5 = rm.GetString("frmMainUi5", ci); this.miCapture.Text = Ui5;
			Ui6 = rm.GetString("frmMainUi6", ci);
			// Added in this order, so cmbMode index 0 is Ui6; ShowDvrChannels enables multi-play
			// only for that index.
			Ui7 = rm.GetString("frmMainUi7", ci); this.cmbMode.Items.AddRange(new object[] { Ui6, Ui7 });
			Ui8 = rm.GetString("frmMainUi8", ci); this.tbtmBackup.Text = Ui8;
			Ui9 = rm.GetString("frmMainUi9", ci); this.tbtmTextSetup.Text = Ui9;
			Ui10 = rm.GetString("frmMainUi10", ci); this.tbtmWebSite.Text = Ui10;
			Ui11 = rm.GetString("frmMainUi11", ci);
			Ui12 = rm.GetString("frmMainUi12", ci);
			Ui13 = rm.GetString("frmMainUi13", ci);
			Ui14 = rm.GetString("frmMainUi14", ci);
			Ui15 = rm.GetString("frmMainUi15", ci);
			Ui16 = rm.GetString("frmMainUi16", ci);
			Ui17 = rm.GetString("frmMainUi17", ci);
			Ui18 = rm.GetString("frmMainUi18", ci);
			Ui19 = rm.GetString("frmMainUi19", ci);
			Ui20 = rm.GetString("frmMainUi20", ci);

			Tip1 = rm.GetString("frmMainTip1", ci); this.tbtmDivision1.ToolTipText = Tip1;
			Tip2 = rm.GetString("frmMainTip2", ci); this.tbtmDivision4.ToolTipText = Tip2;
			Tip3 = rm.GetString("frmMainTip3", ci); this.tbtmDivision6.ToolTipText = Tip3;
			Tip4 = rm.GetString("frmMainTip4", ci); this.tbtmDivision8.ToolTipText = Tip4;
			Tip5 = rm.GetString("frmMainTip5", ci); this.tbtmDivision9.ToolTipText = Tip5;
			Tip6 = rm.GetString("frmMainTip6", ci); this.tbtmDivision10.ToolTipText = Tip6;
			Tip7 = rm.GetString("frmMainTip7", ci); this.tbtmDivision13.ToolTipText = Tip7;
			Tip8 = rm.GetString("frmMainTip8", ci); this.tbtmDivision16.ToolTipText = Tip8;
			Tip9 = rm.GetString("frmMainTip9", ci); this.tbtmFullScreen.ToolTipText = Tip9;
			Tip10 = rm.GetString("frmMainTip10", ci); this.tbtmBackup.ToolTipText = Tip10;
			Tip11 = rm.GetString("frmMainTip11", ci); this.tbtmTextSetup.ToolTipText = Tip11;

			MsgTabWorkSelect = rm.GetString("frmMainMsgTabWorkSelect", ci);
			MsgAddNewDVR1 = rm.GetString("frmMainMsgAddNewDVR1", ci);
			MsgAddNewDVR2 = rm.GetString("frmMainMsgAddNewDVR2", ci);
			MsgAddDVR1 = rm.GetString("frmMainMsgAddDVR1", ci);
			MsgAddDVR2 = rm.GetString("frmMainMsgAddDVR2", ci);
			MsgonGetChannelsState = rm.GetString("frmMainMsgonGetChannelsState", ci);
			MsgtbmainRecord = rm.GetString("frmMainMsgtbmainRecord", ci);
			MsgtbmainStopRecord = rm.GetString("frmMainMsgtbmainStopRecord", ci);
			MsgDiskFull = rm.GetString("frmMainMsgDiskFull", ci);
		}

		/// <summary>
		/// Must fill ds before any add, login or full screen action reads it. Setting SelectedIndex
		/// to 0 relies on InitializeString having added cmbMode's two items.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			ds = dsSetting.ReadSettings();
			foreach (DataRow row in ds.DVR.Rows)
			{
				AddDvrNode(row);
			}
			cmbMode.SelectedIndex = 0;
		}

		/// <summary>
		/// Closing the main window logs out and ends the program through the hidden frmLogin.
		/// </summary>
		private void frmMain_Closed(object sender, System.EventArgs e)
		{
			LogoutDvr();
			// Logs out first so the poll thread and tiles stop before the login form closes.
			frmParent.Close();
		}

		/// <summary>
		/// A modal warning box owned by this window, titled with its caption.
		/// </summary>
		private void ShowMessage(string strMessage)
		{
			MessageBox.Show(this, strMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		#region Recorders: add, log in, channel state

		/// <summary>
		/// The node text is "address:port", for example "dvr1:80" for DVR_IP "dvr1" and DVR_PORT
		/// 80. The Tag keeps the row so LoginDvr can read the port and the credentials.
		/// </summary>
		private TreeNode AddDvrNode(DataRow row)
		{
			TreeNode tnDvr = new TreeNode(row["DVR_IP"] + ":" + row["DVR_PORT"]);
			tnDvr.Tag = row;
			tvStorage.Nodes.Add(tnDvr);
			return tnDvr;
		}

		/// <summary>
		/// A small dialog takes the new recorder's address, port, user and password.
		/// </summary>
		private void butAddNewDvr_Click(object sender, System.EventArgs e)
		{
			// The using block disposes the dialog and the controls it holds once ShowDialog
			// returns.
			using (Form dlg = new Form())
			{
				string[] labels = { Ui11, Ui12, Ui13, Ui14 };
				TextBox[] boxes = new TextBox[labels.Length];
				// Rows are 28 pixels apart, so the fourth row (i = 3) has its label at 98 and its
				// box at 96, and the buttons at 128 sit below it.
				for (int i = 0; i < labels.Length; i++)
				{
					Label lbl = new Label();
					lbl.Text = labels[i];
					lbl.SetBounds(12, 14 + i * 28, 80, 20);
					boxes[i] = new TextBox();
					boxes[i].SetBounds(96, 12 + i * 28, 150, 20);
					dlg.Controls.Add(lbl);
					dlg.Controls.Add(boxes[i]);
				}
				// The label order (address, port, user, password) matches AddNewDvr's arguments,
				// so the fourth box is the password.
				boxes[3].PasswordChar = '*';
				Button btnOK = new Button();
				btnOK.Text = Ui15;
				btnOK.DialogResult = DialogResult.OK;
				btnOK.SetBounds(90, 128, 75, 24);
				Button btnCancel = new Button();
				btnCancel.Text = Ui16;
				btnCancel.DialogResult = DialogResult.Cancel;
				btnCancel.SetBounds(171, 128, 75, 24);
				dlg.Controls.Add(btnOK);
				dlg.Controls.Add(btnCancel);
				dlg.AcceptButton = btnOK;
				dlg.CancelButton = btnCancel;
				dlg.Text = Ui3;
				dlg.ClientSize = new System.Drawing.Size(260, 164);
				dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
				dlg.MaximizeBox = false;
				dlg.MinimizeBox = false;
				dlg.ShowInTaskbar = false;
				dlg.StartPosition = FormStartPosition.CenterParent;
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					// Address and port are trimmed; user and password are passed exactly as typed.
					AddNewDvr(boxes[0].Text.Trim(), boxes[1].Text.Trim(), boxes[2].Text, boxes[3].Text);
				}
			}
		}

		/// <summary>
		/// Lists the recorder in the device tree and keeps it in the settings file; an empty
		/// address, a port that is no number from 1 to 65535 or a recorder already listed is refused.
		/// </summary>
		internal TreeNode AddNewDvr(string strDvrIP, string strDvrPort, string strUser, string strPassword)
		{
			int intDvrPort;
			// The checks short-circuit. For example, "abc" fails TryParse, "0" and "70000" fail
			// the range check, and an empty address is refused before the port is looked at.
			if (strDvrIP == "" || !int.TryParse(strDvrPort, out intDvrPort) || intDvrPort < 1 || intDvrPort > 65535)
			{
				ShowMessage(MsgAddNewDVR1);
				return null;
			}
			// The same address and port already in the DVR table counts as a duplicate.
			if (ds.DVR.Rows.Find(new object[] { strDvrIP, intDvrPort }) != null)
			{
				ShowMessage(MsgAddNewDVR2);
				return null;
			}
			// Values go in column order: address, port, user, password. The file is written before
			// the node is added, so the tree never lists a recorder that has not been saved.
			DataRow row = ds.DVR.Rows.Add(new object[] { strDvrIP, intDvrPort, strUser, strPassword });
			ds.WriteSettings();
			return AddDvrNode(row);
		}

		private void tvStorage_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The menu acts on the node under the mouse.
			if (e.Button == MouseButtons.Right && tvStorage.GetNodeAt(e.X, e.Y) != null)
			{
				// Without this, a right click would leave the selection where the last left click
				// put it, and the menu would act on that node.
				tvStorage.SelectedNode = tvStorage.GetNodeAt(e.X, e.Y);
			}
		}

		private void miLoginDVR_Click(object sender, System.EventArgs e)
		{
			TreeNode node = tvStorage.SelectedNode;
			if (node != null)
			{
				// On a channel node, the login goes to its parent recorder node.
				LoginDvr(node.Parent == null ? node : node.Parent);
			}
		}

		/// <summary>
		/// The machine code the recorder at the address reports to getmachinecode (its reply's
		/// last word), or null when it does not answer OK.
		/// </summary>
		internal static string GetMachineCode(string strDvrIP, int intDvrPort, WebProxy wp)
		{
			// Sends "?getmachinecode" to /vb.htm and expects a text/html reply.
			DVRNetRequest req = new DVRNetRequest(strDvrIP, intDvrPort, wp);
			req.SpecifiedRespType = "text/html";
			string strReply = req.WaitRequest("/vb.htm", "?getmachinecode");
			if (strReply == null || !strReply.StartsWith("OK"))
			{
				return null;
			}
			// For example, "OK getmachinecode=2234\r\n" splits into "OK", "getmachinecode" and
			// "2234", so "2234" is returned. A bare "OK" returns "OK", which CreateDvrWork does
			// not know, so the user sees Ui20 followed by "OK".
			string[] words = strReply.Split(new char[] { ' ', '=', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			return words[words.Length - 1];
		}

		/// <summary>
		/// The work object for a machine code: 2234 has 16 channels, 2235 9 and 2236 4; null for
		/// any other model.
		/// </summary>
		internal static IDvrWorkOrg CreateDvrWork(string strMachineCode)
		{
			// An exact string match; splitting in GetMachineCode has already removed spaces and
			// line breaks.
			switch (strMachineCode)
			{
				case "2234": return new DvrWork3016();
				case "2235": return new DvrWork3009();
				case "2236": return new DvrWork3004();
			}
			return null;
		}

		/// <summary>
		/// Logs in to the recorder of the node with the user and password kept for it; its
		/// channels are listed and run once the recorder's information has come.
		/// </summary>
		internal void LoginDvr(TreeNode tnDvr)
		{
			// The unboxing cast needs DVR_PORT to be stored as int.
			DataRow row = (DataRow)tnDvr.Tag;
			string strDvrIP = (string)row["DVR_IP"];
			int intDvrPort = (int)row["DVR_PORT"];

			// The calls below block the UI thread on the network; the wait cursor shows this until
			// they finish.
			this.Cursor = Cursors.WaitCursor;
			// The previous recorder's thread and tiles stop even if this login then fails.
			LogoutDvr();
			string strError = null;
			string strMachineCode = GetMachineCode(strDvrIP, intDvrPort, m_WepProxy);
			IDvrWorkOrg dw = strMachineCode == null ? null : CreateDvrWork(strMachineCode);
			// Three failures are possible: no OK reply gives MsgAddDVR1, an unknown model gives
			// Ui20 plus the code, and a refused login clears the work object and gives MsgAddDVR2.
			if (strMachineCode == null)
			{
				strError = MsgAddDVR1;
			}
			else if (dw == null)
			{
				strError = Ui20 + strMachineCode;
			}
			else
			{
				dw.StartWork(strDvrIP, intDvrPort, m_WepProxy, strDvrIP);
				if (!dw.DoLogin(row["DVR_USER"].ToString(), row["DVR_PWD"].ToString()))
				{
					dw.ClearWork();
					strError = MsgAddDVR2;
				}
			}
			this.Cursor = Cursors.Default;
			if (strError != null)
			{
				ShowMessage(strError);
				return;
			}

			// Login state is stored only after success. DoGetInfo returns before the information
			// comes, and its callback does the rest.
			m_dw = dw;
			tnLoginDvr = tnDvr;
			bLoginFlag = true;
			dw.DoGetInfo(new DVRWorkCallBack(DoGetInfo_Complete));
		}

		private void DoGetInfo_Complete(object obj)
		{
			// The callback may run off the UI thread, so the tree and tiles are updated through
			// BeginInvoke.
			this.BeginInvoke(new MethodInvoker(ShowDvrChannels));
		}

		private void ShowDvrChannels()
		{
			// m_dw is null here if a logout happened before the information arrived.
			if (m_dw == null) return;

			tnLoginDvr.Nodes.Clear();
			// Channels are numbered from 1, and titles are indexed from 0. For example, channel 1
			// titled "Gate" becomes the node "1:Gate".
			for (int i = 1; i <= m_dw.NumberOfChannels; i++)
			{
				TreeNode tnChannel = new TreeNode(i + ":" + m_dw.ChannelTitles[i - 1]);
				tnChannel.Tag = new Uri(m_dw.GetImageString(i));
				tnLoginDvr.Nodes.Add(tnChannel);
			}
			tnLoginDvr.Expand();

			dm1.TargetMachineCode = m_dw.MachineCode;
			dm1.SupportMultiPlay = m_dw.SupportMultiPlay;
			// Multi-play is used only when the recorder supports it and cmbMode's first item is
			// selected.
			dm1.UseMultiPlay = m_dw.SupportMultiPlay && cmbMode.SelectedIndex == 0;
			// A recorder's channel count is the layout with as many tiles (4, 9 or 16).
			SetDivision((DivisionMode)m_dw.NumberOfChannels);
			stsBarPanelMainState.Text = Ui19 + m_dw.IPAddress + ":" + m_dw.NetPort + " " + m_dw.DeviceTitle;
			// Polling starts after the tiles have their channels, so RefreshLiveUI finds
			// RealChannelIDs to match.
			StartAutoScanChannels();
		}

		/// <summary>
		/// Stops the poll thread first so it no longer uses m_dw while it is cleared. With nothing
		/// logged in, it still closes the tiles and clears the status.
		/// </summary>
		private void LogoutDvr()
		{
			EndAutoScanChannels();
			dm1.AllClose();
			if (m_dw != null)
			{
				m_dw.DoLogout();
				m_dw.ClearWork();
				m_dw = null;
				tnLoginDvr.Nodes.Clear();
				tnLoginDvr = null;
			}
			stsBarPanelMainState.Text = "";
			bLoginFlag = false;
		}

		/// <summary>
		/// Sets dm1's layout and fills its tiles with the logged-in recorder's channels in order.
		/// </summary>
		private void SetDivision(DivisionMode dmMode)
		{
			// dm1 tiles are indexed from 1. Tile i gets channel node i-1 when one exists; for
			// example, layout 16 with a 9-channel recorder fills tiles 1 to 9. AllRun then starts
			// them.
			dm1.DivisionMode = dmMode;
			for (int i = 1; i <= dm1.Channels.Count; i++)
			{
				DivisionMonitor.Channel ch = dm1.Channels[i];
				// Each tile's text control gets ctxChannel, so ContextChannel can find the tile
				// from the menu's SourceControl.
				ch.TextControl.ContextMenu = ctxChannel;
				if (tnLoginDvr != null && i <= tnLoginDvr.Nodes.Count)
				{
					ch.Uri = (Uri)tnLoginDvr.Nodes[i - 1].Tag;
					ch.RealChannelID = i;
					ch.ChannelTitle = m_dw.ChannelTitles[i - 1];
				}
			}
			dm1.AllRun();
		}

		private void StartAutoScanChannels()
		{
			// Stops any earlier poll thread first, so at most one runs.
			EndAutoScanChannels();
			// The thread captures its own work object and credentials, which stay valid after m_dw
			// and tnLoginDvr are cleared.
			IDvrWorkOrg dw = m_dw;
			DataRow row = (DataRow)tnLoginDvr.Tag;
			tAutoScanChannels = new Thread(() => AutoScanChannelsThread(dw, row["DVR_USER"].ToString(), row["DVR_PWD"].ToString()));
			tAutoScanChannels.IsBackground = true;
			tAutoScanChannels.Name = "AutoScanChannelsThread";
			tAutoScanChannels.Start();
		}

		private void EndAutoScanChannels()
		{
			// Interrupt makes the thread's Sleep throw ThreadInterruptedException, which ends the
			// loop. If the thread is inside a network call, this happens at its next blocking
			// wait. Join waits until the thread has finished.
			if (tAutoScanChannels != null && tAutoScanChannels.IsAlive)
			{
				tAutoScanChannels.Interrupt();
				tAutoScanChannels.Join();
			}
		}

		/// <summary>
		/// Asks the recorder for its channels' state every second and shows it; when it does not
		/// answer, says so and logs in again.
		/// </summary>
		private void AutoScanChannelsThread(IDvrWorkOrg dw, string strUser, string strPassword)
		{
			string strReturnValue;
			try
			{
				while (true)
				{
					// The sleep comes before each query, so each round takes one second plus the
					// query's time.
					Thread.Sleep(1000);
					if (dw.GetChannelsState(out strReturnValue))
					{
						// BeginInvoke does not wait for the UI thread. Invoke could block forever
						// while the UI thread sits in EndAutoScanChannels' Join.
						this.BeginInvoke(new UpdateUIInvoker(RefreshLiveUI), new object[] { strReturnValue });
					}
					else
					{
						this.BeginInvoke(new UpdateTimedOutUIInvoker(RefreshTimedOutUI), new object[] { dw.IPAddress });
						// The login result is not checked; the next round queries again either
						// way.
						dw.DoLogin(strUser, strPassword);
					}
				}
			}
			catch (ThreadInterruptedException)
			{
			}
			catch (InvalidOperationException)
			{
				// The window is gone.
			}
		}

		/// <summary>
		/// Runs the tiles of open channels and pauses those of closed ones.
		/// </summary>
		private void RefreshLiveUI(string strReturnValue)
		{
			// Runs on the UI thread. It is skipped if a logout happened after the poll was queued.
			if (m_dw == null) return;

			bool[] abChannelsState = m_dw.ChannelsState;
			foreach (DivisionMonitor.Channel ch in dm1.Channels)
			{
				// Tiles with no channel (RealChannelID 0) or an id beyond the state array are left
				// as they are. For example, with state [true, false], the tile with id 1 runs and
				// the tile with id 2 pauses.
				if (ch.RealChannelID >= 1 && ch.RealChannelID <= abChannelsState.Length)
				{
					if (abChannelsState[ch.RealChannelID - 1])
					{
						ch.Run();
					}
					else
					{
						ch.Pause();
					}
				}
			}
			// An answer clears the timed-out message left by RefreshTimedOutUI.
			stsBarPanelDesc.Text = "";
		}

		private void RefreshTimedOutUI(string strSourceIP)
		{
			// Shows the message followed by the address of the recorder that did not answer.
			stsBarPanelDesc.Text = MsgonGetChannelsState + strSourceIP;
		}

		#endregion

		#region Toolbar, tiles and tree

		private void tbMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Layout and web site buttons work without a login; every later branch needs m_dw.
			if (e.Button.Tag is DivisionMode)
			{
				SetDivision((DivisionMode)e.Button.Tag);
			}
			else if (e.Button == tbtmWebSite)
			{
				try
				{
					// Mono does not shell-execute an address; xdg-open hands it to the desktop's browser.
					if (Environment.OSVersion.Platform == PlatformID.Unix)
						System.Diagnostics.Process.Start("xdg-open", strLinkWebSite);
					else
						System.Diagnostics.Process.Start(strLinkWebSite);
				}
				catch (System.ComponentModel.Win32Exception ex)
				{
					ShowMessage(strLinkWebSite + ": " + ex.Message);
				}
			}
			else if (m_dw == null)
			{
				ShowMessage(MsgTabWorkSelect);
			}
			else if (e.Button == tbtmFullScreen)
			{
				ShowFullScreen(null);
			}
			else if (e.Button == tbtmBackup)
			{
				// frmBackup opens modeless and owned by this window, so it stays above it;
				// frmTISetting below opens modal.
				fBackup = new frmBackup(m_dw, 0, m_WepProxy, m_dw.ChannelTitles);
				fBackup.Show(this);
			}
			else if (e.Button == tbtmTextSetup)
			{
				fTISetting = new frmTISetting(m_dw);
				fTISetting.ShowDialog(this);
			}
		}

		/// <summary>
		/// Full screen of one tile's channel, or of dm1's whole layout when ch is null.
		/// </summary>
		private void ShowFullScreen(DivisionMonitor.Channel ch)
		{
			// Builds the Uris in channel order from the channel nodes under the logged-in
			// recorder.
			Uri[] aUris = new Uri[tnLoginDvr.Nodes.Count];
			for (int i = 0; i < aUris.Length; i++)
			{
				aUris[i] = (Uri)tnLoginDvr.Nodes[i].Tag;
			}
			DataView dvDivisionSet = new DataView(ds.DIVISION_SET);
			// Single quotes are doubled for the filter expression; for example, the user a'b gives
			// USER_ID = 'a''b'.
			dvDivisionSet.RowFilter = "USER_ID = '" + msUSER_ID.Replace("'", "''") + "'";
			DataRow row = (DataRow)tnLoginDvr.Tag;

			frmFullScreen fFullScreen = new frmFullScreen(m_dw);
			fFullScreen.Owner = this;
			fFullScreen.SetDataSource(aUris, m_dw.ChannelTitles, dvDivisionSet, row["DVR_USER"].ToString(), row["DVR_PWD"].ToString());
			if (ch == null)
			{
				fFullScreen.Display(dm1.DivisionMode, dm1.Channels.AllUri, dm1.Channels.AllRealChannelID);
			}
			else
			{
				fFullScreen.Display(ch.Uri, ch.ChannelNO, ch.RealChannelID);
			}
			fFullScreen.Show();
		}

		/// <summary>
		/// The tile whose menu is open.
		/// </summary>
		private DivisionMonitor.Channel ContextChannel()
		{
			// The tile number comes from the Tag of the control whose menu was opened; it is cast
			// to int.
			return dm1.Channels[(int)ctxChannel.SourceControl.Tag];
		}

		private void miFull_Click(object sender, System.EventArgs e)
		{
			// Tiles with no channel assigned do not open full screen.
			if (ContextChannel().Uri != null)
			{
				ShowFullScreen(ContextChannel());
			}
		}

		private void miCapture_Click(object sender, System.EventArgs e)
		{
			CaptureChannel(ContextChannel());
		}

		/// <summary>
		/// Opens the tile's last image, with its record time, title and header, in frmCaptureViewer.
		/// </summary>
		internal void CaptureChannel(DivisionMonitor.Channel ch)
		{
			// Nothing opens when the tile has no image yet or nobody is logged in.
			Image img = ch.GetLastImageClone();
			if (img != null && m_dw != null)
			{
				fCViewer = new frmCaptureViewer(img, ch.ImageRecordTime, ch.ChannelTitle, ch.JPEGHeader, 0, m_dw.NPterm);
				fCViewer.Show(this);
			}
		}

		/// <summary>
		/// A channel node is dragged onto a tile of dm1, which shows it there.
		/// </summary>
		private void tvStorage_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			// Only channel nodes can be dragged, since only their Tags hold a Uri; recorder nodes
			// hold a DataRow.
			if (((TreeNode)e.Item).Tag is Uri)
			{
				// DoDragDrop does not return until the drop is finished or cancelled.
				tvStorage.DoDragDrop(e.Item, DragDropEffects.Copy | DragDropEffects.Move);
			}
		}

		#endregion

		#region Alarms and state

		private void dm1_WorkStateRecChanged(object sender, DivisionMonitor.WorkStateRecChangedEventArgs e)
		{
			// Shows a popup both when recording starts and when it stops.
			ShowPopup((e.NewRecWorkState == ImgRecordState.Recording ? MsgtbmainRecord : MsgtbmainStopRecord) + ChannelName(e.SenderChannel));
		}

		private void dm1_WorkStateNotifyIconMotionAlarmChanged(object sender, DivisionMonitor.WorkStateNotifyIconMotionAlarmChangedEventArgs e)
		{
			// Only the start of a motion alarm shows a popup; its end shows none.
			if (e.NewMotionAlarmWorkState == ImgMotionAlarmState.Motioning)
			{
				ShowPopup(Ui17 + ChannelName(e.SenderChannel));
			}
		}

		private void dm1_WorkStateNotifyIconSensorAlarmChanged(object sender, DivisionMonitor.WorkStateNotifyIconSensorAlarmChangedEventArgs e)
		{
			if (e.NewSensorAlarmWorkState == ImgSensorAlarmState.SensorAlarming)
			{
				ShowPopup(Ui18 + ChannelName(e.SenderChannel));
			}
		}

		private void dm1_WorkStateDiskFullChanged(object sender, DivisionMonitor.WorkStateDiskFullChangedEventArgs e)
		{
			// Only the change to disk full shows a popup.
			if (e.NewDiskFullWorkState == ImgDiskFullState.DiskFulled)
			{
				ShowPopup(MsgDiskFull);
			}
		}

		private static string ChannelName(DivisionMonitor.Channel ch)
		{
			// For example, channel 3 titled "Gate" gives "3:Gate".
			return ch.RealChannelID + ":" + ch.ChannelTitle;
		}

		/// <summary>
		/// dm1 raises its events on the channels' threads; the popup window is made on the UI
		/// thread.
		/// </summary>
		private void ShowPopup(string strMessage)
		{
			this.BeginInvoke(new PIDelegate(AddPopup), new object[] { strMessage });
		}

		private void AddPopup(object data)
		{
			// Double-clicking the popup calls Popup_DoubleClick, which brings this window to the
			// front.
			popupMessageHandler.AddMessage((string)data, this, new PIDelegate(Popup_DoubleClick), null);
		}

		private void Popup_DoubleClick(object data)
		{
			this.Activate();
		}

		#endregion
	}
}
