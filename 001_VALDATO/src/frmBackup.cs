using VALDATO.Setting;
using VALDATO.Class;
using System;
using System.Net;
using System.Globalization;
using System.Management;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using AviFile;
using Scripting;
using lordaTor;

namespace VALDATO
{
    public partial class frmBackup :Form
    {
        private System.Threading.Thread tBackupWork;
        private Thread tJpgBackupWork;
        /// <summary>
        /// Volatile makes a write on one thread visible to reads on another without taking
        /// syncRoot.
        /// </summary>
        private volatile bool bStopBackupWork;
        private volatile bool bJpgStopBackupWork;
        /// <summary>
        /// This is assigned once in the constructor. Being readonly keeps the lock object from
        /// being replaced while another thread holds it.
        /// </summary>
        private readonly object syncRoot;
        /// <summary>
        /// Both events start unsignaled. Each Set releases one waiting thread and then resets by
        /// itself. A Set made with no waiter stays pending for the next wait only, and repeated
        /// Sets do not add up.
        /// </summary>
        private AutoResetEvent CompleteEndBackupWork = new AutoResetEvent(false);
        private AutoResetEvent CompleteJpgEndBackupWork = new AutoResetEvent(false);        
        private string msLastBackupFile;
        private VALDATO.Class.IDvrWorkOrg m_dw;
        private System.Windows.Forms.PictureBox picWaiting;
        private OSVersion osv;
        private System.Windows.Forms.TextBox txtAviPath;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button butBrowse;
        private System.Windows.Forms.NumericUpDown numMaxSize;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button butStopPlay;
        private System.Windows.Forms.Button butStartPlay;
        private System.Windows.Forms.Button butStartBackup;
        private System.Windows.Forms.NumericUpDown numFrameRate;
        private System.Windows.Forms.Button butStopBackup;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TabPage tpBackup;
        private System.Windows.Forms.TabPage tpEdit;
        private GroupBox groupBox3;
        private StatusBar statusBar1;
        private StatusBarPanel statusBarPanel1;
        private StatusBarPanel statusBarPanel2;
        private StatusBarPanel statusBarPanel3;
        private StatusBarPanel statusBarPanel4;
        private ComboBox cboFrameSize;
        private CheckBox chkMarkRecTime;
        private Label label9;
        private GroupBox gbBackupSettings;
        private GroupBox gbPlayOptions;
        private Button butReward;
        private Button butForward;
        private GroupBox gbPlayMonitor;
        private DivisionMonitor dm1;
        private ImageList imglTools;
        private ToolTip toolTip1;
        private Button butPause;
        private Label label10;
        private Button butBrowse2;
        private Button btnOpenEditFile;
        private Panel pnlEditor;
        private TextBox txtEditAviFile;
        private Label label11;
        private NumericUpDown numEditFrameRate;
        private Label label12;
        private PictureBox picPreview;
        private GroupBox groupBox2;
        private Label lblFrameIndex;
        private Button butPlayPreview;
        private Button butStopPreview;
        private GroupBox gbChangeFrameRate;
        private Panel pnlOpen;
        private EditableVideoStream editableStream;
        private Button butCancelEdit;
        private Button butSaveEditFile;
        private ProgressBar progressBar1;
        private Label label15;
        private Label lblTotalFrames;
        private Label Lable16;
        private Label lblCurFrame;
        private Label lblTimeSpan;
        private DateTimePicker dtPicker2;
        private DateTimePicker dtPicker1;
        private Button butClose1;
        private ComboBox cboSelChannel;
        private Label label13;
        private Label label16;
        private NumericUpDown numMaxFrame;
        private Label lblMax1;
        private Label lblMax2;
        private Label lblMb1;
        private Panel panel1;
        private TabPage tpBackupJPG;
        private Panel panel2;
        private GroupBox groupBox4;
        private Label label4;
        private Label label5;
        private Label label14;
        private Button butJpgBrowse;
        private Label label21;
        private TextBox txtJpgPath;
        private Label label22;
        private DateTimePicker JpgdtPicker2;
        private DateTimePicker JpgdtPicker1;
        private ComboBox cboJpgSelChannel;
        private Label label23;
        private Label label24;
        private Label label25;
        private ComboBox cboJpgFrameSize;
        private NumericUpDown numJpgMaxFrame;
        private Button butCloseJpg;
        private Button butJpgPause;
        private Button butJpgForward;
        private Button butJpgReward;
        private Button butJpgStartPlay;
        private Button butJpgStopPlay;
        private Button butStartBackupJpg;
        private Button butStopBackupJpg;
        private CheckBox chkMarkChTitle;
        private CheckBox chkJpgMarkChTitle;
        private CheckBox chkAviTextOverlay;
        private CheckBox chkJpgTextOverlay;
        private CheckBox chkJpgMarkRecTime;        
        private DivisionMonitor dm2;
        private TabControl tabBackup;
        private GroupBox gbJpgPlayMonitor;
        private StatusBar statusBar2;
        private StatusBarPanel statusBarPanel5;
        private StatusBarPanel statusBarPanel6;
        private StatusBarPanel statusBarPanel7;
        private StatusBarPanel statusBarPanel8;
        private GroupBox gbJpgPlayOptions;
        private GroupBox gbJpgBackupSettings;
        /// <summary>
        /// Field initializers run before the constructor body. This COM object is therefore created
        /// with every form instance, even when no file work follows.
        /// </summary>
        private Scripting.FileSystemObject fso = new Scripting.FileSystemObjectClass();
        private AviFile.AviManager aviManager = null;
        private AviFile.VideoStream aviStream = null;
        private string[] m_ChannelTitle;
        private AviPlayer player;
        private System.ComponentModel.IContainer components;
        private System.Resources.ResourceManager rm;
        private System.Globalization.CultureInfo ci;
        private System.String MsgClosing;
        private System.String MsgReachSizeWork1;
        private System.String MsgJpgReachSizeWork1;
        private System.String MsgReachSizeWork2;
        private System.String MsgReachSizeWork3;
        private System.String MsgJpgReachSizeWork2;
        private System.String MsgShowErrorMsg1;
        private System.String MsgShowErrorMsg2;
        private System.String MsgSetDvrWorkUI1;
        private System.String MsgbutBrowse;
        private System.String MsgtabBackup1;
        private System.String MsgtabBackup2;
        private System.String MsgtabBackup3;
        private System.String MsgtabBackup4;
        private System.String MsgbutStartPlay1;
        private System.String MsgbutJpgStartPlay1;
        private System.String MsgbutStartPlay2;
        private System.String MsgbutJpgStartPlay2;
        private System.String Msgdm1ConnectFail;
        private System.String Msgdm2ConnectFail;
        private System.String MsgbtnOpenEditFile;
        private System.String MsgbtnOpenEditFileErr;
        private System.String MsgbutSaveEditFile;
        private System.String Ui1;
        private System.String Ui2;
        private System.String Ui3;
        private System.String Ui4;
        private System.String Ui5;
        private System.String Ui6;
        private System.String Ui7;
        private System.String Ui8;
        private System.String Ui9;
        private System.String Ui10;
        private System.String Ui11;
        private System.String Ui12;
        private System.String Ui13;
        private System.String Ui14;
        private System.String Ui15;
        private System.String Ui16;
        private System.String Ui17;
        private System.String Ui18;
        private System.String Ui19;
        private System.String Ui20;
        private System.String Ui21;
        private System.String Ui22;
        private System.String Ui23;
        private System.String Ui24;
        private System.String Ui25;
        private System.String Ui26;
        private System.String Ui27;
        private System.String Ui28;
        private System.String Ui29;
        private System.String Ui30;
        private System.String Ui31;
        private System.String Ui32;
        private System.String Ui33;
        private System.String Ui34;
        private System.String Ui35;
        private System.String Ui36;
        private System.String Ui37;
        private System.String Ui38;
        private System.String Ui39;
        private System.String Ui40;
        private System.String Ui41;
        private System.String Ui42;
        private System.String Ui43;
        private System.String Ui44;
        private System.String Ui45;
        private System.String Ui46;
        private System.String Ui47;
        private System.String Ui48;
        private System.String Ui49;
        private System.String Ui50;
        private System.String Ui51;
        private System.String Ui52;
        private System.String Ui53;
        private System.String Ui54;
        private System.String Ui55;
        private System.String Ui56;
        private System.String Ui57;
        private System.String Ui58;
        private System.String Ui59;
        private System.String Ui60;
        private System.String Ui61;
        private System.String Ui62;
        private System.String Ui63;
        private System.String Ui64;
        private System.String Ui65;
        private System.String Ui66;
        private System.String Ui67;
        private System.String Ui68;
        private System.String Ui69;
        private System.String Ui70;
        private System.String Ui71;
        private System.String Ui72;
        private System.String Ui73;
        private System.String Ui74;
        private System.String Ui75;
        private System.String Ui76;
        private System.String Ui77;
        private System.String Ui78;
        private System.String Ui79;
        private System.String Ui80;
        private System.String Ui81;
        private System.String Ui82;
        private System.String Ui83;
        private System.String Ui84;
        private System.String Ui85;
        private System.String Ui86;
        private System.String Ui87;
        private System.String Ui88;
        private System.String Ui89;
        private System.String Tip1;
        private System.String Tip2;
        private System.String Tip3;
        private System.String Tip4;
        private System.String Tip5;
        private System.String Tip6;
        private System.String Tip7;
        private System.String Tip8;
        private System.String Tip9;
        private System.String Tip10;
        private System.String Tip11;
        private System.String Tip12;
        private System.String Tip13;
        private System.String Tip14;
        private System.String Tip15;
        private System.String Tip16;
        private System.String Tip17;
        private System.String Tip18;
        private System.String Tip19;
        private System.String Tip20;
        private System.Net.WebProxy m_WebProxy = null;
        /// <summary>
        /// This holds the local time when the form object is built, taken before the constructor
        /// body runs.
        /// </summary>
        private DateTime dtStartPlay = System.DateTime.Now;

