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
		/// 32*1024*1024 is 33,554,432 bytes (32 MiB). It is computed in int before widening to
		/// long. A product past int range, such as 4096*1024*1024, would be a compile-time overflow
		/// unless one factor is made long.
		/// </summary>
		private const long MIN_LIMIT_MEMORY = 32*1024*1024;

		private System.Drawing.Rectangle dragBoxFromMouseDown;
		private System.Drawing.Point screenOffset;
		private TreeNode TreeNodeUnderMouseToDrag;

		private ScanNetDevices scaner;
		private GetRemoteNetDevice getDvrLive;
		private Thread tManuScanChannels;
		private Thread tAutoScanChannels;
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

		private dsSetting ds;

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
		/// <summary>
		/// This list is created at declaration, so it is never null once the form exists.
		/// </summary>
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


		private int miLeftTabWidth = 180;
		private int miFPScount = 0;
		private bool bFPSdecided = false;

		/// <summary>
		/// Builds the main window for the user who logged in through parentForm. The order matters:
		/// designer controls first, then link settings and strings, then monitor layout, then the
		/// browser reset and message pump.
		/// </summary>
		public frmMain(frmLogin parentForm, string strUserID)
		{

			// The proxy table is created before InitializeComponent and the DoEvents pump, so it
			// is never null for anything this constructor runs.
			proxyMap = new System.Collections.Hashtable();


			//
			// Windows Form 디자이너 지원에 필요합니다.
			//
			InitializeComponent();
			
			// Passing this.components puts the handler in the form's container.
			popupMessageHandler = new PopupMessageHandler(this.components);

			// This test is an exact, case-sensitive string comparison. Only "On" shows the
			// web-site button; null, "on" or any other value hides it. tbtmWebSite is used here,
			// so this must stay after InitializeComponent.
			if( AppConstant.GetShowLinkVisible == "On" )
			{
				tbtmWebSite.Visible = true;
			}
			else
			{
				tbtmWebSite.Visible = false;
			}

			// The tooltip and link are read even when the button is hidden, so showing it later
			// needs no reload of these values.
			tbtmWebSite.ToolTipText = AppConstant.GetShowLinkTooltip;
			strLinkWebSite = AppConstant.GetShowLinkWebSite;

			InitializeString();
			frmParent = parentForm;

		
			// No login has happened yet on this form.
			bLoginFlag=false;
			// Both monitors fill the same area, so only one may be visible at a time: dm1 is shown
			// first and dm2 stays hidden.
			dm1.Dock = System.Windows.Forms.DockStyle.Fill;
			dm2.Dock = System.Windows.Forms.DockStyle.Fill;
			dm1.Visible = true;
			dm2.Visible = false;
			
			// The user ID is kept as given. Null or empty is not rejected here.
			msUSER_ID = strUserID;

			// The same null object is passed by reference for all four optional Navigate arguments
			// (flags, target frame, post data and headers), leaving each at its default.
			object o = null;
		
			try
			{
				// Any exception from either navigation is swallowed, so the main window still
				// opens when the browser control cannot reach the page or fails to load. When both
				// calls succeed, the control is left on the blank page.
				axWebBrowser1.Navigate("http://www.google.com", ref o, ref o, ref o, ref o);
				axWebBrowser1.Navigate("about:blank", ref o, ref o, ref o, ref o);
			}
			catch{}

			// DoEvents runs every message already queued before the constructor returns. Handlers
			// can fire here, so anything they read must be assigned above this line.
			Application.DoEvents();
		}



		/// <summary>
		/// 사용 중인 모든 리소스를 정리합니다.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The container is disposed only on the explicit dispose path, not from the finalizer.
			// components may be null when the form has no container, hence the check.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base form is disposed last, on both paths, after the container it owns.
			base.Dispose( disposing );
		}
	}
}
