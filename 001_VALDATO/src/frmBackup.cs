/*
 * Backs up recorder playback in two ways and re-times AVI files. On the AVI tab, dm1 plays one
 * channel from a chosen date and time, and a background thread samples its tile at a chosen rate
 * into AVI files that are split at a size or frame limit. On the JPEG tab, dm2 plays the same way
 * and a second thread saves each new picture as a numbered JPEG file. The edit tab opens an AVI
 * file, previews it through a player that reports frame indexes into a label, and writes a copy at
 * a new frame rate. The UI thread and each worker share a volatile stop flag and an auto-reset
 * event: stopping sets the flag, then blocks until the worker's finally block signals that its
 * file is closed. Workers reach controls only through Post, and stopping a monitor's playback
 * first stops its backup.
 */
using VALDATO.Setting;
using VALDATO.Class;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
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
        /// <summary>
        /// Thread running BackupWork; butStartBackup_Click makes a new one for each backup.
        /// </summary>
        private System.Threading.Thread tBackupWork;
        private Thread tJpgBackupWork;
        /// <summary>
        /// True while no AVI backup runs. The UI clears it to start a backup and sets it to ask the
        /// thread to end; the thread also sets it in its finally block, so it is true again after
        /// an error. Volatile so that the worker's loop sees the UI thread's write.
        /// </summary>
        private volatile bool bStopBackupWork;
        /// <summary>
        /// Same rule as bStopBackupWork, for the JPEG backup thread.
        /// </summary>
        private volatile bool bJpgStopBackupWork;
        private readonly object syncRoot;
        /// <summary>
        /// Set by BackupWork once its file is closed and its status posted. StopBackup(false) waits
        /// on it, and butStartBackup_Click resets it before each new thread so that an old signal
        /// is not taken.
        /// </summary>
        private AutoResetEvent CompleteEndBackupWork = new AutoResetEvent(false);
        /// <summary>
        /// JPEG counterpart of CompleteEndBackupWork, set by JpgBackupWork and awaited by
        /// StopBackup(true).
        /// </summary>
        private AutoResetEvent CompleteJpgEndBackupWork = new AutoResetEvent(false);        
        /// <summary>
        /// Path of the AVI file that BackupWork opened last. The worker thread writes it and the UI
        /// thread reads it; the edit tab offers it when its file box is empty.
        /// </summary>
        private string msLastBackupFile;
        /// <summary>
        /// Recorder connection used for the channel count, search, playback commands and the tile's
        /// stream address.
        /// </summary>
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
        /// <summary>
        /// Monitor of the AVI tab; its tile 1 is the picture source for BackupWork.
        /// </summary>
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
        /// <summary>
        /// Stream of the opened edit file. It is null while no file is open, and the preview, save
        /// and frame-index handlers test for that first.
        /// </summary>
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
        /// <summary>
        /// Monitor of the JPEG tab; its tile 1 is the picture source for JpgBackupWork.
        /// </summary>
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
        /// File system object that FreeSpace uses to read the free space of a folder's drive.
        /// </summary>
        private Scripting.FileSystemObject fso = new Scripting.FileSystemObjectClass();
        /// <summary>
        /// The opened edit file and its video stream. btnOpenEditFile_Click sets both, and
        /// CancelEdit closes the manager and clears them.
        /// </summary>
        private AviFile.AviManager aviManager = null;
        private AviFile.VideoStream aviStream = null;
        /// <summary>
        /// Channel titles indexed from 0, so the title of channel n is at n - 1.
        /// </summary>
        private string[] m_ChannelTitle;
        /// <summary>
        /// Preview player of the edit tab. Each play makes a new one, and CancelEdit stops and
        /// drops it.
        /// </summary>
        private AviPlayer player;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The resource set and culture used for every text. ci is also used to parse typed numbers
        /// and to format sizes.
        /// </summary>
        private System.Resources.ResourceManager rm;
        private System.Globalization.CultureInfo ci;
        /// <summary>
        /// Localized messages read in InitializeString. Several are prefixes to which the code
        /// appends a file name, a frame count or error text.
        /// </summary>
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
        /// <summary>
        /// Localized captions. InitializeString loads Ui1 to Ui47, Ui75 and Ui76, and assigns most
        /// of the first ones directly to controls.
        /// </summary>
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
        /// <summary>
        /// Tooltip texts; InitializeString loads Tip1 to Tip9 and gives each to the matching
        /// control on both backup tabs.
        /// </summary>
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
        /// <summary>
        /// Proxy that frmBackup_Load hands to both monitors.
        /// </summary>
        private System.Net.WebProxy m_WebProxy = null;
        /// <summary>
        /// Start of the last playback request. It seeds all four date pickers at load, and
        /// StartPlay rebuilds it from a date picker and a time picker.
        /// </summary>
        private DateTime dtStartPlay = System.DateTime.Now;

        /// <summary>
        /// Builds the controls and texts, then applies the date order and the recorder's frame
        /// sizes. DisplayNPterm 0 gives month-first dates and any other value gives day-first.
        /// dw.NPterm chooses 720 x 480 or 720 x 576 as the first frame size, which frmBackup_Load
        /// selects. tmpChTitle needs a title for every channel, because StartPlay indexes it by
        /// channel number minus 1.
        /// </summary>
        public frmBackup(VALDATO.Class.IDvrWorkOrg dw, short DisplayNPterm, System.Net.WebProxy wp, string[] tmpChTitle)
        {
            // InitializeString writes captions into the controls, so the controls must exist
            // first.
            InitializeComponent();
            InitializeString();
            m_WebProxy = wp;
            m_ChannelTitle = tmpChTitle;

            // One choice sets the caption, the picker format and the monitors' record-data display
            // on both tabs together.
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
            // ParseFrameSize reads these items as width x height, so every item must keep the "W x
            // H" form.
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

            this.syncRoot = new object();
            // Both flags start true: no backup runs until a start handler clears one.
            this.bStopBackupWork = true;
            this.bJpgStopBackupWork = true;
            // An empty path means entering the edit tab leaves its file box empty.
            this.msLastBackupFile = "";
            this.m_dw = dw;
            osv = new OSVersion();
            this.FormBorderStyle = FormBorderStyle.Sizable;
        }

        /// <summary>
        /// Disposes the designer's components container. The edit tab's AVI manager is closed by
        /// CancelEdit during Closing, not here.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing ){
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
            #region String

        /// <summary>
        /// The form's texts, messages and tooltips from the VALDATO.Viewer resources for the
        /// current thread culture. The constructor reads the date-order captions Ui75 and Ui76.
        /// </summary>
        private void InitializeString()
        {
            // The base name VALDATO.Viewer names a resource set in this assembly; GetString
            // returns null for a key that the set lacks.
            rm = new System.Resources.ResourceManager("VALDATO.Viewer", System.Reflection.Assembly.GetExecutingAssembly());
            ci = Thread.CurrentThread.CurrentCulture;

            MsgClosing = rm.GetString("frmBackupMsgClosing", ci);
            MsgReachSizeWork1 = rm.GetString("frmBackupMsgReachSizeWork1", ci);
            MsgReachSizeWork2 = rm.GetString("frmBackupMsgReachSizeWork2", ci);
            MsgReachSizeWork3 = rm.GetString("frmBackupMsgReachSizeWork3", ci);
            MsgJpgReachSizeWork1 = rm.GetString("frmBackupMsgJpgReachSizeWork1", ci);
            MsgJpgReachSizeWork2 = rm.GetString("frmBackupMsgJpgReachSizeWork2", ci);
            MsgShowErrorMsg1 = rm.GetString("frmBackupMsgShowErrorMsg1", ci);
            MsgShowErrorMsg2 = rm.GetString("frmBackupMsgShowErrorMsg2", ci);
            MsgbutBrowse = rm.GetString("frmBackupMsgbutBrowse", ci);
            MsgtabBackup1 = rm.GetString("frmBackupMsgtabBackup1", ci);
            MsgtabBackup2 = rm.GetString("frmBackupMsgtabBackup2", ci);
            MsgbutStartPlay1 = rm.GetString("frmBackupMsgbutStartPlay1", ci);
            MsgbutStartPlay2 = rm.GetString("frmBackupMsgbutStartPlay2", ci);
            MsgbutJpgStartPlay1 = rm.GetString("frmBackupMsgbutJpgStartPlay1", ci);
            MsgbutJpgStartPlay2 = rm.GetString("frmBackupMsgbutJpgStartPlay2", ci);
            Msgdm1ConnectFail = rm.GetString("frmBackupMsgdm1ConnectFail", ci);
            Msgdm2ConnectFail = rm.GetString("frmBackupMsgdm2ConnectFail", ci);
            MsgbtnOpenEditFile = rm.GetString("frmBackupMsgbtnOpenEditFile", ci);
            MsgbtnOpenEditFileErr = rm.GetString("frmBackupMsgbtnOpenEditFileErr", ci);
            MsgbutSaveEditFile = rm.GetString("frmBackupMsgbutSaveEditFile", ci);

            // Where a text serves both tabs, a chained assignment gives it to the AVI and the JPEG
            // control together.
            Ui1 = rm.GetString("frmBackupUi1", ci); this.Text = Ui1;
            Ui2 = rm.GetString("frmBackupUi2", ci); tpBackup.Text = Ui2;
            Ui3 = rm.GetString("frmBackupUi3", ci); tpEdit.Text = Ui3;
            Ui4 = rm.GetString("frmBackupUi4", ci); tpBackupJPG.Text = Ui4;
            Ui5 = rm.GetString("frmBackupUi5", ci); gbBackupSettings.Text = gbJpgBackupSettings.Text = Ui5;
            Ui6 = rm.GetString("frmBackupUi6", ci); gbPlayOptions.Text = gbJpgPlayOptions.Text = Ui6;
            Ui7 = rm.GetString("frmBackupUi7", ci); gbPlayMonitor.Text = gbJpgPlayMonitor.Text = Ui7;
            Ui8 = rm.GetString("frmBackupUi8", ci); label3.Text = label10.Text = Ui8;
            Ui9 = rm.GetString("frmBackupUi9", ci); label21.Text = Ui9;
            Ui10 = rm.GetString("frmBackupUi10", ci); butBrowse.Text = butBrowse2.Text = butJpgBrowse.Text = Ui10;
            Ui11 = rm.GetString("frmBackupUi11", ci); label6.Text = label11.Text = Ui11;
            Ui12 = rm.GetString("frmBackupUi12", ci); label7.Text = label12.Text = Ui12;
            Ui13 = rm.GetString("frmBackupUi13", ci); lblMax1.Text = Ui13;
            Ui14 = rm.GetString("frmBackupUi14", ci); lblMb1.Text = Ui14;
            Ui15 = rm.GetString("frmBackupUi15", ci); lblMax2.Text = label4.Text = Ui15;
            Ui16 = rm.GetString("frmBackupUi16", ci); label8.Text = label14.Text = Ui16;
            Ui17 = rm.GetString("frmBackupUi17", ci); label9.Text = label5.Text = Ui17;
            Ui18 = rm.GetString("frmBackupUi18", ci); chkMarkRecTime.Text = chkJpgMarkRecTime.Text = Ui18;
            Ui19 = rm.GetString("frmBackupUi19", ci); chkMarkChTitle.Text = chkJpgMarkChTitle.Text = Ui19;
            Ui20 = rm.GetString("frmBackupUi20", ci); chkAviTextOverlay.Text = chkJpgTextOverlay.Text = Ui20;
            Ui21 = rm.GetString("frmBackupUi21", ci); label1.Text = label25.Text = Ui21;
            Ui22 = rm.GetString("frmBackupUi22", ci); label16.Text = label22.Text = Ui22;
            Ui23 = rm.GetString("frmBackupUi23", ci); label2.Text = label24.Text = Ui23;
            Ui24 = rm.GetString("frmBackupUi24", ci); butStartBackup.Text = butStartBackupJpg.Text = Ui24;
            Ui25 = rm.GetString("frmBackupUi25", ci); butStopBackup.Text = butStopBackupJpg.Text = Ui25;
            Ui26 = rm.GetString("frmBackupUi26", ci); butClose1.Text = butCloseJpg.Text = Ui26;
            Ui27 = rm.GetString("frmBackupUi27", ci); statusBarPanel2.Text = statusBarPanel6.Text = Ui27;
            Ui28 = rm.GetString("frmBackupUi28", ci); statusBarPanel3.Text = statusBarPanel7.Text = Ui28;
            Ui29 = rm.GetString("frmBackupUi29", ci); statusBarPanel4.Text = statusBarPanel8.Text = Ui29;
            Ui30 = rm.GetString("frmBackupUi30", ci); gbChangeFrameRate.Text = Ui30;
            Ui31 = rm.GetString("frmBackupUi31", ci); label15.Text = Ui31;
            Ui32 = rm.GetString("frmBackupUi32", ci); groupBox2.Text = Ui32;
            Ui33 = rm.GetString("frmBackupUi33", ci); butPlayPreview.Text = Ui33;
            Ui34 = rm.GetString("frmBackupUi34", ci); butStopPreview.Text = Ui34;
            Ui35 = rm.GetString("frmBackupUi35", ci); Lable16.Text = Ui35;
            Ui36 = rm.GetString("frmBackupUi36", ci); btnOpenEditFile.Text = Ui36;
            Ui37 = rm.GetString("frmBackupUi37", ci); butSaveEditFile.Text = Ui37;
            Ui38 = rm.GetString("frmBackupUi38", ci); butCancelEdit.Text = Ui38;
            // Ui39 to Ui47 are not put on a control here. They are the playing, paused and stopped
            // statuses, the backup and error prefixes, the KB unit, the range message and the file
            // filter used later.
            Ui39 = rm.GetString("frmBackupUi39", ci);
            Ui40 = rm.GetString("frmBackupUi40", ci);
            Ui41 = rm.GetString("frmBackupUi41", ci);
            Ui42 = rm.GetString("frmBackupUi42", ci);
            Ui43 = rm.GetString("frmBackupUi43", ci);
            Ui44 = rm.GetString("frmBackupUi44", ci);
            Ui45 = rm.GetString("frmBackupUi45", ci);
            Ui46 = rm.GetString("frmBackupUi46", ci);
            Ui47 = rm.GetString("frmBackupUi47", ci);
            Ui75 = rm.GetString("frmBackupUi75", ci);
            Ui76 = rm.GetString("frmBackupUi76", ci);

            // Each tooltip goes to the matching button on both the AVI and the JPEG tab.
            Tip1 = rm.GetString("frmBackupTip1", ci); toolTip1.SetToolTip(butStartPlay, Tip1); toolTip1.SetToolTip(butJpgStartPlay, Tip1);
            Tip2 = rm.GetString("frmBackupTip2", ci); toolTip1.SetToolTip(butPause, Tip2); toolTip1.SetToolTip(butJpgPause, Tip2);
            Tip3 = rm.GetString("frmBackupTip3", ci); toolTip1.SetToolTip(butStopPlay, Tip3); toolTip1.SetToolTip(butJpgStopPlay, Tip3);
            Tip4 = rm.GetString("frmBackupTip4", ci); toolTip1.SetToolTip(butReward, Tip4); toolTip1.SetToolTip(butJpgReward, Tip4);
            Tip5 = rm.GetString("frmBackupTip5", ci); toolTip1.SetToolTip(butForward, Tip5); toolTip1.SetToolTip(butJpgForward, Tip5);
            Tip6 = rm.GetString("frmBackupTip6", ci); statusBarPanel1.ToolTipText = statusBarPanel5.ToolTipText = Tip6;
            Tip7 = rm.GetString("frmBackupTip7", ci); statusBarPanel2.ToolTipText = statusBarPanel6.ToolTipText = Tip7;
            Tip8 = rm.GetString("frmBackupTip8", ci); statusBarPanel3.ToolTipText = statusBarPanel7.ToolTipText = Tip8;
            Tip9 = rm.GetString("frmBackupTip9", ci); statusBarPanel4.ToolTipText = statusBarPanel8.ToolTipText = Tip9;
        }
        #endregion

        #region Form

        /// <summary>
        /// Both monitors play one channel of the logged-in recorder in a single tile.
        /// </summary>
        private void frmBackup_Load(object sender, System.EventArgs e)
        {
            // Channels are listed as 1 to NumberOfChannels, so combo index i means channel i + 1
            // in StartPlay.
            for (int i = 1; i <= m_dw.NumberOfChannels; i++)
            {
                cboSelChannel.Items.Add(i.ToString());
                cboJpgSelChannel.Items.Add(i.ToString());
            }
            // Selecting index 0 needs at least one channel; on an empty list the assignment
            // throws.
            cboSelChannel.SelectedIndex = 0;
            cboJpgSelChannel.SelectedIndex = 0;
            cboFrameSize.SelectedIndex = 0;
            cboJpgFrameSize.SelectedIndex = 0;
            // All four pickers start at the time the form was created.
            dtPicker1.Value = dtPicker2.Value = JpgdtPicker1.Value = JpgdtPicker2.Value = dtStartPlay;
            foreach (DivisionMonitor dm in new DivisionMonitor[] { dm1, dm2 })
            {
                // Each monitor gets the recorder's code and multi-play support, the proxy, a
                // single tile, and dm_ConnectFail as its failure callback.
                dm.TargetMachineCode = m_dw.MachineCode;
                dm.SupportMultiPlay = m_dw.SupportMultiPlay;
                dm.WebProxy = m_WebProxy;
                dm.DivisionMode = DivisionMode.Division1;
                dm.AddOnConnectFail(new DivisionMonitor.ConnectFailCallBack(dm_ConnectFail));
            }
            // The editor stays disabled until a file opens, and the Stop buttons stay disabled
            // until a backup starts.
            pnlEditor.Enabled = false;
            butStopBackup.Enabled = butStopBackupJpg.Enabled = false;
            // A tile gets no more images a second than this, so a higher backup rate would play fast.
            numFrameRate.Maximum = AppConstant.MaxBackupFramePerSecond;
            // Mono draws no text in a right-aligned NumericUpDown, nor in a label lower than its font.
            foreach (NumericUpDown num in new NumericUpDown[] { numFrameRate, numMaxSize, numMaxFrame, numEditFrameRate, numJpgMaxFrame })
            {
                num.TextAlign = HorizontalAlignment.Left;
            }
            lblTimeSpan.Height = lblTimeSpan.PreferredHeight;
        }

        /// <summary>
        /// A running backup is stopped first, once the user agrees; then playback stops and an
        /// opened AVI file is closed.
        /// </summary>
        private void frmBackup_Closing(object sender, CancelEventArgs e)
        {
            // A false flag means that a backup thread is still running.
            if (!bStopBackupWork || !bJpgStopBackupWork)
            {
                if (MessageBox.Show(this, MsgClosing, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
                // Each StopBackup blocks until its thread has closed its file, so the file is
                // complete before the monitors stop. A backup that is not running returns at once.
                StopBackup(false);
                StopBackup(true);
            }
            // StopPlay returns at once for a monitor that is not playing, so both calls are
            // harmless on a form that never played.
            StopPlay(dm1, statusBarPanel1);
            StopPlay(dm2, statusBarPanel5);
            CancelEdit();
        }

        private void butClose1_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void butCloseJpg_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A running backup keeps its tab. The recorder plays back for one tab at a time, so the
        /// tabs left stop their playback; leaving the edit tab closes its file.
        /// </summary>
        private void tabBackup_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Setting SelectedTab back raises this handler again with the backup tab selected, and
            // that call leaves that tab's playback running.
            if (!bStopBackupWork && tabBackup.SelectedTab != tpBackup)
            {
                MessageBox.Show(this, MsgtabBackup1, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tabBackup.SelectedTab = tpBackup;
                return;
            }
            if (!bJpgStopBackupWork && tabBackup.SelectedTab != tpBackupJPG)
            {
                MessageBox.Show(this, MsgtabBackup2, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tabBackup.SelectedTab = tpBackupJPG;
                return;
            }
            // A tab that is not selected loses its playback, and leaving the edit tab closes its
            // file.
            if (tabBackup.SelectedTab != tpBackup)
            {
                StopPlay(dm1, statusBarPanel1);
            }
            if (tabBackup.SelectedTab != tpBackupJPG)
            {
                StopPlay(dm2, statusBarPanel5);
            }
            if (tabBackup.SelectedTab != tpEdit)
            {
                CancelEdit();
            }
            else if (txtEditAviFile.Text == "")
            {
                txtEditAviFile.Text = msLastBackupFile;
            }
        }

        /// <summary>
        /// Typed text outside the control's range, or no number, is refused with a message and
        /// replaced by the nearest allowed value. While typing, an empty box passes. An accepted
        /// number becomes the control's Value, which Mono does not always take from the text.
        /// </summary>
        private bool CheckRange(NumericUpDown num, bool leaving)
        {
            decimal value;
            // Parsed with the UI culture, so the decimal separator follows the user's settings.
            bool isNumber = decimal.TryParse(num.Text, NumberStyles.Number, ci, out value);
            // While typing (leaving false), a box cleared to retype passes without a message; on
            // leaving, an empty box is refused.
            if ((isNumber && value >= num.Minimum && value <= num.Maximum) || (!leaving && num.Text.Trim() == ""))
            {
                if (isNumber) num.Value = value;
                return true;
            }
            MessageBox.Show(this, string.Format(Ui46, num.Minimum, num.Maximum), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // Example: with range 1 to 30, text 45 resets to 30, while text 0 or "abc" resets to
            // the minimum 1.
            num.Value = isNumber && value > num.Maximum ? num.Maximum : num.Minimum;
            // The text is rewritten too, so the box shows the value it was reset to rather than
            // the refused entry.
            num.Text = num.Value.ToString();
            return false;
        }

        private void numFrameRate_KeyUp(object sender, KeyEventArgs e)
        {
            CheckRange(numFrameRate, false);
        }

        private void numFrameRate_Leave(object sender, System.EventArgs e)
        {
            CheckRange(numFrameRate, true);
        }

        private void numMaxSize_Leave(object sender, System.EventArgs e)
        {
            CheckRange(numMaxSize, true);
        }

        private void numEditFrameRate_KeyUp(object sender, KeyEventArgs e)
        {
            CheckRange(numEditFrameRate, false);
        }

        private void numEditFrameRate_Leave(object sender, System.EventArgs e)
        {
            CheckRange(numEditFrameRate, true);
        }

        private void butBrowse_Click(object sender, System.EventArgs e)
        {
            BrowseFolder(txtAviPath, statusBar1);
        }

        private void butJpgBrowse_Click(object sender, System.EventArgs e)
        {
            BrowseFolder(txtJpgPath, statusBar2);
        }

        /// <summary>
        /// Shared by both backup tabs. The dialog starts in the current folder if it exists; on OK
        /// the choice is written back and its drive's free space goes to panel 1 of that tab's bar.
        /// </summary>
        private void BrowseFolder(TextBox txtPath, StatusBar bar)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = MsgbutBrowse;
            if (Directory.Exists(txtPath.Text))
            {
                dlg.SelectedPath = txtPath.Text;
            }
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                txtPath.Text = dlg.SelectedPath;
                bar.Panels[1].Text = Ui27 + " " + FreeSpace(txtPath.Text);
            }
        }

        /// <summary>
        /// The free space of the drive that holds the folder, in MB.
        /// </summary>
        private string FreeSpace(string folder)
        {
            // GetDriveName takes the drive part of the path, and 1048576 bytes make one MB.
            // Example: 5368709120 bytes give 5120, formatted with group separators in the current
            // culture, followed by the unit text.
            double bytes = (double)fso.GetDrive(fso.GetDriveName(folder)).AvailableSpace;
            return (bytes / 1048576).ToString("N0", ci) + " " + Ui14;
        }
        #endregion

        #region Playback

        private void dm_ConnectFail(object sender, DivisionMonitor.ConnectFailEventArgs e)
        {
            // The message and the panel follow the monitor that failed, and the recorder's
            // response text is appended.
            string msg = (sender == dm1 ? Msgdm1ConnectFail : Msgdm2ConnectFail) + e.ResponseString;
            StatusBarPanel panel = sender == dm1 ? statusBarPanel1 : statusBarPanel5;
            // The callback can come off the UI thread, so the panel text goes through Post.
            Post(delegate { panel.Text = msg; });
        }

        /// <summary>
        /// Runs the work on the form's thread, from the monitors' and backups' threads; a form
        /// already closed takes none.
        /// </summary>
        private void Post(MethodInvoker work)
        {
            try
            {
                // BeginInvoke queues the work without waiting, so a worker never blocks on the UI
                // thread, even while the UI thread sits in StopBackup waiting for that worker.
                this.BeginInvoke(work);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Tile 1 is the single tile of DivisionMode.Division1. Run and Pause both count as
        /// playing, so stop, pause, forward and backup all accept a paused playback.
        /// </summary>
        private static bool IsPlaying(DivisionMonitor dm)
        {
            return dm.Channels[1].ChannelState == DivisionMonitor.ChannelStatus.Run ||
                dm.Channels[1].ChannelState == DivisionMonitor.ChannelStatus.Pause;
        }

        /// <summary>
        /// The recorder searches the chosen date and time; the monitor's tile then shows the
        /// chosen channel's playback.
        /// </summary>
        private void StartPlay(DivisionMonitor dm, ComboBox cboChannel, DateTimePicker dtDate, DateTimePicker dtTime, string msgNoChannel, string msgNoRecord, StatusBarPanel panel)
        {
            if (cboChannel.SelectedIndex < 0)
            {
                MessageBox.Show(this, msgNoChannel, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Combo index 0 is channel 1.
            int ch = cboChannel.SelectedIndex + 1;
            dm.AllClose();
            // The date comes from one picker and the time of day from the other: a date picker on
            // 14 March and a time picker at 09:30:00 give 14 March at 09:30:00.
            dtStartPlay = dtDate.Value.Date + dtTime.Value.TimeOfDay;
            // The recorder always gets the time in a fixed invariant form, whatever display order
            // the constructor chose.
            if (!m_dw.DoSearch(dtStartPlay.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture)))
            {
                MessageBox.Show(this, msgNoRecord, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DivisionMonitor.Channel tile = dm.Channels[1];
            // The tile reads the recorder's forward image stream for the channel, and its title
            // comes from index ch - 1.
            tile.Uri = new Uri(m_dw.GetForwardImageString(ch, true));
            tile.RealChannelID = ch;
            tile.ChannelTitle = m_ChannelTitle[ch - 1];
            dm.AllRun();
            // Ui39 is the playing status.
            panel.Text = Ui39;
        }

        private void StopPlay(DivisionMonitor dm, StatusBarPanel panel)
        {
            if (!IsPlaying(dm))
            {
                return;
            }
            // dm == dm2 selects the JPEG backup. The backup is stopped and its file closed before
            // the monitor stops delivering pictures.
            StopBackup(dm == dm2);
            dm.AllStop();
            // Playback is also stopped on the recorder, which serves both tabs.
            m_dw.DoStop();
            panel.Text = Ui41;
        }

        private void Pause(DivisionMonitor dm, StatusBarPanel panel)
        {
            if (!IsPlaying(dm))
            {
                return;
            }
            // Toggles: a monitor that is not paused is paused and a paused one is resumed. The
            // status text changes only when the recorder accepts.
            bool pause = dm.MonitorWorkState != ImgWorkStatus.Pause;
            if (m_dw.DoPause(pause))
            {
                panel.Text = pause ? Ui40 : Ui39;
            }
        }

        private void butStartPlay_Click(object sender, System.EventArgs e)
        {
            StartPlay(dm1, cboSelChannel, dtPicker1, dtPicker2, MsgbutStartPlay1, MsgbutStartPlay2, statusBarPanel1);
        }

        private void butJpgStartPlay_Click(object sender, System.EventArgs e)
        {
            StartPlay(dm2, cboJpgSelChannel, JpgdtPicker1, JpgdtPicker2, MsgbutJpgStartPlay1, MsgbutJpgStartPlay2, statusBarPanel5);
        }

        private void butStopPlay_Click(object sender, System.EventArgs e)
        {
            StopPlay(dm1, statusBarPanel1);
        }

        private void butJpgStopPlay_Click(object sender, System.EventArgs e)
        {
            StopPlay(dm2, statusBarPanel5);
        }

        private void butPause_Click(object sender, System.EventArgs e)
        {
            Pause(dm1, statusBarPanel1);
        }

        private void butJpgPause_Click(object sender, System.EventArgs e)
        {
            Pause(dm2, statusBarPanel5);
        }

        private void butForward_Click(object sender, System.EventArgs e)
        {
            // Forward and reward resume a paused playback.
            if (IsPlaying(dm1) && m_dw.DoForward()) statusBarPanel1.Text = Ui39;
        }

        private void butJpgForward_Click(object sender, System.EventArgs e)
        {
            if (IsPlaying(dm2) && m_dw.DoForward()) statusBarPanel5.Text = Ui39;
        }

        private void butReward_Click(object sender, System.EventArgs e)
        {
            if (IsPlaying(dm1) && m_dw.DoReward()) statusBarPanel1.Text = Ui39;
        }

        private void butJpgReward_Click(object sender, System.EventArgs e)
        {
            if (IsPlaying(dm2) && m_dw.DoReward()) statusBarPanel5.Text = Ui39;
        }

        private void chkMarkRecTime_CheckedChanged(object sender, System.EventArgs e)
        {
            // BackupWork reads this box for every frame, so a change also applies to the backup
            // frames written from then on.
            dm1.DisplayRecordTime = chkMarkRecTime.Checked;
        }

        private void chkJpgMarkRecTime_CheckedChanged(object sender, System.EventArgs e)
        {
            dm2.DisplayRecordTime = chkJpgMarkRecTime.Checked;
        }

        private void chkMarkChTitle_CheckedChanged(object sender, System.EventArgs e)
        {
            // Like the record-time box, this one is read for each backup frame and decides whether
            // NextFrame draws the channel title.
            dm1.DisplayCHMode = chkMarkChTitle.Checked ? DisplayChannelMode.All : DisplayChannelMode.None;
        }

        private void chkJpgMarkChTitle_CheckedChanged(object sender, System.EventArgs e)
        {
            dm2.DisplayCHMode = chkJpgMarkChTitle.Checked ? DisplayChannelMode.All : DisplayChannelMode.None;
        }

        private void chkAviTextOverlay_CheckedChanged(object sender, System.EventArgs e)
        {
            // The text-overlay box decides both the monitor's display and whether NextFrame copies
            // the tile's text into backup frames.
            dm1.AllowDispTextInsertion = chkAviTextOverlay.Checked;
        }

        private void chkJpgTextOverlay_CheckedChanged(object sender, System.EventArgs e)
        {
            dm2.AllowDispTextInsertion = chkJpgTextOverlay.Checked;
        }
        #endregion

        #region Backup

        /// <summary>
        /// The folder must exist and the tab's monitor must play a channel.
        /// </summary>
        private bool CanStartBackup(string folder, DivisionMonitor dm)
        {
            // The folder text arrives trimmed, so a blank entry fails on the first test.
            if (folder == "" || !Directory.Exists(folder))
            {
                MessageBox.Show(this, MsgShowErrorMsg1, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (!IsPlaying(dm))
            {
                MessageBox.Show(this, MsgShowErrorMsg2, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        private static Size ParseFrameSize(string text)
        {
            // Splits on "x": "720 x 576" gives 720 by 576. Text with no "x" or with a non-number
            // part throws.
            string[] wh = text.Split('x');
            return new Size(int.Parse(wh[0].Trim()), int.Parse(wh[1].Trim()));
        }

        /// <summary>
        /// Reads every setting on the UI thread and gives copies to the thread, so later edits to
        /// the boxes do not change a running backup; the mark boxes are the exception and are read
        /// for each frame.
        /// </summary>
        private void butStartBackup_Click(object sender, System.EventArgs e)
        {
            string folder = txtAviPath.Text.Trim();
            // Stops on a running backup, a bad folder, no playback or a value out of range. The
            // first failing check shows its message and the later ones are skipped.
            if (!bStopBackupWork || !CanStartBackup(folder, dm1) || !CheckRange(numFrameRate, true)
                || !CheckRange(numMaxSize, true) || !CheckRange(numMaxFrame, true))
            {
                return;
            }
            int rate = (int)numFrameRate.Value;
            Size size = ParseFrameSize(cboFrameSize.Text);
            // Megabytes to bytes: 100 gives 104857600. The cast to long comes before the
            // multiplications, so large sizes do not overflow int.
            long maxBytes = (long)numMaxSize.Value * 1024 * 1024;
            int maxFrames = (int)numMaxFrame.Value;
            // The flag is cleared and the event reset before the thread starts, so a StopBackup
            // right after this waits for this thread's signal.
            bStopBackupWork = false;
            CompleteEndBackupWork.Reset();
            butStartBackup.Enabled = false;
            butStopBackup.Enabled = true;
            tBackupWork = new Thread(delegate() { BackupWork(folder, rate, size, maxBytes, maxFrames); });
            // A background thread does not keep the process alive on its own.
            tBackupWork.IsBackground = true;
            tBackupWork.Start();
        }

        private void butStartBackupJpg_Click(object sender, System.EventArgs e)
        {
            string folder = txtJpgPath.Text.Trim();
            // Only the frame limit applies to JPEG backups; there is no rate or size limit.
            if (!bJpgStopBackupWork || !CanStartBackup(folder, dm2) || !CheckRange(numJpgMaxFrame, true))
            {
                return;
            }
            Size size = ParseFrameSize(cboJpgFrameSize.Text);
            int maxFrames = (int)numJpgMaxFrame.Value;
            bJpgStopBackupWork = false;
            CompleteJpgEndBackupWork.Reset();
            butStartBackupJpg.Enabled = false;
            butStopBackupJpg.Enabled = true;
            tJpgBackupWork = new Thread(delegate() { JpgBackupWork(folder, size, maxFrames); });
            tJpgBackupWork.IsBackground = true;
            tJpgBackupWork.Start();
        }

        private void butStopBackup_Click(object sender, System.EventArgs e)
        {
            StopBackup(false);
        }

        private void butStopBackupJpg_Click(object sender, System.EventArgs e)
        {
            StopBackup(true);
        }

        /// <summary>
        /// Asks the backup thread to end and waits until it has closed its file.
        /// </summary>
        private void StopBackup(bool jpg)
        {
            // Returns at once when no backup runs, so the wait below is entered only for a thread
            // that will still set its event.
            if (jpg ? bJpgStopBackupWork : bStopBackupWork)
            {
                return;
            }
            if (jpg)
            {
                bJpgStopBackupWork = true;
                // Blocks the UI thread until the worker's finally block runs. The worker posts its
                // screen updates with BeginInvoke, so they do not hold up this wait; they run
                // after it returns. The auto-reset event is consumed by this wait.
                CompleteJpgEndBackupWork.WaitOne();
            }
            else
            {
                bStopBackupWork = true;
                CompleteEndBackupWork.WaitOne();
            }
        }

        /// <summary>
        /// The monitor's picture when a new one has come since the last and playback is not
        /// paused, drawn at the frame size with the chosen marks; otherwise null.
        /// </summary>
        private Bitmap NextFrame(DivisionMonitor dm, ref Image last, Size size, bool markTime, bool markTitle, bool markText)
        {
            // Tile 1 is the single tile of the monitor's one-division layout.
            DivisionMonitor.Channel tile = dm.Channels[1];
            Image img = tile.ScreenControl.Image;
            // Reference comparison with the last picture taken: the same Image object means that
            // no new picture has arrived, so each picture is written at most once however often it
            // is polled.
            if (img == null || img == last || dm.MonitorWorkState == ImgWorkStatus.Pause)
            {
                return null;
            }
            // The caller's last is updated through ref, so its next call compares against this
            // picture.
            last = img;
            // A 24-bit RGB bitmap at the chosen size, so every frame of a backup has the same size
            // and format.
            Bitmap frame = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
            // Mark font height is 1/20 of the frame with a floor of 10 pixels: 480 lines give 24
            // and 120 lines give 10.
            using (Graphics g = Graphics.FromImage(frame))
            using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(10, size.Height / 20), FontStyle.Bold, GraphicsUnit.Pixel))
            {
                // The picture is stretched to the chosen size whatever its own size.
                g.DrawImage(img, 0, 0, size.Width, size.Height);
                // Record time sits at the top (y 4), the overlay text one line below it, and the
                // title at the bottom edge.
                if (markTime)
                {
                    DrawMark(g, tile.ImageRecordTime, font, 4);
                }
                if (markTitle)
                {
                    DrawMark(g, tile.RealChannelID + ": " + tile.ChannelTitle, font, size.Height - font.Height - 4);
                }
                if (markText)
                {
                    DrawMark(g, tile.TextControl.Text.Trim(), font, 8 + font.Height);
                }
            }
            // The caller owns the bitmap and disposes it after writing.
            return frame;
        }

        private static void DrawMark(Graphics g, string text, Font font, float y)
        {
            // A black copy one pixel right and down, then white on top, keeps the text readable on
            // light and dark pictures.
            g.DrawString(text, font, Brushes.Black, 5, y + 1);
            g.DrawString(text, font, Brushes.White, 4, y);
        }

        private void ShowBackupStatus(StatusBar bar, string operation, string folder, int frames, long bytes)
        {
            // Free space is read on the worker thread, and only the finished texts are posted.
            // Panels: 0 operation, 1 free space, 2 frames written in total, 3 size.
            string free = FreeSpace(folder);
            Post(delegate
            {
                bar.Panels[0].Text = operation;
                bar.Panels[1].Text = Ui27 + " " + free;
                bar.Panels[2].Text = Ui28 + " " + frames;
                // bytes / 1024 is integer division: 1536000 bytes show as 1,500 followed by the
                // Ui45 unit.
                bar.Panels[3].Text = Ui29 + " " + (bytes / 1024).ToString("N0", ci) + " " + Ui45;
            });
        }

        /// <summary>
        /// Stem of the backup files: the channel and the time the backup started.
        /// </summary>
        private static string BackupStem(DivisionMonitor dm)
        {
            // Example: channel 3 started at 14:05:09 gives CH03_ followed by the day as yyyyMMdd
            // and _140509.
            return "CH" + dm.Channels[1].RealChannelID.ToString("00") + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }

        /// <summary>
        /// A path in the folder that no file has yet: the stem, else the stem with _2, _3...
        /// </summary>
        private static string NewFileName(string folder, string stem, string ext)
        {
            string file = Path.Combine(folder, stem + ext);
            // Example: if CH03_x.avi and CH03_x_2.avi exist, the result is CH03_x_3.avi.
            for (int i = 2; File.Exists(file); i++)
            {
                file = Path.Combine(folder, stem + "_" + i + ext);
            }
            return file;
        }

        /// <summary>
        /// Writes the monitor's frames to AVI files of JPEG frames at the frame rate. A file that
        /// reaches the size or frame limit is closed and the next frame starts a new one.
        /// </summary>
        private void BackupWork(string folder, int rate, Size size, long maxBytes, int maxFrames)
        {
            // Last picture written, used by NextFrame's new-picture test.
            Image last = null;
            // total counts frames across all files of this backup; frames counts those in the
            // current file and resets at each split.
            int total = 0;
            int frames = 0;
            // One stem serves the whole backup, so the files split off by the limits get _2, _3
            // from NewFileName.
            string stem = BackupStem(dm1);
            // Status text: Ui42 and the first file's name, and after a split the reason followed
            // by MsgReachSizeWork3 and the new name.
            string operation = "";
            AviManager avi = null;
            VideoStream vs = null;
            try
            {
                while (!bStopBackupWork)
                {
                    // The deadline is set before the work, so the period of 1000/rate ms includes
                    // the work: at 5 fps, a 30 ms frame leaves a 170 ms sleep.
                    DateTime next = DateTime.Now.AddMilliseconds(1000.0 / rate);
                    // NextFrame returns null when no new picture has come or playback is paused.
                    // Then nothing is written, but the loop still waits out its period.
                    Bitmap frame = NextFrame(dm1, ref last, size, chkMarkRecTime.Checked, chkMarkChTitle.Checked, chkAviTextOverlay.Checked);
                    if (frame != null)
                    {
                        using (frame)
                        {
                            // A file opens on the first new frame after the start or after a
                            // split, so a paused playback leaves no empty file. That first frame
                            // goes to AddVideoStream and is counted like the rest.
                            if (avi == null)
                            {
                                msLastBackupFile = NewFileName(folder, stem, ".avi");
                                avi = new AviManager(msLastBackupFile, false);
                                vs = avi.AddVideoStream(true, rate, frame);
                                operation += (operation == "" ? Ui42 : MsgReachSizeWork3) + Path.GetFileName(msLastBackupFile);
                            }
                            else
                            {
                                vs.AddFrame(frame);
                            }
                        }
                        frames++;
                        total++;
                        // The limits are tested against the file's length on disk after each
                        // frame.
                        long bytes = new FileInfo(msLastBackupFile).Length;
                        ShowBackupStatus(statusBar1, operation, folder, total, bytes);
                        // Example: with 50 MB and 1000 frames, a file ends at whichever limit
                        // comes first; frames restarts at 0 but total does not.
                        if (bytes >= maxBytes || frames >= maxFrames)
                        {
                            avi.Close();
                            avi = null;
                            frames = 0;
                            // The reason becomes the start of the status for the next file.
                            operation = bytes >= maxBytes ? MsgReachSizeWork1 : MsgReachSizeWork2;
                        }
                    }
                    TimeSpan wait = next - DateTime.Now;
                    // A late frame sleeps zero instead of a negative span, which Thread.Sleep
                    // would refuse.
                    Thread.Sleep(wait > TimeSpan.Zero ? wait : TimeSpan.Zero);
                }
                // Reached only through the stop flag; Ui41 is the stopped status.
                operation = Ui41;
            }
            catch (Exception ex)
            {
                // Any failure ends the backup with its message after the Ui43 prefix; the finally
                // block still closes the file and signals.
                operation = Ui43 + ex.Message;
            }
            finally
            {
                if (avi != null)
                {
                    avi.Close();
                }
                // Set again for an exit by error, so Start is allowed again and StopBackup does
                // not wait.
                bStopBackupWork = true;
                EndBackupWork(statusBar1, operation, butStartBackup, butStopBackup);
                // Last step, so StopBackup returns only after the file is closed and the final
                // status is queued.
                CompleteEndBackupWork.Set();
            }
        }

        /// <summary>
        /// Saves each new frame of the monitor as a JPEG file until the frame limit.
        /// </summary>
        private void JpgBackupWork(string folder, Size size, int maxFrames)
        {
            Image last = null;
            int total = 0;
            long bytes = 0;
            string stem = BackupStem(dm2);
            // While saving, the status shows the target folder after the Ui44 prefix.
            string operation = Ui44 + folder;
            try
            {
                // Ends on the stop flag or when maxFrames files have been saved; total also
                // numbers the files.
                while (!bJpgStopBackupWork && total < maxFrames)
                {
                    Bitmap frame = NextFrame(dm2, ref last, size, chkJpgMarkRecTime.Checked, chkJpgMarkChTitle.Checked, chkJpgTextOverlay.Checked);
                    if (frame == null)
                    {
                        // Polls every 20 ms while no new picture has come.
                        Thread.Sleep(20);
                        continue;
                    }
                    // Example: the fifth frame gives the stem plus _0005.jpg, and an existing name
                    // adds _2.
                    string file = NewFileName(folder, stem + "_" + (total + 1).ToString("0000"), ".jpg");
                    using (frame)
                    {
                        frame.Save(file, ImageFormat.Jpeg);
                    }
                    total++;
                    // bytes sums the sizes of the saved files for the status bar.
                    bytes += new FileInfo(file).Length;
                    ShowBackupStatus(statusBar2, operation, folder, total, bytes);
                }
                // On reaching the limit, the count is shown between the two messages; a stop shows
                // Ui41.
                operation = total >= maxFrames ? MsgJpgReachSizeWork1 + total + MsgJpgReachSizeWork2 : Ui41;
            }
            catch (Exception ex)
            {
                operation = Ui43 + ex.Message;
            }
            finally
            {
                // Same ending order as BackupWork: the flag first, then the posted status and
                // buttons, then the signal.
                bJpgStopBackupWork = true;
                EndBackupWork(statusBar2, operation, butStartBackupJpg, butStopBackupJpg);
                CompleteJpgEndBackupWork.Set();
            }
        }

        /// <summary>
        /// Posted so that the buttons change on the UI thread. While StopBackup blocks that thread,
        /// this queued update runs only after the wait returns.
        /// </summary>
        private void EndBackupWork(StatusBar bar, string operation, Button butStart, Button butStop)
        {
            Post(delegate
            {
                bar.Panels[0].Text = operation;
                butStart.Enabled = true;
                butStop.Enabled = false;
            });
        }
        #endregion

        #region Edit

        private void butBrowse2_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // Ui47 must be in the dialog's "description|pattern" filter form.
            dlg.Filter = Ui47;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                txtEditAviFile.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// Opens the AVI file and shows its total frames, frame rate and first frame.
        /// </summary>
        private void btnOpenEditFile_Click(object sender, System.EventArgs e)
        {
            string file = txtEditAviFile.Text.Trim();
            if (file == "" || !File.Exists(file))
            {
                MessageBox.Show(this, MsgbtnOpenEditFile, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The previous file is closed first, so at most one edit file is open.
            CancelEdit();
            try
            {
                aviManager = new AviManager(file, true);
                aviStream = aviManager.GetVideoStream();
                // Edits go to the editable stream; saving writes a new file and leaves the opened
                // one as it is.
                editableStream = new EditableVideoStream(aviStream);
                picPreview.Image = editableStream.GetBitmap(0);
            }
            catch (Exception ex)
            {
                // A partly opened file is closed again before the message.
                CancelEdit();
                MessageBox.Show(this, MsgbtnOpenEditFileErr + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            lblTotalFrames.Text = editableStream.CountFrames.ToString();
            // The file's rate is clamped into the box's range, because a Value outside it throws:
            // a 60 fps file with a box maximum of 30 would show 30.
            numEditFrameRate.Value = Math.Max(numEditFrameRate.Minimum, Math.Min(numEditFrameRate.Maximum, (decimal)editableStream.FrameRate));
            // Frame indexes count from 0, so the last one is CountFrames - 1.
            progressBar1.Maximum = editableStream.CountFrames - 1;
            // The open controls stay locked until CancelEdit releases them.
            pnlOpen.Enabled = false;
            pnlEditor.Enabled = true;
        }

        private void butPlayPreview_Click(object sender, System.EventArgs e)
        {
            // Nothing starts with no file open, a preview still running, or a bad rate.
            if (editableStream == null || (player != null && player.IsRunning) || !CheckRange(numEditFrameRate, true))
            {
                return;
            }
            // The box's rate is applied to the stream before the player is made, so the preview
            // runs at the new rate.
            editableStream.FrameRate = (double)numEditFrameRate.Value;
            // The player shows frames in picPreview and writes each index into lblFrameIndex,
            // which drives lblFrameIndex_TextChanged.
            player = new AviPlayer(editableStream, picPreview, lblFrameIndex);
            player.Play();
        }

        private void butStopPreview_Click(object sender, System.EventArgs e)
        {
            if (player != null)
            {
                player.Stop();
            }
        }

        /// <summary>
        /// The player writes each shown frame's index here: the progress, current frame and time follow.
        /// </summary>
        private void lblFrameIndex_TextChanged(object sender, System.EventArgs e)
        {
            if (editableStream == null)
            {
                return;
            }
            // Example: index 250 at 25 fps shows frame 251 and 00:00:10; the seconds are cut to a
            // whole number.
            int index = int.Parse(lblFrameIndex.Text);
            // Clamped because the bar's Maximum is the last frame index.
            progressBar1.Value = Math.Min(index, progressBar1.Maximum);
            lblCurFrame.Text = (index + 1).ToString();
            lblTimeSpan.Text = TimeSpan.FromSeconds((int)(index / editableStream.FrameRate)).ToString();
        }

        /// <summary>
        /// Writes the frames, unchanged, to a new file beside the opened one at the new frame rate.
        /// </summary>
        private void butSaveEditFile_Click(object sender, System.EventArgs e)
        {
            if (editableStream == null || !CheckRange(numEditFrameRate, true))
            {
                return;
            }
            // The preview is stopped before the file is written.
            butStopPreview_Click(sender, e);
            editableStream.FrameRate = (double)numEditFrameRate.Value;
            string source = txtEditAviFile.Text.Trim();
            // Example: CH01.avi saved at 10 gives CH01_10fps.avi in the same folder, or
            // CH01_10fps_2.avi if that file exists.
            string file = NewFileName(Path.GetDirectoryName(Path.GetFullPath(source)), Path.GetFileNameWithoutExtension(source) + "_" + numEditFrameRate.Value + "fps", ".avi");
            try
            {
                AviManager.MakeFileFromStream(file, editableStream);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, Ui43 + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            MessageBox.Show(this, MsgbutSaveEditFile + file, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void butCancelEdit_Click(object sender, System.EventArgs e)
        {
            CancelEdit();
        }

        private void CancelEdit()
        {
            // Called on close, on leaving the edit tab, on open and by Cancel, also with nothing
            // open; the steps that need an object test it first.
            butStopPreview_Click(this, EventArgs.Empty);
            // The player is stopped before the stream it reads is dropped, and the file is closed
            // last.
            player = null;
            editableStream = null;
            aviStream = null;
            if (aviManager != null)
            {
                aviManager.Close();
                aviManager = null;
            }
            picPreview.Image = null;
            // The frame counters and time go back to zero for the next file.
            lblTotalFrames.Text = lblCurFrame.Text = "0";
            lblTimeSpan.Text = TimeSpan.Zero.ToString();
            progressBar1.Value = 0;
            pnlEditor.Enabled = false;
            pnlOpen.Enabled = true;
        }
        #endregion
    }
}