        /// <summary>
        /// DisplayNPterm sets the date order and record-data display for both monitors. dw.NPterm
        /// sets the first frame-size choice.
        /// </summary>
        public frmBackup(VALDATO.Class.IDvrWorkOrg dw, short DisplayNPterm, System.Net.WebProxy wp, string[] tmpChTitle)
        {
            // label13, dm1, dm2, the date pickers and the combo boxes are all used below. This
            // call must run before any of that code.
            InitializeComponent();
            // The Ui strings read just below are fields without initializers. They stay null
            // unless they are set before this call returns.
            InitializeString();
            m_WebProxy = wp;
            m_ChannelTitle = tmpChTitle;

            // Only zero selects month-first dates and DisplayRecordData 0. Any other value, not
            // just 1, selects day-first dates and DisplayRecordData 1. The video and picture tabs
            // are always set alike.
            if (DisplayNPterm == 0)
            {
                label13.Text = Ui75;
                label23.Text = Ui75;
                dtPicker1.CustomFormat = "MM/dd/yyyy";
                JpgdtPicker1.CustomFormat = "MM/dd/yyyy";
                dm1.DisplayRecordData = 0;
                dm2.DisplayRecordData = 0;
            }else{
                label13.Text = Ui76;
                label23.Text = Ui76;
                dtPicker1.CustomFormat = "dd/MM/yyyy";
                JpgdtPicker1.CustomFormat = "dd/MM/yyyy";
                dm1.DisplayRecordData = 1;
                dm2.DisplayRecordData = 1;
            }
            // Only the first entry depends on dw.NPterm: 720 x 480 when it is true, 720 x 576 when
            // it is false. The other four sizes are the same in both cases. Both combo boxes
            // always get the same list in the same order, so the video and picture tabs offer
            // matching sizes.
            if(dw.NPterm){
                cboFrameSize.Items.Clear();
                cboFrameSize.Items.AddRange(new object[]{"720 x 480", "160 x 120", "320 x 240", "640 x 480", "800 x 600"});
                cboJpgFrameSize.Items.Clear();
                cboJpgFrameSize.Items.AddRange(new object[]{"720 x 480", "160 x 120", "320 x 240", "640 x 480", "800 x 600"});
            }else{
                cboFrameSize.Items.Clear();
                cboFrameSize.Items.AddRange(new object[]{"720 x 576", "160 x 120", "320 x 240", "640 x 480", "800 x 600"});
                cboJpgFrameSize.Items.Clear();
                cboJpgFrameSize.Items.AddRange(new object[]{"720 x 576", "160 x 120", "320 x 240", "640 x 480", "800 x 600"});
            }                        

            // Both stop flags start true, so neither backup counts as running until one is
            // started.
            this.syncRoot = new object();
            this.bStopBackupWork = true;
            this.bJpgStopBackupWork = true;
            this.msLastBackupFile = "";
            this.m_dw = dw;
            osv = new OSVersion();
            // This is set after InitializeComponent, so it overrides any border style assigned
            // there.
            this.FormBorderStyle = FormBorderStyle.Sizable;
        }

        /// <summary>
        /// components is disposed only when disposing is true. base.Dispose runs on both paths.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing ){
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
    }
}
