using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

namespace VALDATO
{
	public partial class frmBackup : System.Windows.Forms.Form
	{
	    /// <summary>
	    /// Builds three tabs: AVI backup, AVI frame-rate edit, JPG backup.
	    /// </summary>
	    private void InitializeComponent()
	    {
	        this.components = new System.ComponentModel.Container();
	        System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmBackup));
	        this.butStartBackup = new System.Windows.Forms.Button();
	        this.butStopBackup = new System.Windows.Forms.Button();
	        this.txtAviPath = new System.Windows.Forms.TextBox();
	        this.tabBackup = new System.Windows.Forms.TabControl();
	        this.tpBackup = new System.Windows.Forms.TabPage();
	        this.gbPlayMonitor = new System.Windows.Forms.GroupBox();
	        this.panel1 = new System.Windows.Forms.Panel();
	        this.dm1 = new lordaTor.DivisionMonitor();
	        this.statusBar1 = new System.Windows.Forms.StatusBar();
	        this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
	        this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
	        this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
	        this.statusBarPanel4 = new System.Windows.Forms.StatusBarPanel();
	        this.groupBox3 = new System.Windows.Forms.GroupBox();
	        this.butClose1 = new System.Windows.Forms.Button();
	        this.butPause = new System.Windows.Forms.Button();
	        this.imglTools = new System.Windows.Forms.ImageList(this.components);
	        this.butForward = new System.Windows.Forms.Button();
	        this.butReward = new System.Windows.Forms.Button();
	        this.butStartPlay = new System.Windows.Forms.Button();
	        this.butStopPlay = new System.Windows.Forms.Button();
	        this.gbBackupSettings = new System.Windows.Forms.GroupBox();
	        this.chkMarkChTitle = new System.Windows.Forms.CheckBox();
	        this.numMaxFrame = new System.Windows.Forms.NumericUpDown();
	        this.lblMax2 = new System.Windows.Forms.Label();
	        this.label9 = new System.Windows.Forms.Label();
	        this.chkMarkRecTime = new System.Windows.Forms.CheckBox();
	        this.cboFrameSize = new System.Windows.Forms.ComboBox();
	        this.label8 = new System.Windows.Forms.Label();
	        this.label7 = new System.Windows.Forms.Label();
	        this.numFrameRate = new System.Windows.Forms.NumericUpDown();
	        this.label6 = new System.Windows.Forms.Label();
	        this.lblMb1 = new System.Windows.Forms.Label();
	        this.numMaxSize = new System.Windows.Forms.NumericUpDown();
	        this.lblMax1 = new System.Windows.Forms.Label();
	        this.butBrowse = new System.Windows.Forms.Button();
	        this.label3 = new System.Windows.Forms.Label();
	        this.chkAviTextOverlay = new System.Windows.Forms.CheckBox();
	        this.gbPlayOptions = new System.Windows.Forms.GroupBox();
	        this.dtPicker1 = new System.Windows.Forms.DateTimePicker();
	        this.label16 = new System.Windows.Forms.Label();
	        this.label13 = new System.Windows.Forms.Label();
	        this.dtPicker2 = new System.Windows.Forms.DateTimePicker();
	        this.cboSelChannel = new System.Windows.Forms.ComboBox();
	        this.label2 = new System.Windows.Forms.Label();
	        this.label1 = new System.Windows.Forms.Label();
	        this.tpEdit = new System.Windows.Forms.TabPage();
	        this.pnlEditor = new System.Windows.Forms.Panel();
	        this.butCancelEdit = new System.Windows.Forms.Button();
	        this.butSaveEditFile = new System.Windows.Forms.Button();
	        this.groupBox2 = new System.Windows.Forms.GroupBox();
	        this.lblTimeSpan = new System.Windows.Forms.Label();
	        this.lblCurFrame = new System.Windows.Forms.Label();
	        this.progressBar1 = new System.Windows.Forms.ProgressBar();
	        this.butStopPreview = new System.Windows.Forms.Button();
	        this.butPlayPreview = new System.Windows.Forms.Button();
	        this.lblFrameIndex = new System.Windows.Forms.Label();
	        this.Lable16 = new System.Windows.Forms.Label();
	        this.picPreview = new System.Windows.Forms.PictureBox();
	        this.gbChangeFrameRate = new System.Windows.Forms.GroupBox();
	        this.label12 = new System.Windows.Forms.Label();
	        this.numEditFrameRate = new System.Windows.Forms.NumericUpDown();
	        this.label11 = new System.Windows.Forms.Label();
	        this.lblTotalFrames = new System.Windows.Forms.Label();
	        this.label15 = new System.Windows.Forms.Label();
	        this.pnlOpen = new System.Windows.Forms.Panel();
	        this.btnOpenEditFile = new System.Windows.Forms.Button();
	        this.butBrowse2 = new System.Windows.Forms.Button();
	        this.txtEditAviFile = new System.Windows.Forms.TextBox();
	        this.label10 = new System.Windows.Forms.Label();
	        this.tpBackupJPG = new System.Windows.Forms.TabPage();
	        this.statusBar2 = new System.Windows.Forms.StatusBar();
	        this.statusBarPanel5 = new System.Windows.Forms.StatusBarPanel();
	        this.statusBarPanel6 = new System.Windows.Forms.StatusBarPanel();
	        this.statusBarPanel7 = new System.Windows.Forms.StatusBarPanel();
	        this.statusBarPanel8 = new System.Windows.Forms.StatusBarPanel();
	        this.gbJpgPlayMonitor = new System.Windows.Forms.GroupBox();
	        this.panel2 = new System.Windows.Forms.Panel();
	        this.dm2 = new lordaTor.DivisionMonitor();
	        this.groupBox4 = new System.Windows.Forms.GroupBox();
	        this.butCloseJpg = new System.Windows.Forms.Button();
	        this.butJpgPause = new System.Windows.Forms.Button();
	        this.butJpgForward = new System.Windows.Forms.Button();
	        this.butJpgReward = new System.Windows.Forms.Button();
	        this.butJpgStartPlay = new System.Windows.Forms.Button();
	        this.butJpgStopPlay = new System.Windows.Forms.Button();
	        this.butStartBackupJpg = new System.Windows.Forms.Button();
	        this.butStopBackupJpg = new System.Windows.Forms.Button();
	        this.gbJpgBackupSettings = new System.Windows.Forms.GroupBox();
	        this.chkJpgTextOverlay = new System.Windows.Forms.CheckBox();
	        this.chkJpgMarkChTitle = new System.Windows.Forms.CheckBox();
	        this.numJpgMaxFrame = new System.Windows.Forms.NumericUpDown();
	        this.label4 = new System.Windows.Forms.Label();
	        this.label5 = new System.Windows.Forms.Label();
	        this.chkJpgMarkRecTime = new System.Windows.Forms.CheckBox();
	        this.cboJpgFrameSize = new System.Windows.Forms.ComboBox();
	        this.label14 = new System.Windows.Forms.Label();
	        this.butJpgBrowse = new System.Windows.Forms.Button();
	        this.label21 = new System.Windows.Forms.Label();
	        this.txtJpgPath = new System.Windows.Forms.TextBox();
	        this.gbJpgPlayOptions = new System.Windows.Forms.GroupBox();
	        this.label22 = new System.Windows.Forms.Label();
	        this.label23 = new System.Windows.Forms.Label();
	        this.JpgdtPicker2 = new System.Windows.Forms.DateTimePicker();
	        this.JpgdtPicker1 = new System.Windows.Forms.DateTimePicker();
	        this.cboJpgSelChannel = new System.Windows.Forms.ComboBox();
	        this.label24 = new System.Windows.Forms.Label();
	        this.label25 = new System.Windows.Forms.Label();
	        this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
	        this.tabBackup.SuspendLayout();
	        this.tpBackup.SuspendLayout();
	        this.gbPlayMonitor.SuspendLayout();
	        this.panel1.SuspendLayout();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).BeginInit();
	        this.groupBox3.SuspendLayout();
	        this.gbBackupSettings.SuspendLayout();
	        ((System.ComponentModel.ISupportInitialize)(this.numMaxFrame)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this.numFrameRate)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this.numMaxSize)).BeginInit();
	        this.gbPlayOptions.SuspendLayout();
	        this.tpEdit.SuspendLayout();
	        this.pnlEditor.SuspendLayout();
	        this.groupBox2.SuspendLayout();
	        this.gbChangeFrameRate.SuspendLayout();
	        ((System.ComponentModel.ISupportInitialize)(this.numEditFrameRate)).BeginInit();
	        this.pnlOpen.SuspendLayout();
	        this.tpBackupJPG.SuspendLayout();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel5)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel6)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel7)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel8)).BeginInit();
	        this.gbJpgPlayMonitor.SuspendLayout();
	        this.panel2.SuspendLayout();
	        this.groupBox4.SuspendLayout();
	        this.gbJpgBackupSettings.SuspendLayout();
	        ((System.ComponentModel.ISupportInitialize)(this.numJpgMaxFrame)).BeginInit();
	        this.gbJpgPlayOptions.SuspendLayout();
	        this.SuspendLayout();
	        // 
	        // butStartBackup
	        // 
	        this.butStartBackup.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butStartBackup.Location = new System.Drawing.Point(206, 16);
	        this.butStartBackup.Name = "butStartBackup";
	        this.butStartBackup.Size = new System.Drawing.Size(144, 23);
	        this.butStartBackup.TabIndex = 5;
	        this.butStartBackup.Text = "Start backup";
	        this.butStartBackup.Click += new System.EventHandler(this.butStartBackup_Click);
	        // 
	        // butStopBackup
	        // 
	        this.butStopBackup.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butStopBackup.Location = new System.Drawing.Point(358, 16);
	        this.butStopBackup.Name = "butStopBackup";
	        this.butStopBackup.Size = new System.Drawing.Size(144, 23);
	        this.butStopBackup.TabIndex = 6;
	        this.butStopBackup.Text = "Stop backup";
	        this.butStopBackup.Click += new System.EventHandler(this.butStopBackup_Click);
	        // 
	        // txtAviPath
	        // 
	        this.txtAviPath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.txtAviPath.Location = new System.Drawing.Point(160, 18);
	        this.txtAviPath.Name = "txtAviPath";
	        this.txtAviPath.ReadOnly = true;
	        this.txtAviPath.Size = new System.Drawing.Size(368, 22);
	        this.txtAviPath.TabIndex = 0;
	        this.txtAviPath.Text = "C:\\";
	        // 
	        // tabBackup
	        // 
	        this.tabBackup.Controls.Add(this.tpBackup);
	        this.tabBackup.Controls.Add(this.tpEdit);
	        this.tabBackup.Controls.Add(this.tpBackupJPG);
	        this.tabBackup.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.tabBackup.Location = new System.Drawing.Point(0, 0);
	        this.tabBackup.Name = "tabBackup";
	        this.tabBackup.SelectedIndex = 0;
	        this.tabBackup.Size = new System.Drawing.Size(682, 584);
	        this.tabBackup.TabIndex = 4;
	        this.tabBackup.SelectedIndexChanged += new System.EventHandler(this.tabBackup_SelectedIndexChanged);
	        // 
	        // tpBackup
	        // 
	        this.tpBackup.Controls.Add(this.gbPlayMonitor);
	        this.tpBackup.Controls.Add(this.statusBar1);
	        this.tpBackup.Controls.Add(this.groupBox3);
	        this.tpBackup.Controls.Add(this.gbBackupSettings);
	        this.tpBackup.Controls.Add(this.gbPlayOptions);
	        this.tpBackup.Location = new System.Drawing.Point(4, 23);
	        this.tpBackup.Name = "tpBackup";
	        this.tpBackup.Size = new System.Drawing.Size(674, 557);
	        this.tpBackup.TabIndex = 0;
	        this.tpBackup.Text = "Backup to AVI";
	        // 
	        // gbPlayMonitor
	        // 
	        this.gbPlayMonitor.Controls.Add(this.panel1);
	        this.gbPlayMonitor.ForeColor = System.Drawing.Color.Blue;
	        this.gbPlayMonitor.Location = new System.Drawing.Point(8, 200);
	        this.gbPlayMonitor.Name = "gbPlayMonitor";
	        this.gbPlayMonitor.Size = new System.Drawing.Size(664, 288);
	        this.gbPlayMonitor.TabIndex = 8;
	        this.gbPlayMonitor.TabStop = false;
	        this.gbPlayMonitor.Text = "Play monitor";
	        // 
	        // panel1
	        // 
	        this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
	                    | System.Windows.Forms.AnchorStyles.Left)
	                    | System.Windows.Forms.AnchorStyles.Right));
	        this.panel1.Controls.Add(this.dm1);
	        this.panel1.Location = new System.Drawing.Point(134, 38);
	        this.panel1.Name = "panel1";
	        this.panel1.Size = new System.Drawing.Size(396, 234);
	        this.panel1.TabIndex = 1;
	        // 
	        // dm1
	        // 
	        this.dm1.AllowDispTextInsertion = false;
	        this.dm1.BackColor = System.Drawing.SystemColors.Control;
	        this.dm1.ChannelMouseFocus = false;
	        this.dm1.DisplayCHBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
	        this.dm1.DisplayCHFontSize = 22F;
	        this.dm1.DisplayCHMode = lordaTor.DisplayChannelMode.All;
	        this.dm1.DisplayRecordData = ((short)(0));
	        this.dm1.DisplayRTBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
	        this.dm1.DisplayRTFontSize = 22F;
	        this.dm1.DivisionMode = lordaTor.DivisionMode.Division4;
	        this.dm1.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.dm1.Is3024MOneCh = false;
	        this.dm1.Location = new System.Drawing.Point(0, 0);
	        this.dm1.MonitorDiskFullWorkState = lordaTor.ImgDiskFullState.NoDiskFull;
	        this.dm1.MonitorMotionAlarmWorkState = lordaTor.ImgMotionAlarmState.NoMotion;
	        this.dm1.MonitorPlayRate = ((short)(0));
	        this.dm1.MonitorRecWorkState = lordaTor.ImgRecordState.NoRecord;
	        this.dm1.MonitorSensorAlarmWorkState = lordaTor.ImgSensorAlarmState.NoSensorAlarm;
	        this.dm1.MonitorTextInsIndex = ((byte)(0));
	        this.dm1.MonitorVlossWorkState = ((byte)(0xff));
	        this.dm1.MonitorWorkState = lordaTor.ImgWorkStatus.None;
	        this.dm1.Name = "dm1";
	        this.dm1.SequencePlayTimeOut = 10000;
	        this.dm1.SequencePlayUri = null;
	        this.dm1.Size = new System.Drawing.Size(396, 234);
	        this.dm1.TabIndex = 1;
	        this.dm1.VideoReceiver = null;
	        this.dm1.WebProxy = null;
	        // 
	        // statusBar1
	        // 
	        this.statusBar1.Location = new System.Drawing.Point(0, 535);
	        this.statusBar1.Name = "statusBar1";
	        this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
	                    this.statusBarPanel1,
	                    this.statusBarPanel2,
	                    this.statusBarPanel3,
	                    this.statusBarPanel4});
	        this.statusBar1.ShowPanels = true;
	        this.statusBar1.Size = new System.Drawing.Size(674, 22);
	        this.statusBar1.TabIndex = 7;
	        // 
	        // statusBarPanel1
	        // 
	        this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
	        this.statusBarPanel1.ToolTipText = "Operation";
	        this.statusBarPanel1.Width = 10;
	        // 
	        // statusBarPanel2
	        // 
	        this.statusBarPanel2.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
	        this.statusBarPanel2.Text = "Free disk space :";
	        this.statusBarPanel2.ToolTipText = "Free disk space";
	        // 
	        // statusBarPanel3
	        // 
	        this.statusBarPanel3.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
	        this.statusBarPanel3.Text = "Total frames :";
	        this.statusBarPanel3.ToolTipText = "Total frames";
	        this.statusBarPanel3.Width = 83;
	        // 
	        // statusBarPanel4
	        // 
	        this.statusBarPanel4.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
	        this.statusBarPanel4.Text = "File size :";
	        this.statusBarPanel4.ToolTipText = "File size";
	        this.statusBarPanel4.Width = 62;
	        // 
	        // groupBox3
	        // 
	        this.groupBox3.Controls.Add(this.butClose1);
	        this.groupBox3.Controls.Add(this.butPause);
	        this.groupBox3.Controls.Add(this.butForward);
	        this.groupBox3.Controls.Add(this.butReward);
	        this.groupBox3.Controls.Add(this.butStartPlay);
	        this.groupBox3.Controls.Add(this.butStopPlay);
	        this.groupBox3.Controls.Add(this.butStartBackup);
	        this.groupBox3.Controls.Add(this.butStopBackup);
	        this.groupBox3.Location = new System.Drawing.Point(8, 485);
	        this.groupBox3.Name = "groupBox3";
	        this.groupBox3.Size = new System.Drawing.Size(664, 45);
	        this.groupBox3.TabIndex = 6;
	        this.groupBox3.TabStop = false;
	        // 
	        // butClose1
	        // 
	        this.butClose1.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butClose1.Location = new System.Drawing.Point(510, 16);
	        this.butClose1.Name = "butClose1";
	        this.butClose1.Size = new System.Drawing.Size(144, 23);
	        this.butClose1.TabIndex = 7;
	        this.butClose1.Text = "Close";
	        this.butClose1.Click += new System.EventHandler(this.butClose1_Click);
	        // 
	        // butPause
	        // 
	        this.butPause.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butPause.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
	        this.butPause.ImageIndex = 2;
	        this.butPause.ImageList = this.imglTools;
	        this.butPause.Location = new System.Drawing.Point(38, 13);
	        this.butPause.Name = "butPause";
	        this.butPause.Size = new System.Drawing.Size(26, 26);
	        this.butPause.TabIndex = 1;
	        this.butPause.TextAlign = System.Drawing.ContentAlignment.BottomRight;
	        this.toolTip1.SetToolTip(this.butPause, "Pause");
	        this.butPause.Click += new System.EventHandler(this.butPause_Click);
	        // 
	        // imglTools
	        // 
	        this.imglTools.ImageSize = new System.Drawing.Size(16, 16);
	        this.imglTools.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglTools.ImageStream")));
	        this.imglTools.TransparentColor = System.Drawing.Color.Transparent;
	        // 
	        // butForward
	        // 
	        this.butForward.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butForward.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
	        this.butForward.ImageIndex = 5;
	        this.butForward.ImageList = this.imglTools;
	        this.butForward.Location = new System.Drawing.Point(128, 13);
	        this.butForward.Name = "butForward";
	        this.butForward.Size = new System.Drawing.Size(26, 26);
	        this.butForward.TabIndex = 4;
	        this.butForward.TextAlign = System.Drawing.ContentAlignment.BottomRight;
	        this.toolTip1.SetToolTip(this.butForward, "Forward");
	        this.butForward.Click += new System.EventHandler(this.butForward_Click);
	        // 
	        // butReward
	        // 
	        this.butReward.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butReward.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
	        this.butReward.ImageIndex = 4;
	        this.butReward.ImageList = this.imglTools;
	        this.butReward.Location = new System.Drawing.Point(98, 13);
	        this.butReward.Name = "butReward";
	        this.butReward.Size = new System.Drawing.Size(26, 26);
	        this.butReward.TabIndex = 3;
	        this.butReward.TextAlign = System.Drawing.ContentAlignment.BottomRight;
	        this.toolTip1.SetToolTip(this.butReward, "Rewind");
	        this.butReward.Click += new System.EventHandler(this.butReward_Click);
	        // 
	        // butStartPlay
	        // 
	        this.butStartPlay.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butStartPlay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
	        this.butStartPlay.ImageIndex = 0;
	        this.butStartPlay.ImageList = this.imglTools;
	        this.butStartPlay.Location = new System.Drawing.Point(8, 13);
	        this.butStartPlay.Name = "butStartPlay";
	        this.butStartPlay.Size = new System.Drawing.Size(26, 26);
	        this.butStartPlay.TabIndex = 0;
	        this.butStartPlay.TextAlign = System.Drawing.ContentAlignment.BottomRight;
	        this.toolTip1.SetToolTip(this.butStartPlay, "Play");
	        this.butStartPlay.Click += new System.EventHandler(this.butStartPlay_Click);
	        // 
	        // butStopPlay
	        // 
	        this.butStopPlay.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butStopPlay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
	        this.butStopPlay.ImageIndex = 3;
	        this.butStopPlay.ImageList = this.imglTools;
	        this.butStopPlay.Location = new System.Drawing.Point(68, 13);
	        this.butStopPlay.Name = "butStopPlay";
	        this.butStopPlay.Size = new System.Drawing.Size(26, 26);
	        this.butStopPlay.TabIndex = 2;
	        this.butStopPlay.TextAlign = System.Drawing.ContentAlignment.BottomRight;
	        this.toolTip1.SetToolTip(this.butStopPlay, "Stop");
	        this.butStopPlay.Click += new System.EventHandler(this.butStopPlay_Click);
	        // 
	        // gbBackupSettings
	        // 
	        this.gbBackupSettings.Controls.Add(this.chkMarkChTitle);
	        this.gbBackupSettings.Controls.Add(this.numMaxFrame);
	        this.gbBackupSettings.Controls.Add(this.lblMax2);
	        this.gbBackupSettings.Controls.Add(this.label9);
	        this.gbBackupSettings.Controls.Add(this.chkMarkRecTime);
	        this.gbBackupSettings.Controls.Add(this.cboFrameSize);
	        this.gbBackupSettings.Controls.Add(this.label8);
	        this.gbBackupSettings.Controls.Add(this.label7);
	        this.gbBackupSettings.Controls.Add(this.numFrameRate);
	        this.gbBackupSettings.Controls.Add(this.label6);
	        this.gbBackupSettings.Controls.Add(this.lblMb1);
	        this.gbBackupSettings.Controls.Add(this.numMaxSize);
	        this.gbBackupSettings.Controls.Add(this.lblMax1);
	        this.gbBackupSettings.Controls.Add(this.butBrowse);
	        this.gbBackupSettings.Controls.Add(this.label3);
	        this.gbBackupSettings.Controls.Add(this.txtAviPath);
	        this.gbBackupSettings.Controls.Add(this.chkAviTextOverlay);
	        this.gbBackupSettings.ForeColor = System.Drawing.Color.Blue;
	        this.gbBackupSettings.Location = new System.Drawing.Point(8, 7);
	        this.gbBackupSettings.Name = "gbBackupSettings";
	        this.gbBackupSettings.Size = new System.Drawing.Size(664, 129);
	        this.gbBackupSettings.TabIndex = 5;
	        this.gbBackupSettings.TabStop = false;
	        this.gbBackupSettings.Text = "Backup Settings";
	        // 
	        // chkMarkChTitle
	        // 
	        this.chkMarkChTitle.Checked = true;
	        this.chkMarkChTitle.CheckState = System.Windows.Forms.CheckState.Checked;
	        this.chkMarkChTitle.ForeColor = System.Drawing.Color.Black;
	        this.chkMarkChTitle.Location = new System.Drawing.Point(491, 76);
	        this.chkMarkChTitle.Name = "chkMarkChTitle";
	        this.chkMarkChTitle.Size = new System.Drawing.Size(168, 24);
	        this.chkMarkChTitle.TabIndex = 16;
	        this.chkMarkChTitle.Text = "Mark Channel Title";
	        this.chkMarkChTitle.CheckedChanged += new System.EventHandler(this.chkMarkChTitle_CheckedChanged);
	        // 
	        // numMaxFrame
	        // 
	        this.numMaxFrame.Increment = new decimal(new int[] {
	                    100,
	                    0,
	                    0,
	                    0});
	        this.numMaxFrame.Location = new System.Drawing.Point(159, 93);
	        this.numMaxFrame.Maximum = new decimal(new int[] {
	                    1000000,
	                    0,
	                    0,
	                    0});
	        this.numMaxFrame.Minimum = new decimal(new int[] {
	                    1,
	                    0,
	                    0,
	                    0});
	        this.numMaxFrame.Name = "numMaxFrame";
	        this.numMaxFrame.TabIndex = 5;
	        this.numMaxFrame.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	        this.numMaxFrame.Value = new decimal(new int[] {
	                    100,
	                    0,
	                    0,
	                    0});
	        // 
	        // lblMax2
	        // 
	        this.lblMax2.ForeColor = System.Drawing.Color.Black;
	        this.lblMax2.Location = new System.Drawing.Point(8, 93);
	        this.lblMax2.Name = "lblMax2";
	        this.lblMax2.Size = new System.Drawing.Size(144, 18);
	        this.lblMax2.TabIndex = 15;
	        this.lblMax2.Text = "Maximum Frames:";
	        this.lblMax2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // label9
	        // 
	        this.label9.ForeColor = System.Drawing.Color.Black;
	        this.label9.Location = new System.Drawing.Point(586, 53);
	        this.label9.Name = "label9";
	        this.label9.Size = new System.Drawing.Size(56, 12);
	        this.label9.TabIndex = 14;
	        this.label9.Text = "pixels";
	        this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        // 
	        // chkMarkRecTime
	        // 
	        this.chkMarkRecTime.Checked = true;
	        this.chkMarkRecTime.CheckState = System.Windows.Forms.CheckState.Checked;
	        this.chkMarkRecTime.ForeColor = System.Drawing.Color.Black;
	        this.chkMarkRecTime.Location = new System.Drawing.Point(323, 76);
	        this.chkMarkRecTime.Name = "chkMarkRecTime";
	        this.chkMarkRecTime.Size = new System.Drawing.Size(176, 24);
	        this.chkMarkRecTime.TabIndex = 6;
	        this.chkMarkRecTime.Text = "Mark Date and Time";
	        this.chkMarkRecTime.CheckedChanged += new System.EventHandler(this.chkMarkRecTime_CheckedChanged);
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
	        this.cboFrameSize.Location = new System.Drawing.Point(496, 47);
	        this.cboFrameSize.Name = "cboFrameSize";
	        this.cboFrameSize.Size = new System.Drawing.Size(80, 22);
	        this.cboFrameSize.TabIndex = 3;
	        // 
	        // label8
	        // 
	        this.label8.ForeColor = System.Drawing.Color.Black;
	        this.label8.Location = new System.Drawing.Point(328, 47);
	        this.label8.Name = "label8";
	        this.label8.Size = new System.Drawing.Size(160, 23);
	        this.label8.TabIndex = 11;
	        this.label8.Text = "Frame Dimension:";
	        this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // label7
	        // 
	        this.label7.ForeColor = System.Drawing.Color.Black;
	        this.label7.Location = new System.Drawing.Point(287, 53);
	        this.label7.Name = "label7";
	        this.label7.Size = new System.Drawing.Size(35, 12);
	        this.label7.TabIndex = 8;
	        this.label7.Text = "FPS";
	        this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        // 
	        // numFrameRate
	        // 
	        this.numFrameRate.Location = new System.Drawing.Point(159, 46);
	        this.numFrameRate.Maximum = new decimal(new int[] {
	                    15,
	                    0,
	                    0,
	                    0});
	        this.numFrameRate.Minimum = new decimal(new int[] {
	                    1,
	                    0,
	                    0,
	                    0});
	        this.numFrameRate.Name = "numFrameRate";
	        this.numFrameRate.TabIndex = 2;
	        this.numFrameRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	        this.numFrameRate.Value = new decimal(new int[] {
	                    5,
	                    0,
	                    0,
	                    0});
	        this.numFrameRate.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numFrameRate_KeyUp);
	        this.numFrameRate.Leave += new System.EventHandler(this.numFrameRate_Leave);
	        // 
	        // label6
	        // 
	        this.label6.ForeColor = System.Drawing.Color.Black;
	        this.label6.Location = new System.Drawing.Point(8, 49);
	        this.label6.Name = "label6";
	        this.label6.Size = new System.Drawing.Size(144, 18);
	        this.label6.TabIndex = 6;
	        this.label6.Text = "Frame Rate:";
	        this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // lblMb1
	        // 
	        this.lblMb1.ForeColor = System.Drawing.Color.Black;
	        this.lblMb1.Location = new System.Drawing.Point(287, 84);
	        this.lblMb1.Name = "lblMb1";
	        this.lblMb1.Size = new System.Drawing.Size(32, 11);
	        this.lblMb1.TabIndex = 5;
	        this.lblMb1.Text = "Mb";
	        this.lblMb1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        // 
	        // numMaxSize
	        // 
	        this.numMaxSize.Location = new System.Drawing.Point(159, 76);
	        this.numMaxSize.Minimum = new decimal(new int[] {
	                    1,
	                    0,
	                    0,
	                    0});
	        this.numMaxSize.Name = "numMaxSize";
	        this.numMaxSize.TabIndex = 4;
	        this.numMaxSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	        this.numMaxSize.Value = new decimal(new int[] {
	                    1,
	                    0,
	                    0,
	                    0});
	        this.numMaxSize.Leave += new System.EventHandler(this.numMaxSize_Leave);
	        // 
	        // lblMax1
	        // 
	        this.lblMax1.ForeColor = System.Drawing.Color.Black;
	        this.lblMax1.Location = new System.Drawing.Point(8, 79);
	        this.lblMax1.Name = "lblMax1";
	        this.lblMax1.Size = new System.Drawing.Size(144, 18);
	        this.lblMax1.TabIndex = 3;
	        this.lblMax1.Text = "Maximum file size:";
	        this.lblMax1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // butBrowse
	        // 
	        this.butBrowse.ForeColor = System.Drawing.Color.Black;
	        this.butBrowse.Location = new System.Drawing.Point(536, 17);
	        this.butBrowse.Name = "butBrowse";
	        this.butBrowse.Size = new System.Drawing.Size(104, 23);
	        this.butBrowse.TabIndex = 1;
	        this.butBrowse.Text = "Browse ...";
	        this.butBrowse.Click += new System.EventHandler(this.butBrowse_Click);
	        // 
	        // label3
	        // 
	        this.label3.ForeColor = System.Drawing.Color.Black;
	        this.label3.Location = new System.Drawing.Point(8, 22);
	        this.label3.Name = "label3";
	        this.label3.Size = new System.Drawing.Size(144, 18);
	        this.label3.TabIndex = 1;
	        this.label3.Text = "File Path:";
	        this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // chkAviTextOverlay
	        // 
	        this.chkAviTextOverlay.ForeColor = System.Drawing.Color.Black;
	        this.chkAviTextOverlay.Location = new System.Drawing.Point(323, 105);
	        this.chkAviTextOverlay.Name = "chkAviTextOverlay";
	        this.chkAviTextOverlay.Size = new System.Drawing.Size(144, 21);
	        this.chkAviTextOverlay.TabIndex = 17;
	        this.chkAviTextOverlay.Text = "Text Overlay";
	        this.chkAviTextOverlay.CheckedChanged += new System.EventHandler(this.chkAviTextOverlay_CheckedChanged);
	        // 
	        // gbPlayOptions
	        // 
	        this.gbPlayOptions.Controls.Add(this.dtPicker1);
	        this.gbPlayOptions.Controls.Add(this.label16);
	        this.gbPlayOptions.Controls.Add(this.label13);
	        this.gbPlayOptions.Controls.Add(this.dtPicker2);
	        this.gbPlayOptions.Controls.Add(this.cboSelChannel);
	        this.gbPlayOptions.Controls.Add(this.label2);
	        this.gbPlayOptions.Controls.Add(this.label1);
	        this.gbPlayOptions.ForeColor = System.Drawing.Color.Blue;
	        this.gbPlayOptions.Location = new System.Drawing.Point(8, 143);
	        this.gbPlayOptions.Name = "gbPlayOptions";
	        this.gbPlayOptions.Size = new System.Drawing.Size(664, 56);
	        this.gbPlayOptions.TabIndex = 4;
	        this.gbPlayOptions.TabStop = false;
	        this.gbPlayOptions.Text = "Play Options";
	        // 
	        // dtPicker1
	        // 
	        this.dtPicker1.CustomFormat = "MM/dd/yyyy";
	        this.dtPicker1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
	        this.dtPicker1.Location = new System.Drawing.Point(223, 24);
	        this.dtPicker1.Name = "dtPicker1";
	        this.dtPicker1.Size = new System.Drawing.Size(90, 22);
	        this.dtPicker1.TabIndex = 8;
	        // 
	        // label16
	        // 
	        this.label16.ForeColor = System.Drawing.Color.Black;
	        this.label16.Location = new System.Drawing.Point(310, 25);
	        this.label16.Name = "label16";
	        this.label16.Size = new System.Drawing.Size(72, 19);
	        this.label16.TabIndex = 7;
	        this.label16.Text = "HH/MM/SS";
	        this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
	        // 
	        // label13
	        // 
	        this.label13.ForeColor = System.Drawing.Color.Black;
	        this.label13.Location = new System.Drawing.Point(133, 25);
	        this.label13.Name = "label13";
	        this.label13.Size = new System.Drawing.Size(90, 19);
	        this.label13.TabIndex = 6;
	        this.label13.Text = "MM/DD/YYYY";
	        this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
	        // 
	        // dtPicker2
	        // 
	        this.dtPicker2.CustomFormat = "HH:mm:ss";
	        this.dtPicker2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
	        this.dtPicker2.Location = new System.Drawing.Point(386, 24);
	        this.dtPicker2.Name = "dtPicker2";
	        this.dtPicker2.ShowUpDown = true;
	        this.dtPicker2.Size = new System.Drawing.Size(80, 22);
	        this.dtPicker2.TabIndex = 1;
	        // 
	        // cboSelChannel
	        //
	        this.cboSelChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
	        this.cboSelChannel.Location = new System.Drawing.Point(600, 24);
	        this.cboSelChannel.Name = "cboSelChannel";
	        this.cboSelChannel.Size = new System.Drawing.Size(56, 22);
	        this.cboSelChannel.TabIndex = 2;
	        // 
	        // label2
	        // 
	        this.label2.ForeColor = System.Drawing.Color.Black;
	        this.label2.Location = new System.Drawing.Point(468, 25);
	        this.label2.Name = "label2";
	        this.label2.Size = new System.Drawing.Size(124, 19);
	        this.label2.TabIndex = 1;
	        this.label2.Text = "Channel Number:";
	        this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // label1
	        // 
	        this.label1.ForeColor = System.Drawing.Color.Black;
	        this.label1.Location = new System.Drawing.Point(3, 24);
	        this.label1.Name = "label1";
	        this.label1.Size = new System.Drawing.Size(133, 19);
	        this.label1.TabIndex = 0;
	        this.label1.Tag = "";
	        this.label1.Text = "Time to play:";
	        this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // tpEdit
	        // 
	        this.tpEdit.Controls.Add(this.pnlEditor);
	        this.tpEdit.Controls.Add(this.pnlOpen);
	        this.tpEdit.Location = new System.Drawing.Point(4, 23);
	        this.tpEdit.Name = "tpEdit";
	        this.tpEdit.Size = new System.Drawing.Size(674, 557);
	        this.tpEdit.TabIndex = 1;
	        this.tpEdit.Text = "Edit AVI";
	        // 
	        // pnlEditor
	        // 
	        this.pnlEditor.Controls.Add(this.butCancelEdit);
	        this.pnlEditor.Controls.Add(this.butSaveEditFile);
	        this.pnlEditor.Controls.Add(this.groupBox2);
	        this.pnlEditor.Controls.Add(this.gbChangeFrameRate);
	        this.pnlEditor.Location = new System.Drawing.Point(8, 104);
	        this.pnlEditor.Name = "pnlEditor";
	        this.pnlEditor.Size = new System.Drawing.Size(664, 448);
	        this.pnlEditor.TabIndex = 1;
	        // 
	        // butCancelEdit
	        // 
	        this.butCancelEdit.Location = new System.Drawing.Point(341, 421);
	        this.butCancelEdit.Name = "butCancelEdit";
	        this.butCancelEdit.Size = new System.Drawing.Size(152, 23);
	        this.butCancelEdit.TabIndex = 4;
	        this.butCancelEdit.Text = "Cancel Edit";
	        this.butCancelEdit.Click += new System.EventHandler(this.butCancelEdit_Click);
	        // 
	        // butSaveEditFile
	        // 
	        this.butSaveEditFile.Location = new System.Drawing.Point(164, 421);
	        this.butSaveEditFile.Name = "butSaveEditFile";
	        this.butSaveEditFile.Size = new System.Drawing.Size(152, 23);
	        this.butSaveEditFile.TabIndex = 3;
	        this.butSaveEditFile.Text = "Save to New File";
	        this.butSaveEditFile.Click += new System.EventHandler(this.butSaveEditFile_Click);
	        // 
	        // groupBox2
	        // 
	        this.groupBox2.Controls.Add(this.lblTimeSpan);
	        this.groupBox2.Controls.Add(this.lblCurFrame);
	        this.groupBox2.Controls.Add(this.progressBar1);
	        this.groupBox2.Controls.Add(this.butStopPreview);
	        this.groupBox2.Controls.Add(this.butPlayPreview);
	        this.groupBox2.Controls.Add(this.lblFrameIndex);
	        this.groupBox2.Controls.Add(this.Lable16);
	        this.groupBox2.Controls.Add(this.picPreview);
	        this.groupBox2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
	        this.groupBox2.ForeColor = System.Drawing.Color.Blue;
	        this.groupBox2.Location = new System.Drawing.Point(8, 71);
	        this.groupBox2.Name = "groupBox2";
	        this.groupBox2.Size = new System.Drawing.Size(656, 344);
	        this.groupBox2.TabIndex = 2;
	        this.groupBox2.TabStop = false;
	        this.groupBox2.Text = "File Preview";
	        // 
	        // lblTimeSpan
	        // 
	        this.lblTimeSpan.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.lblTimeSpan.ForeColor = System.Drawing.Color.Black;
	        this.lblTimeSpan.Location = new System.Drawing.Point(568, 317);
	        this.lblTimeSpan.Name = "lblTimeSpan";
	        this.lblTimeSpan.Size = new System.Drawing.Size(64, 16);
	        this.lblTimeSpan.TabIndex = 11;
	        this.lblTimeSpan.Text = "00:00:00";
	        this.lblTimeSpan.TextAlign = System.Drawing.ContentAlignment.BottomRight;
	        // 
	        // lblCurFrame
	        // 
	        this.lblCurFrame.ForeColor = System.Drawing.Color.MidnightBlue;
	        this.lblCurFrame.Location = new System.Drawing.Point(480, 320);
	        this.lblCurFrame.Name = "lblCurFrame";
	        this.lblCurFrame.Size = new System.Drawing.Size(80, 15);
	        this.lblCurFrame.TabIndex = 10;
	        this.lblCurFrame.Text = "0";
	        // 
	        // progressBar1
	        // 
	        this.progressBar1.Location = new System.Drawing.Point(0, 296);
	        this.progressBar1.Name = "progressBar1";
	        this.progressBar1.Size = new System.Drawing.Size(648, 16);
	        this.progressBar1.TabIndex = 7;
	        // 
	        // butStopPreview
	        // 
	        this.butStopPreview.ForeColor = System.Drawing.SystemColors.ControlText;
	        this.butStopPreview.Location = new System.Drawing.Point(147, 317);
	        this.butStopPreview.Name = "butStopPreview";
	        this.butStopPreview.Size = new System.Drawing.Size(112, 23);
	        this.butStopPreview.TabIndex = 5;
	        this.butStopPreview.Text = "Stop";
	        this.butStopPreview.Click += new System.EventHandler(this.butStopPreview_Click);
	        // 
	        // butPlayPreview
	        // 
	        this.butPlayPreview.ForeColor = System.Drawing.SystemColors.ControlText;
	        this.butPlayPreview.Location = new System.Drawing.Point(24, 317);
	        this.butPlayPreview.Name = "butPlayPreview";
	        this.butPlayPreview.Size = new System.Drawing.Size(112, 23);
	        this.butPlayPreview.TabIndex = 4;
	        this.butPlayPreview.Text = "Start";
	        this.butPlayPreview.Click += new System.EventHandler(this.butPlayPreview_Click);
	        // 
	        // lblFrameIndex
	        // 
	        this.lblFrameIndex.ForeColor = System.Drawing.SystemColors.ControlText;
	        this.lblFrameIndex.Location = new System.Drawing.Point(304, 320);
	        this.lblFrameIndex.Name = "lblFrameIndex";
	        this.lblFrameIndex.Size = new System.Drawing.Size(16, 16);
	        this.lblFrameIndex.TabIndex = 3;
	        this.lblFrameIndex.Text = "0";
	        this.lblFrameIndex.Visible = false;
	        this.lblFrameIndex.TextChanged += new System.EventHandler(this.lblFrameIndex_TextChanged);
	        // 
	        // Lable16
	        // 
	        this.Lable16.ForeColor = System.Drawing.SystemColors.ControlText;
	        this.Lable16.Location = new System.Drawing.Point(328, 320);
	        this.Lable16.Name = "Lable16";
	        this.Lable16.Size = new System.Drawing.Size(136, 16);
	        this.Lable16.TabIndex = 2;
	        this.Lable16.Text = "Current Frame ";
	        this.Lable16.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // picPreview
	        // 
	        this.picPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
	                    | System.Windows.Forms.AnchorStyles.Left)
	                    | System.Windows.Forms.AnchorStyles.Right));
	        this.picPreview.BackColor = System.Drawing.Color.Navy;
	        this.picPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.picPreview.Location = new System.Drawing.Point(100, 15);
	        this.picPreview.Name = "picPreview";
	        this.picPreview.Size = new System.Drawing.Size(456, 272);
	        this.picPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
	        this.picPreview.TabIndex = 1;
	        this.picPreview.TabStop = false;
	        // 
	        // gbChangeFrameRate
	        // 
	        this.gbChangeFrameRate.Controls.Add(this.label12);
	        this.gbChangeFrameRate.Controls.Add(this.numEditFrameRate);
	        this.gbChangeFrameRate.Controls.Add(this.label11);
	        this.gbChangeFrameRate.Controls.Add(this.lblTotalFrames);
	        this.gbChangeFrameRate.Controls.Add(this.label15);
	        this.gbChangeFrameRate.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
	        this.gbChangeFrameRate.ForeColor = System.Drawing.Color.Blue;
	        this.gbChangeFrameRate.Location = new System.Drawing.Point(8, 8);
	        this.gbChangeFrameRate.Name = "gbChangeFrameRate";
	        this.gbChangeFrameRate.Size = new System.Drawing.Size(656, 56);
	        this.gbChangeFrameRate.TabIndex = 0;
	        this.gbChangeFrameRate.TabStop = false;
	        this.gbChangeFrameRate.Text = "Frame Rate Modification";
	        // 
	        // label12
	        // 
	        this.label12.ForeColor = System.Drawing.Color.Black;
	        this.label12.Location = new System.Drawing.Point(264, 31);
	        this.label12.Name = "label12";
	        this.label12.Size = new System.Drawing.Size(35, 12);
	        this.label12.TabIndex = 9;
	        this.label12.Text = "FPS";
	        this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        // 
	        // numEditFrameRate
	        // 
	        this.numEditFrameRate.Location = new System.Drawing.Point(144, 24);
	        this.numEditFrameRate.Maximum = new decimal(new int[] {
	                    15,
	                    0,
	                    0,
	                    0});
	        this.numEditFrameRate.Minimum = new decimal(new int[] {
	                    1,
	                    0,
	                    0,
	                    0});
	        this.numEditFrameRate.Name = "numEditFrameRate";
	        this.numEditFrameRate.TabIndex = 8;
	        this.numEditFrameRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	        this.numEditFrameRate.Value = new decimal(new int[] {
	                    1,
	                    0,
	                    0,
	                    0});
	        this.numEditFrameRate.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numEditFrameRate_KeyUp);
	        this.numEditFrameRate.Leave += new System.EventHandler(this.numEditFrameRate_Leave);
	        // 
	        // label11
	        // 
	        this.label11.ForeColor = System.Drawing.Color.Black;
	        this.label11.Location = new System.Drawing.Point(8, 24);
	        this.label11.Name = "label11";
	        this.label11.Size = new System.Drawing.Size(136, 23);
	        this.label11.TabIndex = 7;
	        this.label11.Text = "Frame Rate :";
	        this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // lblTotalFrames
	        // 
	        this.lblTotalFrames.ForeColor = System.Drawing.Color.MidnightBlue;
	        this.lblTotalFrames.Location = new System.Drawing.Point(480, 28);
	        this.lblTotalFrames.Name = "lblTotalFrames";
	        this.lblTotalFrames.Size = new System.Drawing.Size(115, 16);
	        this.lblTotalFrames.TabIndex = 9;
	        this.lblTotalFrames.Text = "0";
	        // 
	        // label15
	        // 
	        this.label15.ForeColor = System.Drawing.SystemColors.ControlText;
	        this.label15.Location = new System.Drawing.Point(360, 28);
	        this.label15.Name = "label15";
	        this.label15.Size = new System.Drawing.Size(112, 16);
	        this.label15.TabIndex = 8;
	        this.label15.Text = "Total frames";
	        this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // pnlOpen
	        // 
	        this.pnlOpen.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.pnlOpen.Controls.Add(this.btnOpenEditFile);
	        this.pnlOpen.Controls.Add(this.butBrowse2);
	        this.pnlOpen.Controls.Add(this.txtEditAviFile);
	        this.pnlOpen.Controls.Add(this.label10);
	        this.pnlOpen.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
	        this.pnlOpen.Location = new System.Drawing.Point(8, 16);
	        this.pnlOpen.Name = "pnlOpen";
	        this.pnlOpen.Size = new System.Drawing.Size(664, 80);
	        this.pnlOpen.TabIndex = 0;
	        // 
	        // btnOpenEditFile
	        // 
	        this.btnOpenEditFile.ForeColor = System.Drawing.Color.Maroon;
	        this.btnOpenEditFile.Location = new System.Drawing.Point(328, 43);
	        this.btnOpenEditFile.Name = "btnOpenEditFile";
	        this.btnOpenEditFile.Size = new System.Drawing.Size(192, 23);
	        this.btnOpenEditFile.TabIndex = 4;
	        this.btnOpenEditFile.Text = "Edit Selected File";
	        this.btnOpenEditFile.Click += new System.EventHandler(this.btnOpenEditFile_Click);
	        // 
	        // butBrowse2
	        // 
	        this.butBrowse2.ForeColor = System.Drawing.Color.Black;
	        this.butBrowse2.Location = new System.Drawing.Point(528, 10);
	        this.butBrowse2.Name = "butBrowse2";
	        this.butBrowse2.Size = new System.Drawing.Size(104, 23);
	        this.butBrowse2.TabIndex = 3;
	        this.butBrowse2.Text = "Browse ...";
	        this.butBrowse2.Click += new System.EventHandler(this.butBrowse2_Click);
	        // 
	        // txtEditAviFile
	        // 
	        this.txtEditAviFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.txtEditAviFile.Location = new System.Drawing.Point(112, 11);
	        this.txtEditAviFile.Name = "txtEditAviFile";
	        this.txtEditAviFile.Size = new System.Drawing.Size(408, 22);
	        this.txtEditAviFile.TabIndex = 1;
	        this.txtEditAviFile.Text = "";
	        // 
	        // label10
	        // 
	        this.label10.Location = new System.Drawing.Point(8, 10);
	        this.label10.Name = "label10";
	        this.label10.Size = new System.Drawing.Size(104, 23);
	        this.label10.TabIndex = 0;
	        this.label10.Text = "File Path:";
	        this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // tpBackupJPG
	        // 
	        this.tpBackupJPG.Controls.Add(this.statusBar2);
	        this.tpBackupJPG.Controls.Add(this.gbJpgPlayMonitor);
	        this.tpBackupJPG.Controls.Add(this.groupBox4);
	        this.tpBackupJPG.Controls.Add(this.gbJpgBackupSettings);
	        this.tpBackupJPG.Controls.Add(this.gbJpgPlayOptions);
	        this.tpBackupJPG.Location = new System.Drawing.Point(4, 23);
	        this.tpBackupJPG.Name = "tpBackupJPG";
	        this.tpBackupJPG.Size = new System.Drawing.Size(674, 557);
	        this.tpBackupJPG.TabIndex = 2;
	        this.tpBackupJPG.Text = "Backup to JPG";
	        // 
	        // statusBar2
	        // 
	        this.statusBar2.Location = new System.Drawing.Point(0, 535);
	        this.statusBar2.Name = "statusBar2";
	        this.statusBar2.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
	                    this.statusBarPanel5,
	                    this.statusBarPanel6,
	                    this.statusBarPanel7,
	                    this.statusBarPanel8});
	        this.statusBar2.ShowPanels = true;
	        this.statusBar2.Size = new System.Drawing.Size(674, 22);
	        this.statusBar2.TabIndex = 13;
	        // 
	        // statusBarPanel5
	        // 
	        this.statusBarPanel5.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
	        this.statusBarPanel5.ToolTipText = "Operation";
	        this.statusBarPanel5.Width = 10;
	        // 
	        // statusBarPanel6
	        // 
	        this.statusBarPanel6.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
	        this.statusBarPanel6.Text = "Free disk space :";
	        this.statusBarPanel6.ToolTipText = "Free disk space";
	        // 
	        // statusBarPanel7
	        // 
	        this.statusBarPanel7.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
	        this.statusBarPanel7.Text = "Total frames :";
	        this.statusBarPanel7.ToolTipText = "Total frames";
	        this.statusBarPanel7.Width = 83;
	        // 
	        // statusBarPanel8
	        // 
	        this.statusBarPanel8.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
	        this.statusBarPanel8.Text = "File size :";
	        this.statusBarPanel8.ToolTipText = "File size";
	        this.statusBarPanel8.Width = 62;
	        // 
	        // gbJpgPlayMonitor
	        // 
	        this.gbJpgPlayMonitor.Controls.Add(this.panel2);
	        this.gbJpgPlayMonitor.ForeColor = System.Drawing.Color.Blue;
	        this.gbJpgPlayMonitor.Location = new System.Drawing.Point(8, 200);
	        this.gbJpgPlayMonitor.Name = "gbJpgPlayMonitor";
	        this.gbJpgPlayMonitor.Size = new System.Drawing.Size(664, 288);
	        this.gbJpgPlayMonitor.TabIndex = 12;
	        this.gbJpgPlayMonitor.TabStop = false;
	        this.gbJpgPlayMonitor.Text = "Play monitor";
	        // 
	        // panel2
	        // 
	        this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
	                    | System.Windows.Forms.AnchorStyles.Left)
	                    | System.Windows.Forms.AnchorStyles.Right));
	        this.panel2.Controls.Add(this.dm2);
	        this.panel2.Location = new System.Drawing.Point(134, 38);
	        this.panel2.Name = "panel2";
	        this.panel2.Size = new System.Drawing.Size(396, 234);
	        this.panel2.TabIndex = 1;
	        // 
	        // dm2
	        // 
	        this.dm2.AllowDispTextInsertion = false;
	        this.dm2.BackColor = System.Drawing.SystemColors.Control;
	        this.dm2.ChannelMouseFocus = false;
	        this.dm2.DisplayCHBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
	        this.dm2.DisplayCHFontSize = 22F;
	        this.dm2.DisplayCHMode = lordaTor.DisplayChannelMode.All;
	        this.dm2.DisplayRecordData = ((short)(0));
	        this.dm2.DisplayRTBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
	        this.dm2.DisplayRTFontSize = 22F;
	        this.dm2.DivisionMode = lordaTor.DivisionMode.Division4;
	        this.dm2.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.dm2.Is3024MOneCh = false;
	        this.dm2.Location = new System.Drawing.Point(0, 0);
	        this.dm2.MonitorDiskFullWorkState = lordaTor.ImgDiskFullState.NoDiskFull;
	        this.dm2.MonitorMotionAlarmWorkState = lordaTor.ImgMotionAlarmState.NoMotion;
	        this.dm2.MonitorPlayRate = ((short)(0));
	        this.dm2.MonitorRecWorkState = lordaTor.ImgRecordState.NoRecord;
	        this.dm2.MonitorSensorAlarmWorkState = lordaTor.ImgSensorAlarmState.NoSensorAlarm;
	        this.dm2.MonitorTextInsIndex = ((byte)(0));
	        this.dm2.MonitorVlossWorkState = ((byte)(0xff));
	        this.dm2.MonitorWorkState = lordaTor.ImgWorkStatus.None;
	        this.dm2.Name = "dm2";
	        this.dm2.SequencePlayTimeOut = 10000;
	        this.dm2.SequencePlayUri = null;
	        this.dm2.Size = new System.Drawing.Size(396, 234);
	        this.dm2.TabIndex = 1;
	        this.dm2.VideoReceiver = null;
	        this.dm2.WebProxy = null;
	        // 
	        // groupBox4
	        // 
	        this.groupBox4.Controls.Add(this.butCloseJpg);
	        this.groupBox4.Controls.Add(this.butJpgPause);
	        this.groupBox4.Controls.Add(this.butJpgForward);
	        this.groupBox4.Controls.Add(this.butJpgReward);
	        this.groupBox4.Controls.Add(this.butJpgStartPlay);
	        this.groupBox4.Controls.Add(this.butJpgStopPlay);
	        this.groupBox4.Controls.Add(this.butStartBackupJpg);
	        this.groupBox4.Controls.Add(this.butStopBackupJpg);
	        this.groupBox4.Location = new System.Drawing.Point(8, 485);
	        this.groupBox4.Name = "groupBox4";
	        this.groupBox4.Size = new System.Drawing.Size(664, 45);
	        this.groupBox4.TabIndex = 11;
	        this.groupBox4.TabStop = false;
	        // 
	        // butCloseJpg
	        // 
	        this.butCloseJpg.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butCloseJpg.Location = new System.Drawing.Point(510, 16);
	        this.butCloseJpg.Name = "butCloseJpg";
	        this.butCloseJpg.Size = new System.Drawing.Size(144, 23);
	        this.butCloseJpg.TabIndex = 7;
	        this.butCloseJpg.Text = "Close";
	        this.butCloseJpg.Click += new System.EventHandler(this.butCloseJpg_Click);
	        // 
	        // butJpgPause
	        // 
	        this.butJpgPause.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butJpgPause.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
	        this.butJpgPause.ImageIndex = 2;
	        this.butJpgPause.ImageList = this.imglTools;
	        this.butJpgPause.Location = new System.Drawing.Point(38, 13);
	        this.butJpgPause.Name = "butJpgPause";
	        this.butJpgPause.Size = new System.Drawing.Size(26, 26);
	        this.butJpgPause.TabIndex = 1;
	        this.butJpgPause.TextAlign = System.Drawing.ContentAlignment.BottomRight;
	        this.toolTip1.SetToolTip(this.butJpgPause, "Pause");
	        this.butJpgPause.Click += new System.EventHandler(this.butJpgPause_Click);
	        // 
	        // butJpgForward
	        // 
	        this.butJpgForward.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butJpgForward.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
	        this.butJpgForward.ImageIndex = 5;
	        this.butJpgForward.ImageList = this.imglTools;
	        this.butJpgForward.Location = new System.Drawing.Point(128, 13);
	        this.butJpgForward.Name = "butJpgForward";
	        this.butJpgForward.Size = new System.Drawing.Size(26, 26);
	        this.butJpgForward.TabIndex = 4;
	        this.butJpgForward.TextAlign = System.Drawing.ContentAlignment.BottomRight;
	        this.toolTip1.SetToolTip(this.butJpgForward, "Forward");
	        this.butJpgForward.Click += new System.EventHandler(this.butJpgForward_Click);
	        // 
	        // butJpgReward
	        // 
	        this.butJpgReward.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butJpgReward.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
	        this.butJpgReward.ImageIndex = 4;
	        this.butJpgReward.ImageList = this.imglTools;
	        this.butJpgReward.Location = new System.Drawing.Point(98, 13);
	        this.butJpgReward.Name = "butJpgReward";
	        this.butJpgReward.Size = new System.Drawing.Size(26, 26);
	        this.butJpgReward.TabIndex = 3;
	        this.butJpgReward.TextAlign = System.Drawing.ContentAlignment.BottomRight;
	        this.toolTip1.SetToolTip(this.butJpgReward, "Rewind");
	        this.butJpgReward.Click += new System.EventHandler(this.butJpgReward_Click);
	        // 
	        // butJpgStartPlay
	        // 
	        this.butJpgStartPlay.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butJpgStartPlay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
	        this.butJpgStartPlay.ImageIndex = 0;
	        this.butJpgStartPlay.ImageList = this.imglTools;
	        this.butJpgStartPlay.Location = new System.Drawing.Point(8, 13);
	        this.butJpgStartPlay.Name = "butJpgStartPlay";
	        this.butJpgStartPlay.Size = new System.Drawing.Size(26, 26);
	        this.butJpgStartPlay.TabIndex = 0;
	        this.butJpgStartPlay.TextAlign = System.Drawing.ContentAlignment.BottomRight;
	        this.toolTip1.SetToolTip(this.butJpgStartPlay, "Play");
	        this.butJpgStartPlay.Click += new System.EventHandler(this.butJpgStartPlay_Click);
	        // 
	        // butJpgStopPlay
	        // 
	        this.butJpgStopPlay.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butJpgStopPlay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
	        this.butJpgStopPlay.ImageIndex = 3;
	        this.butJpgStopPlay.ImageList = this.imglTools;
	        this.butJpgStopPlay.Location = new System.Drawing.Point(68, 13);
	        this.butJpgStopPlay.Name = "butJpgStopPlay";
	        this.butJpgStopPlay.Size = new System.Drawing.Size(26, 26);
	        this.butJpgStopPlay.TabIndex = 2;
	        this.butJpgStopPlay.TextAlign = System.Drawing.ContentAlignment.BottomRight;
	        this.toolTip1.SetToolTip(this.butJpgStopPlay, "Stop");
	        this.butJpgStopPlay.Click += new System.EventHandler(this.butJpgStopPlay_Click);
	        // 
	        // butStartBackupJpg
	        // 
	        this.butStartBackupJpg.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butStartBackupJpg.Location = new System.Drawing.Point(206, 16);
	        this.butStartBackupJpg.Name = "butStartBackupJpg";
	        this.butStartBackupJpg.Size = new System.Drawing.Size(144, 23);
	        this.butStartBackupJpg.TabIndex = 5;
	        this.butStartBackupJpg.Text = "Start backup";
	        this.butStartBackupJpg.Click += new System.EventHandler(this.butStartBackupJpg_Click);
	        // 
	        // butStopBackupJpg
	        // 
	        this.butStopBackupJpg.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.butStopBackupJpg.Location = new System.Drawing.Point(358, 16);
	        this.butStopBackupJpg.Name = "butStopBackupJpg";
	        this.butStopBackupJpg.Size = new System.Drawing.Size(144, 23);
	        this.butStopBackupJpg.TabIndex = 6;
	        this.butStopBackupJpg.Text = "Stop backup";
	        this.butStopBackupJpg.Click += new System.EventHandler(this.butStopBackupJpg_Click);
	        // 
	        // gbJpgBackupSettings
	        // 
	        this.gbJpgBackupSettings.Controls.Add(this.chkJpgTextOverlay);
	        this.gbJpgBackupSettings.Controls.Add(this.chkJpgMarkChTitle);
	        this.gbJpgBackupSettings.Controls.Add(this.numJpgMaxFrame);
	        this.gbJpgBackupSettings.Controls.Add(this.label4);
	        this.gbJpgBackupSettings.Controls.Add(this.label5);
	        this.gbJpgBackupSettings.Controls.Add(this.chkJpgMarkRecTime);
	        this.gbJpgBackupSettings.Controls.Add(this.cboJpgFrameSize);
	        this.gbJpgBackupSettings.Controls.Add(this.label14);
	        this.gbJpgBackupSettings.Controls.Add(this.butJpgBrowse);
	        this.gbJpgBackupSettings.Controls.Add(this.label21);
	        this.gbJpgBackupSettings.Controls.Add(this.txtJpgPath);
	        this.gbJpgBackupSettings.ForeColor = System.Drawing.Color.Blue;
	        this.gbJpgBackupSettings.Location = new System.Drawing.Point(8, 7);
	        this.gbJpgBackupSettings.Name = "gbJpgBackupSettings";
	        this.gbJpgBackupSettings.Size = new System.Drawing.Size(664, 129);
	        this.gbJpgBackupSettings.TabIndex = 10;
	        this.gbJpgBackupSettings.TabStop = false;
	        this.gbJpgBackupSettings.Text = "Backup Settings";
	        // 
	        // chkJpgTextOverlay
	        // 
	        this.chkJpgTextOverlay.ForeColor = System.Drawing.Color.Black;
	        this.chkJpgTextOverlay.Location = new System.Drawing.Point(139, 99);
	        this.chkJpgTextOverlay.Name = "chkJpgTextOverlay";
	        this.chkJpgTextOverlay.Size = new System.Drawing.Size(144, 21);
	        this.chkJpgTextOverlay.TabIndex = 18;
	        this.chkJpgTextOverlay.Text = "Text Overlay";
	        this.chkJpgTextOverlay.CheckedChanged += new System.EventHandler(this.chkJpgTextOverlay_CheckedChanged);
	        // 
	        // chkJpgMarkChTitle
	        // 
	        this.chkJpgMarkChTitle.Checked = true;
	        this.chkJpgMarkChTitle.CheckState = System.Windows.Forms.CheckState.Checked;
	        this.chkJpgMarkChTitle.ForeColor = System.Drawing.Color.Black;
	        this.chkJpgMarkChTitle.Location = new System.Drawing.Point(488, 99);
	        this.chkJpgMarkChTitle.Name = "chkJpgMarkChTitle";
	        this.chkJpgMarkChTitle.Size = new System.Drawing.Size(168, 24);
	        this.chkJpgMarkChTitle.TabIndex = 16;
	        this.chkJpgMarkChTitle.Text = "Mark Channel Title";
	        this.chkJpgMarkChTitle.CheckedChanged += new System.EventHandler(this.chkJpgMarkChTitle_CheckedChanged);
	        // 
	        // numJpgMaxFrame
	        // 
	        this.numJpgMaxFrame.Location = new System.Drawing.Point(139, 65);
	        this.numJpgMaxFrame.Maximum = new decimal(new int[] {
	                    9999,
	                    0,
	                    0,
	                    0});
	        this.numJpgMaxFrame.Minimum = new decimal(new int[] {
	                    1,
	                    0,
	                    0,
	                    0});
	        this.numJpgMaxFrame.Name = "numJpgMaxFrame";
	        this.numJpgMaxFrame.TabIndex = 5;
	        this.numJpgMaxFrame.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	        this.numJpgMaxFrame.Value = new decimal(new int[] {
	                    100,
	                    0,
	                    0,
	                    0});
	        // 
	        // label4
	        // 
	        this.label4.ForeColor = System.Drawing.Color.Black;
	        this.label4.Location = new System.Drawing.Point(10, 67);
	        this.label4.Name = "label4";
	        this.label4.Size = new System.Drawing.Size(124, 18);
	        this.label4.TabIndex = 15;
	        this.label4.Text = "Maximum Frames:";
	        this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // label5
	        // 
	        this.label5.ForeColor = System.Drawing.Color.Black;
	        this.label5.Location = new System.Drawing.Point(572, 72);
	        this.label5.Name = "label5";
	        this.label5.Size = new System.Drawing.Size(56, 12);
	        this.label5.TabIndex = 14;
	        this.label5.Text = "pixels";
	        this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        // 
	        // chkJpgMarkRecTime
	        // 
	        this.chkJpgMarkRecTime.Checked = true;
	        this.chkJpgMarkRecTime.CheckState = System.Windows.Forms.CheckState.Checked;
	        this.chkJpgMarkRecTime.ForeColor = System.Drawing.Color.Black;
	        this.chkJpgMarkRecTime.Location = new System.Drawing.Point(312, 99);
	        this.chkJpgMarkRecTime.Name = "chkJpgMarkRecTime";
	        this.chkJpgMarkRecTime.Size = new System.Drawing.Size(176, 24);
	        this.chkJpgMarkRecTime.TabIndex = 6;
	        this.chkJpgMarkRecTime.Text = "Mark Date and Time";
	        this.chkJpgMarkRecTime.CheckedChanged += new System.EventHandler(this.chkJpgMarkRecTime_CheckedChanged);
	        // 
	        // cboJpgFrameSize
	        // 
	        this.cboJpgFrameSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
	        this.cboJpgFrameSize.Items.AddRange(new object[] {
	                    "720 x 480",
	                    "720 x 576",
	                    "160 x 120",
	                    "320 x 240",
	                    "640 x 480",
	                    "800 x 600"});
	        this.cboJpgFrameSize.Location = new System.Drawing.Point(488, 64);
	        this.cboJpgFrameSize.Name = "cboJpgFrameSize";
	        this.cboJpgFrameSize.Size = new System.Drawing.Size(80, 22);
	        this.cboJpgFrameSize.TabIndex = 3;
	        // 
	        // label14
	        // 
	        this.label14.ForeColor = System.Drawing.Color.Black;
	        this.label14.Location = new System.Drawing.Point(312, 67);
	        this.label14.Name = "label14";
	        this.label14.Size = new System.Drawing.Size(168, 20);
	        this.label14.TabIndex = 11;
	        this.label14.Text = "Frame Dimension:";
	        this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // butJpgBrowse
	        // 
	        this.butJpgBrowse.ForeColor = System.Drawing.Color.Black;
	        this.butJpgBrowse.Location = new System.Drawing.Point(536, 24);
	        this.butJpgBrowse.Name = "butJpgBrowse";
	        this.butJpgBrowse.Size = new System.Drawing.Size(104, 23);
	        this.butJpgBrowse.TabIndex = 1;
	        this.butJpgBrowse.Text = "Browse ...";
	        this.butJpgBrowse.Click += new System.EventHandler(this.butJpgBrowse_Click);
	        // 
	        // label21
	        // 
	        this.label21.ForeColor = System.Drawing.Color.Black;
	        this.label21.Location = new System.Drawing.Point(10, 30);
	        this.label21.Name = "label21";
	        this.label21.Size = new System.Drawing.Size(124, 18);
	        this.label21.TabIndex = 1;
	        this.label21.Text = "Folder Path:";
	        this.label21.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // txtJpgPath
	        // 
	        this.txtJpgPath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.txtJpgPath.Location = new System.Drawing.Point(139, 24);
	        this.txtJpgPath.Name = "txtJpgPath";
	        this.txtJpgPath.ReadOnly = true;
	        this.txtJpgPath.Size = new System.Drawing.Size(389, 22);
	        this.txtJpgPath.TabIndex = 0;
	        this.txtJpgPath.Text = "C:\\";
	        // 
	        // gbJpgPlayOptions
	        // 
	        this.gbJpgPlayOptions.Controls.Add(this.label22);
	        this.gbJpgPlayOptions.Controls.Add(this.label23);
	        this.gbJpgPlayOptions.Controls.Add(this.JpgdtPicker2);
	        this.gbJpgPlayOptions.Controls.Add(this.JpgdtPicker1);
	        this.gbJpgPlayOptions.Controls.Add(this.cboJpgSelChannel);
	        this.gbJpgPlayOptions.Controls.Add(this.label24);
	        this.gbJpgPlayOptions.Controls.Add(this.label25);
	        this.gbJpgPlayOptions.ForeColor = System.Drawing.Color.Blue;
	        this.gbJpgPlayOptions.Location = new System.Drawing.Point(8, 143);
	        this.gbJpgPlayOptions.Name = "gbJpgPlayOptions";
	        this.gbJpgPlayOptions.Size = new System.Drawing.Size(664, 56);
	        this.gbJpgPlayOptions.TabIndex = 9;
	        this.gbJpgPlayOptions.TabStop = false;
	        this.gbJpgPlayOptions.Text = "Play Options";
	        // 
	        // label22
	        // 
	        this.label22.ForeColor = System.Drawing.Color.Black;
	        this.label22.Location = new System.Drawing.Point(310, 25);
	        this.label22.Name = "label22";
	        this.label22.Size = new System.Drawing.Size(72, 19);
	        this.label22.TabIndex = 7;
	        this.label22.Text = "HH/MM/SS";
	        this.label22.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
	        // 
	        // label23
	        // 
	        this.label23.ForeColor = System.Drawing.Color.Black;
	        this.label23.Location = new System.Drawing.Point(133, 25);
	        this.label23.Name = "label23";
	        this.label23.Size = new System.Drawing.Size(90, 19);
	        this.label23.TabIndex = 6;
	        this.label23.Text = "MM/DD/YYYY";
	        this.label23.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
	        // 
	        // JpgdtPicker2
	        // 
	        this.JpgdtPicker2.CustomFormat = "HH:mm:ss";
	        this.JpgdtPicker2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
	        this.JpgdtPicker2.Location = new System.Drawing.Point(386, 24);
	        this.JpgdtPicker2.Name = "JpgdtPicker2";
	        this.JpgdtPicker2.ShowUpDown = true;
	        this.JpgdtPicker2.Size = new System.Drawing.Size(80, 22);
	        this.JpgdtPicker2.TabIndex = 1;
	        // 
	        // JpgdtPicker1
	        // 
	        this.JpgdtPicker1.CustomFormat = "MM/dd/yyyy";
	        this.JpgdtPicker1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
	        this.JpgdtPicker1.Location = new System.Drawing.Point(223, 24);
	        this.JpgdtPicker1.Name = "JpgdtPicker1";
	        this.JpgdtPicker1.Size = new System.Drawing.Size(90, 22);
	        this.JpgdtPicker1.TabIndex = 0;
	        // 
	        // cboJpgSelChannel
	        //
	        this.cboJpgSelChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
	        this.cboJpgSelChannel.Location = new System.Drawing.Point(600, 24);
	        this.cboJpgSelChannel.Name = "cboJpgSelChannel";
	        this.cboJpgSelChannel.Size = new System.Drawing.Size(56, 22);
	        this.cboJpgSelChannel.TabIndex = 2;
	        // 
	        // label24
	        // 
	        this.label24.ForeColor = System.Drawing.Color.Black;
	        this.label24.Location = new System.Drawing.Point(468, 25);
	        this.label24.Name = "label24";
	        this.label24.Size = new System.Drawing.Size(124, 19);
	        this.label24.TabIndex = 1;
	        this.label24.Text = "Channel Number:";
	        this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // label25
	        // 
	        this.label25.ForeColor = System.Drawing.Color.Black;
	        this.label25.Location = new System.Drawing.Point(1, 24);
	        this.label25.Name = "label25";
	        this.label25.Size = new System.Drawing.Size(133, 19);
	        this.label25.TabIndex = 0;
	        this.label25.Text = "Time to play:";
	        this.label25.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	        // 
	        // frmBackup
	        // 
	        this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
	        this.ClientSize = new System.Drawing.Size(682, 584);
	        this.Controls.Add(this.tabBackup);
	        this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
	        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
	        this.MaximizeBox = false;
	        this.MinimizeBox = false;
	        this.Name = "frmBackup";
	        this.ShowInTaskbar = false;
	        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
	        this.Text = "Backup to the AVI file";
	        this.Closing += new System.ComponentModel.CancelEventHandler(this.frmBackup_Closing);
	        this.Load += new System.EventHandler(this.frmBackup_Load);
	        this.tabBackup.ResumeLayout(false);
	        this.tpBackup.ResumeLayout(false);
	        this.gbPlayMonitor.ResumeLayout(false);
	        this.panel1.ResumeLayout(false);
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).EndInit();
	        this.groupBox3.ResumeLayout(false);
	        this.gbBackupSettings.ResumeLayout(false);
	        ((System.ComponentModel.ISupportInitialize)(this.numMaxFrame)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this.numFrameRate)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this.numMaxSize)).EndInit();
	        this.gbPlayOptions.ResumeLayout(false);
	        this.tpEdit.ResumeLayout(false);
	        this.pnlEditor.ResumeLayout(false);
	        this.groupBox2.ResumeLayout(false);
	        this.gbChangeFrameRate.ResumeLayout(false);
	        ((System.ComponentModel.ISupportInitialize)(this.numEditFrameRate)).EndInit();
	        this.pnlOpen.ResumeLayout(false);
	        this.tpBackupJPG.ResumeLayout(false);
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel5)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel6)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel7)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel8)).EndInit();
	        this.gbJpgPlayMonitor.ResumeLayout(false);
	        this.panel2.ResumeLayout(false);
	        this.groupBox4.ResumeLayout(false);
	        this.gbJpgBackupSettings.ResumeLayout(false);
	        ((System.ComponentModel.ISupportInitialize)(this.numJpgMaxFrame)).EndInit();
	        this.gbJpgPlayOptions.ResumeLayout(false);
	        this.ResumeLayout(false);
	    }
	}
}
