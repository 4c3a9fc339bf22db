using System;
using System.Net;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.IO;
using lordaTor.AudioPlayer;
using Melralin.BlackBox;

namespace lordaTor
{
	public class DivisionMonitor : System.Windows.Forms.UserControl
	{
		private const string MCODE_3016 = "2234";
		private const string MCODE_3009 = "2235";
		private const string MCODE_3004 = "2236";
		private const string MCODE_3226 = "2244";
		private const string MCODE_3229 = "2245";
		private const string MCODE_3224 = "2246";
		private const string MCODE_3024 = "1340";
		private const string MCODE_3014 = "1240";
		private const string MCODE_3021t = "1334";
		private System.Net.WebProxy m_WepProxy = null;
		private System.Threading.ManualResetEvent stopSoundEvent = null;
		private bool is3024MOneCh = false;
		public bool Is3024MOneCh
		{
			get { return this.is3024MOneCh; }
			set { this.is3024MOneCh = value; }
		}

		private DVRVideoReceiver myVideoReceiver = null;
		public DVRVideoReceiver VideoReceiver
		{
			get { return this.myVideoReceiver; }
			set
			{
				if (this.myVideoReceiver != null)
				{
					this.myVideoReceiver.Stop();
				}
				this.myVideoReceiver = value;
			}
		}	

		public Font PrintDateFont
		{
			get
			{
				if (this.printDateFont == null)
				{					
					this.printDateFont = new Font(DisplayRTFontFamily, this.mfDisplayRTFontSize);
				}
				return this.printDateFont;
			}
		}
		public Font PrintCHFont
		{
			get
			{
				if (this.printCHFont == null)
				{
					this.printCHFont = new Font(DisplayCHFontFamily, this.mfDisplayCHFontSize);
				}
				return this.printCHFont;
			}
		}
		private Font printDateFont = null;
		private Font printCHFont = null;
		public enum ChannelStatus
		{
			Close,
			Run,
			Pause,
			Stop
		}
		public DivisionMonitor()
		{			
			InitializeComponent();
			#region Initialize Properties
			mDivisionMode = DivisionMode.Division16;
			miChannelBorderWidth = 1;
			mChannelBorderColor = Color.White;
			mChannelScreenColor = Color.Black;
			mChannelHoverColor = Color.Red;
			mChannelMouseFocus = true;
			mChannelsSizeMode = ImageSizeMode.StretchImage;
			mChannelBrandImage = null;
			mDisplayChannelMode = DisplayChannelMode.All;
			mDisplayCHColor = Color.FromArgb(125,255,0,0);
			mDisplayCHBorderColor = Color.FromArgb(255,255,255);
			mfDisplayCHFontSize = 16;
			mDisplayCHFontFamily = new FontFamily("Arial Black");
			mAlarmBuzzerOn = true;
			mDisplayRecordTime = true;
			mDisplayRecordData = 0;
			mDisplayRTColor = Color.FromArgb(125,255,0,0);
			mDisplayRTBorderColor = Color.FromArgb(255,255,255);
			mfDisplayRTFontSize = 16;
			mDisplayRTFontFamily = new FontFamily("Arial Black");
			this.mImgWorkState = ImgWorkStatus.None;			
			this.mImgPlayRate = 0;
			this.strMachineCode = DivisionMonitor.MCODE_3016;			
			this.mbSupportMultiPlay = true;
			this.mbUseMultiPlay = true;
			this.miSequencePlayTimeOut = 10000;
			this.MonitorVlossWorkState = 0xFF;
			SetDivision(mDivisionMode);
			#endregion
			#region 聲音初始化
			SyncRoot = new object();
			mImgChannelsSensorAlarmState = new bool[DVRUtil.ViewerMaxChannel];
			setAllChannelsAlarmSoundSensor(false);
			mImgChannelsMotionAlarmState = new bool[DVRUtil.ViewerMaxChannel];
			setAllChannelsAlarmSoundMotion(false);
			mImgChannelsTextExecption = new bool[DVRUtil.ViewerMaxChannel];
			setAllChannelsTextExecption(false);
			this.mAllowDispTextIns = false;

			#endregion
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
		#region Component Designer generated code
		private System.ComponentModel.Container components = null;	

		private void InitializeComponent()
		{
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Name = "DivisionMonitor";
			this.Resize += new System.EventHandler(this.DivisionMonitor_Resize);

		}
		#endregion
		#region Properties ============================================================
		[ 
		DefaultValue(1),			
		Description("設定或取得所有頻道(Channel)的邊界寬度"),
		Category("Channels Setting")]		
		public int ChannelsBorderWidth
		{
			get
			{				
				return miChannelBorderWidth;
			}
			set
			{
				if (value <= 0 | value > 10)
				{
					throw new Exception("The Width of ChannelsBorder Property Must be in 0 to 10");
				}				
				miChannelBorderWidth = value;		
				SetDivision(mDivisionMode);
			}
		}	
		[ 
		DefaultValue(typeof(Color), "White"),		
		Category("Channels Setting"),
		Description("設定或取得所有頻道(Channel)的邊界顏色")]                 
		public Color ChannelsBorderColor
		{
			get
			{
				return mChannelBorderColor;
			}
			set
			{
				mChannelBorderColor = value;	
				foreach (Channel ch in mChannels)
				{
					ch.BorderControl.BackColor = mChannelBorderColor;
				}
			}
		}		
		[ 
		Description("設定或取得所有頻道畫面的預設背景色"),  
		Category("Channels Setting"),
		DefaultValue(typeof(Color), "Black") ]
		public Color ChannelsScreenColor
		{
			get
			{
				return mChannelScreenColor;
			}
			set
			{
				mChannelScreenColor = value;
				foreach (Channel ch in mChannels)
				{
					ch.ScreenControl.BackColor = mChannelScreenColor;
				}
			}
		}		
		private Image mChannelBrandImage;                  		
		[
		Category("Channels Setting"),
		Description("設定或取得所有頻道畫面的商標圖片,可於無顯示影像圖片時顯示"),
		DefaultValue(typeof(Image), null)]
		public Image ChannelBrandImage
		{
			get
			{
				return mChannelBrandImage;
			}
			set
			{
				mChannelBrandImage = value;
				foreach (Channel ch in mChannels)
				{
					ch.BrandImage = mChannelBrandImage;
				}
			}
		}	
		private bool mAlarmBuzzerOn = true;
		[
		Description("設定或取得發生Alarm 時是否需要Buzzer"),
		Category("Channels Setting"),
		DefaultValue(true)]
		public bool AlarmBuzzerOn
		{
			get{return mAlarmBuzzerOn;}
			set
			{
				mAlarmBuzzerOn = value;
				if (!mAlarmBuzzerOn)
				{
					StopDetectAlarm();
				}
			}
		}
		private bool mChannelMouseFocus;
		[ 
		Category("Channels Setting"),
		Description("設定或取得當滑鼠移過頻道畫面時的邊界是否變更顏色"),
		DefaultValue(true)]
		public bool ChannelMouseFocus
		{
			get
			{
				return mChannelMouseFocus;
			}
			set 
			{
				mChannelMouseFocus = value;
			}
		}
		private int miChannelBorderWidth;
		private Color mChannelBorderColor;
		private Color mChannelScreenColor;
		private Color mChannelHoverColor;	                
		[ 		
		Description("設定或取得當滑鼠移過頻道畫面時的邊界顏色"),
		Category("Channels Setting"),
		DefaultValue(typeof(Color), "Red")
		]
		public Color ChannelHoverColor
		{
			get{return this.mChannelHoverColor;}
			set{mChannelHoverColor = value;}
		}	
		private ImageSizeMode mChannelsSizeMode;
		[ 
		Description("設定或取得置放影像圖片時的SizeMode"),
		Category("Channels Setting"),
		DefaultValue(typeof(ImageSizeMode), "StretchImage")]                  
		public ImageSizeMode ChannelsSizeMode
		{
			get
			{
				return mChannelsSizeMode;
			}
			set
			{
				mChannelsSizeMode = value;
				foreach (Channel ch in mChannels)
				{
					ch.ScreenControl.SizeMode = GetRealSizeMode(mChannelsSizeMode);
				}
			}
		}	
		private  DisplayChannelMode mDisplayChannelMode;	               
		[ 		
		Description("設定或取得頻道左下角應該顯示的頻道字串"),
		DefaultValue(typeof(DisplayChannelMode), "All"),
		Category("Channels Setting")]
		public DisplayChannelMode DisplayCHMode
		{
			get{return this.mDisplayChannelMode;}
			set{this.mDisplayChannelMode = value;}
		}
		private Color mDisplayCHColor;
		[
		Description("顯示頻道實際值使用的填充顏色"),
		Category("Channels Setting"),
		DefaultValue(typeof(Color), "125,255,0,0")]
		public Color DisplayCHColor
		{
			get{return this.mDisplayCHColor;}
			set{this.mDisplayCHColor = value;}
		}
		private Color mDisplayCHBorderColor;
		[
		Description("顯示頻道實際值使用的邊界顏色"),
		Category("Channels Setting"),
		DefaultValue(typeof(Color), "255,255,255")]
		public Color DisplayCHBorderColor
		{
			get{return this.mDisplayCHBorderColor;}
			set{this.mDisplayCHBorderColor = value;}
		}
		private FontFamily mDisplayCHFontFamily;
		[
		Description("顯示頻道實際值使用的字型"),
		Category("Channels Setting"),
		DefaultValue(typeof(FontFamily), "Arial Black")]
		public FontFamily DisplayCHFontFamily
		{
			get{return this.mDisplayCHFontFamily;}
			set{this.mDisplayCHFontFamily = value;}
		}
		private float mfDisplayCHFontSize;
		[Browsable(false)]
		public float DisplayCHFontSize
		{
			get{return this.mfDisplayCHFontSize;}
			set{this.mfDisplayCHFontSize = value;}
		}
		private short mDisplayRecordData = 0;
		[
		Description("設定或取得頻道右下角是否於Play 時日期格式"),
		Category("Channels Setting"),
		DefaultValue(typeof(bool), "true")]
		public short DisplayRecordData
		{
			get{return this.mDisplayRecordData;}
			set{this.mDisplayRecordData = value;}
		}
		private bool mDisplayRecordTime;	                
		[ 		
		Description("設定或取得頻道右下角是否於Play 時顯示記錄時間"),
		Category("Channels Setting"),
		DefaultValue(typeof(bool), "true")]
		public bool DisplayRecordTime
		{
			get{return mDisplayRecordTime;}
			set{mDisplayRecordTime = value;}
		}
		private Color mDisplayRTColor;
		[
		Description("顯示頻道記錄時間使用的填充顏色"),
		Category("Channels Setting"),
		DefaultValue(typeof(Color), "125,255,0,0")]
		public Color DisplayRTColor
		{
			get{return this.mDisplayRTColor;}
			set{this.mDisplayRTColor = value;}
		}
		private Color mDisplayRTBorderColor;
		[
		Description("顯示頻道記錄時間使用的邊界顏色"),
		Category("Channels Setting"),
		DefaultValue(typeof(Color), "255,255,255")]
		public Color DisplayRTBorderColor
		{
			get{return this.mDisplayRTBorderColor;}
			set{this.mDisplayRTBorderColor = value;}
		}
		private FontFamily mDisplayRTFontFamily;
		[
		Description("顯示頻道實際值使用的字型"),
		Category("Channels Setting"),
		DefaultValue(typeof(FontFamily), "Arial Black")]
		public FontFamily DisplayRTFontFamily
		{
			get{return this.mDisplayRTFontFamily;}
			set{this.mDisplayRTFontFamily = value;}
		}
		private float mfDisplayRTFontSize;
		[Browsable(false)]
		public float DisplayRTFontSize
		{
			get{return this.mfDisplayRTFontSize;}
			set{this.mfDisplayRTFontSize = value;}
		}
		private string strMachineCode = DivisionMonitor.MCODE_3016;
		[
		Description("設定 Monitor 的MachineCode,用以判斷不同的device"),
		Category("Monitor Setting"),
		DefaultValue(MCODE_3016)]
		public string TargetMachineCode
		{
			get{return this.strMachineCode;}
			set{this.strMachineCode = value;}
		}
		private bool mbSupportMultiPlay = true;
		[
		Description("是否支援多執行緒模式執行顯示," +
		"必須device能夠支援指定channel no 取圖"),
		Category("Monitor Setting"),
		DefaultValue(true)]
		public bool SupportMultiPlay
		{
			get{return this.mbSupportMultiPlay;}
			set
			{
				mbSupportMultiPlay = value;
				if (!mbSupportMultiPlay)
				{
					UseMultiPlay = false;
				}
			}
		}
		private bool mbUseMultiPlay = true;
		[
		Description("是否使用多執行緒模式執行顯示," +
		"SupportMultiPlay必須為true,才可設定此屬性為true"),
		Category("Monitor Setting"),
		DefaultValue(true)]
		public bool UseMultiPlay
		{
			get { return mbUseMultiPlay; }
			set
			{
				if (value && !mbSupportMultiPlay)
				{
					throw new InvalidOperationException("No Support MultiPlay");
				}
				mbUseMultiPlay = value;
			}
		}
		private DivisionMode mDivisionMode;
		[		
		Category("Monitor Setting"),
		Description("設定或取得螢幕(Monitor)的分割模式"),
		DefaultValue(typeof(DivisionMode), "Division16")]
		public DivisionMode DivisionMode 
		{
			get
			{
				return mDivisionMode;
			}
			set
			{
				mDivisionMode = value;
				AllClose();
				SetDivision(mDivisionMode);
				#region Adjust DisplayCHFontSize and DisplayRTFontSize
				switch (mDivisionMode)
				{
					case DivisionMode.Division1:
						mfDisplayCHFontSize = 22;
						mfDisplayRTFontSize = 22;
						break;
					case DivisionMode.Division4:
						mfDisplayCHFontSize = 18;
						mfDisplayRTFontSize = 18;
						break;
					case DivisionMode.Division9:
						mfDisplayCHFontSize = 16;
						mfDisplayRTFontSize = 16;
						break;
					case DivisionMode.Division16:
						mfDisplayCHFontSize = 14;
						mfDisplayRTFontSize = 14;
						break;
					case DivisionMode.Division6:
						mfDisplayCHFontSize = 16;
						mfDisplayRTFontSize = 16;
						break;
					case DivisionMode.Division8:
						mfDisplayCHFontSize = 16;
						mfDisplayRTFontSize = 16;
						break;
					case DivisionMode.Division10:
						mfDisplayCHFontSize = 14;
						mfDisplayRTFontSize = 14;
						break;
					case DivisionMode.Division13:
						mfDisplayCHFontSize = 14;
						mfDisplayRTFontSize = 14;
						break;
					default:						
						break;
				}
				// the print fonts are made again at the new sizes
				this.printDateFont = null;
				this.printCHFont = null;
				#endregion
			}
		}
		[Browsable(false)]
		public WebProxy WebProxy
		{
			get{return this.m_WepProxy;}
			set{this.m_WepProxy = value;}
		}
		private Uri uriSequencePlayUri = null;
		[Browsable(false)]
		public Uri SequencePlayUri
		{
			get{return this.uriSequencePlayUri;}
			set{this.uriSequencePlayUri = value;}
		}
		private int miSequencePlayTimeOut = 10000;
		public int SequencePlayTimeOut
		{
			get{return this.miSequencePlayTimeOut;}
			set{this.miSequencePlayTimeOut = value;}
		}
		private ImgWorkStatus mImgWorkState;
		[Browsable(false)]
		public ImgWorkStatus MonitorWorkState 
		{
			get{return this.mImgWorkState;}
			set{this.mImgWorkState = value;}
		}
		private ImgRecordState mImgRecWorkState;
		[Browsable(false)]
		public ImgRecordState MonitorRecWorkState 
		{
			get{return this.mImgRecWorkState;}
			set{this.mImgRecWorkState = value;}
		}
		private ImgSensorAlarmState mImgSensorAlarmState;
		[Browsable(false)]
		public ImgSensorAlarmState MonitorSensorAlarmWorkState 
		{
			get{return this.mImgSensorAlarmState;}
			set{this.mImgSensorAlarmState = value;}
		}
		private ImgMotionAlarmState mImgMotionAlarmState;
		[Browsable(false)]
		public ImgMotionAlarmState MonitorMotionAlarmWorkState 
		{
			get{return this.mImgMotionAlarmState;}
			set{this.mImgMotionAlarmState = value;}
		}

		private ImgDiskFullState mImgDiskFullState;
		[Browsable(false)]
		public ImgDiskFullState MonitorDiskFullWorkState
		{
			get{return this.mImgDiskFullState;}
			set{this.mImgDiskFullState = value;}
		}
		private byte mImgVlossState;
		public byte MonitorVlossWorkState
		{
			get{return this.mImgVlossState;}
			set{this.mImgVlossState = value;}
		}
		private byte mImgTextInsIndexState;
		public byte MonitorTextInsIndex
		{
			get{return this.mImgTextInsIndexState;}
			set{this.mImgTextInsIndexState = value;}
		}

		private short mImgPlayRate;
		[Browsable(false)]
		public short MonitorPlayRate
		{
			get{return this.mImgPlayRate;}
			set{this.mImgPlayRate = value;}
		}
		private ChannelsCollection mChannels;		
		[
		Browsable(false)]
		public ChannelsCollection Channels
		{
			get
			{
				return mChannels;
			}
		}
		
		private bool[] mImgChannelsSensorAlarmState;
		private bool[] mImgChannelsMotionAlarmState;		
		private bool[] mImgChannelsTextExecption; 

		#endregion
		private bool mAllowDispTextIns;
		[Browsable(false)]
		public bool AllowDispTextInsertion
		{
			get{return this.mAllowDispTextIns;}
			set{this.mAllowDispTextIns = value;}
		}
		/// <summary>
		/// Sequense slider 模式 循序點放圖片,當只有一個固定channel可變換時,使用此機制取圖放大顯示
		/// </summary>
		/// <param name="newChState"> 將Channel 從Start 狀態進入或退出Timer模式, 因為會影響一局的執行緒是否運作
		/// 也會同時影響Channels.ChState </param>
		private void SequencePlayTriger(ChannelStatus newChState)
		{
			try
			{
				if (newChState == ChannelStatus.Run)
				{
					if (this.tSequencePlay == null || !this.tSequencePlay.IsAlive)
					{
						this.tSequencePlay = new Thread(new ThreadStart(SequencePlayThread));
						this.tSequencePlay.IsBackground = true;						
						this.sequencePlayRunFlag = true;
						this.tSequencePlay.Name = "SequencePlayThread";
						this.tSequencePlay.Start();
					}
				}
				else
				{
					if (Channels.RunStateCount == 0)		// 檢查是否有 run 狀態
					{
						if (this.tSequencePlay != null && this.sequencePlayRunFlag)							
						{
							this.sequencePlayRunFlag = false;							
							if (!this.tSequencePlay.Join(1000))
							{
								this.tSequencePlay.Interrupt();
							}
						}
					}
				}
			}
			catch (System.Exception excp)
			{
			}
		}
		private Thread tSequencePlay;
		private Thread AlarmSoundThread;		
		private static object syncImage = new object();
		//Sequense slider 模式 循序點放圖片,當只有一個固定channel可變換時,使用此機制取圖放大顯示
		private volatile bool sequencePlayRunFlag = false;
		private void SequencePlayThread()
		{
			bool isMultiplay = mbSupportMultiPlay;
			if (isMultiplay)
			{				
				
				IDVRNetRequest myReq = null;
				int iChIndex = 1;
				MemoryStream inPut = null;
				HiPerfTimer htimer = new HiPerfTimer();
				int vSleepTime = 0;
				while (sequencePlayRunFlag)
				{
					htimer.Start();
					try
					{
						Channel myCh = Channels[iChIndex];
						if (myCh.Uri == null || myCh.ChannelState != ChannelStatus.Run)
						{	
							if (iChIndex == Channels.Count)
							{
								iChIndex = 1;
							}
							else
							{
								iChIndex++;
							}

							Thread.Sleep(5);
							continue;					
						}	
						Uri myUri = myCh.Uri;
						myReq = GetDVRNetRequest(myUri.Host, myUri.Port, m_WepProxy,
								myCh.ChannelNO);
						myReq.Timeout = SequencePlayTimeOut;	
						myReq.AbsolutePath = myUri.AbsolutePath;
						myReq.SpecifiedRespType = "image/jpeg";						
						ImageSource imgSource = null;
						string sResponseString = "";
						try
						{
							sResponseString = myReq.WaitRequest(myUri.AbsolutePath, myUri.Query, out imgSource);
							inPut = imgSource.memStream;
						}
						catch (System.Exception excp)
						{
							inPut = null;
						}
						if (sResponseString.Trim() != "")
						{
							OnConnectFail(myCh, sResponseString);
							System.Threading.Thread.Sleep(200);
						}
						else
						{
							if (inPut != null)
							{
								Bitmap img = null;
								IJpeg_Header jHeader = GetIJpeg_HeaderInstance(TargetMachineCode);
								if (jHeader == null)														
								{
									continue;
								}
								else 
								{
									if (!jHeader.SetData(imgSource)) continue;
								}

								#region Header Process								
								//Header Process		
								if (!jHeader.GifIsPic)	// 只有非gif形式的video處理
								{
									ImgWorkStatus dwOldWorkState = MonitorWorkState;
									ImgWorkStatus dwNewWorkState  = ImgWorkStatus.None;
									ImgRecordState dwOldRecWorkState = MonitorRecWorkState;
									ImgRecordState dwNewRecWorkState  = ImgRecordState.NoRecord;

									ImgSensorAlarmState dwOldSensorAlarmWorkState = MonitorSensorAlarmWorkState;
									ImgSensorAlarmState dwNewSensorAlarmWorkState  = ImgSensorAlarmState.NoSensorAlarm;

									ImgMotionAlarmState dwOldMotionAlarmWorkState = MonitorMotionAlarmWorkState;
									ImgMotionAlarmState dwNewMotionAlarmWorkState  = ImgMotionAlarmState.NoMotion;

									ImgDiskFullState dwOldDiskFullWorkState = MonitorDiskFullWorkState;
									ImgDiskFullState dwNewDiskFullWorkState  = ImgDiskFullState.NoDiskFull;

									byte bOldVlossWorkState = MonitorVlossWorkState;
									byte dwOldTextInsIndexWorkState = MonitorTextInsIndex;
									byte dwNewVlossWorkState = 0;
									byte dwNewTextInsIndexState = jHeader.TextInsertionExceptionIndex;
									byte dwTextInsException = jHeader.TextInsertionException;

									#region WorkState Property Setting
									if (jHeader.Paused)										
									{
										dwNewWorkState = ImgWorkStatus.Pause;										
									}
									else if(jHeader.Playing)
									{
										dwNewWorkState = ImgWorkStatus.Play;										
									}
									else
									{
										dwNewWorkState = ImgWorkStatus.Live;						
									}			
									
									if (jHeader.Recording)
									{
										dwNewRecWorkState = ImgRecordState.Recording;										
									}
									

									if (jHeader.MotionAlarm)
									{										
										dwNewMotionAlarmWorkState = ImgMotionAlarmState.Motioning;											
									}			

									if (jHeader.SensorAlarm)
									{										
										dwNewSensorAlarmWorkState = ImgSensorAlarmState.SensorAlarming;										
									}

									if (jHeader.IsDiskFull)
									{										
										dwNewDiskFullWorkState = ImgDiskFullState.DiskFulled;										
									}
									
									//處理 alarm sound 的資料
									if (dwNewSensorAlarmWorkState == ImgSensorAlarmState.SensorAlarming)
									{
										if (MCODE_3024 == TargetMachineCode) 
										{												
											this.setAllChannelsAlarmSoundSensor(true);												
										}
										else
										{
											mImgChannelsSensorAlarmState[iChIndex-1] = true;
										}
									}
									else
									{
										if (MCODE_3024 == TargetMachineCode) 
										{												
											this.setAllChannelsAlarmSoundSensor(false);												
										}
										else
										{											
											mImgChannelsSensorAlarmState[iChIndex-1] = false;
										}
									}

									if (dwNewMotionAlarmWorkState == ImgMotionAlarmState.Motioning)
									{
										if (MCODE_3024 == TargetMachineCode) 
										{												
											this.setAllChannelsAlarmSoundMotion(true);												
										}	
										else
										{
											mImgChannelsMotionAlarmState[iChIndex-1] = true;
										}
									}
									else
									{
										if (MCODE_3024 == TargetMachineCode) 
										{												
											this.setAllChannelsAlarmSoundMotion(false);												
										}	
										else
										{
											mImgChannelsMotionAlarmState[iChIndex-1] = false;
										}
									}



									if (MCODE_3016 == TargetMachineCode ||				
										MCODE_3009 == TargetMachineCode ||
										MCODE_3004 == TargetMachineCode ||
										MCODE_3226 == TargetMachineCode ||
										MCODE_3229 == TargetMachineCode ||
										MCODE_3224 == TargetMachineCode)	
									{
										if (dwNewDiskFullWorkState != dwOldDiskFullWorkState)
										{
											this.OnWorkStateDiskFullChanged(dwOldDiskFullWorkState,dwNewDiskFullWorkState);			
										}	
									}
									
									if (MCODE_3024 == TargetMachineCode || MCODE_3021t == TargetMachineCode)										
									{
										dwNewVlossWorkState = inPut.ToArray()[40];												
										if (dwNewVlossWorkState != bOldVlossWorkState)
										{
											this.OnWorkStateVlossChanged(myCh, bOldVlossWorkState,dwNewVlossWorkState);			
										}

										if (dwNewTextInsIndexState != dwOldTextInsIndexWorkState)
										{
											this.OnWorkStateTextInsIndexChanged(myCh, dwOldTextInsIndexWorkState,dwNewTextInsIndexState,dwTextInsException);																						
											//驅動文字強制在各channel 執行
											this.setAllChannelsTextExecption(true);
										}

										if (dwNewSensorAlarmWorkState != dwOldSensorAlarmWorkState)
										{
											this.OnWorkStateSensorAlarmChanged(myCh, dwOldSensorAlarmWorkState,dwNewSensorAlarmWorkState,dwNewWorkState);			
										}

										if (dwNewMotionAlarmWorkState != dwOldMotionAlarmWorkState)
										{
											this.OnWorkStateMotionAlarmChanged(myCh, dwOldMotionAlarmWorkState,dwNewMotionAlarmWorkState,dwNewWorkState);			
										}

									}							
									
									if (MCODE_3024 == TargetMachineCode || MCODE_3021t == TargetMachineCode)
									{
										if (AllowDispTextInsertion == true)
										{
											if (jHeader.TxtInsertion.Trim() != "")
											{																					
												TextAddLabel(jHeader.TxtInsertion , jHeader.TxtInsertionIndex);												
											}	
											else
											{
												myCh.TextControl.CheckClearQueue(60);
											}
										}
									}
									
									//如果對嵌入圖片有影響則需向上層震動訊息
									if(dwNewMotionAlarmWorkState != dwOldMotionAlarmWorkState)																		
									{
										if (MCODE_3024 == TargetMachineCode || MCODE_3021t == TargetMachineCode)
										{
											this.OnWorkStateNotifyIconMotionAlarmChanged(
												myCh, dwOldMotionAlarmWorkState, dwNewMotionAlarmWorkState,"1");
										}
									}
									
									if (dwNewMotionAlarmWorkState != myCh.lastMotionState)
									{
										if (MCODE_3024 != TargetMachineCode || MCODE_3021t == TargetMachineCode)
										{
											myCh.lastMotionState = dwNewMotionAlarmWorkState;
											this.OnWorkStateNotifyIconMotionAlarmChanged(
												myCh, dwOldMotionAlarmWorkState, dwNewMotionAlarmWorkState,"2");
										}
									}

									if(dwNewSensorAlarmWorkState != dwOldSensorAlarmWorkState)																		
									{
										if (MCODE_3024 == TargetMachineCode || MCODE_3021t == TargetMachineCode)
										{
											this.OnWorkStateNotifyIconSensorAlarmChanged(
												myCh, dwOldSensorAlarmWorkState, dwNewSensorAlarmWorkState,"1");
										}
									}
									
									if (dwNewSensorAlarmWorkState != myCh.lastSensorState)
									{
										if (MCODE_3024 != TargetMachineCode || MCODE_3021t == TargetMachineCode)
										{
											myCh.lastSensorState = dwNewSensorAlarmWorkState;
											this.OnWorkStateNotifyIconSensorAlarmChanged(
												myCh, dwOldSensorAlarmWorkState, dwNewSensorAlarmWorkState,"2");
										}
									}
									
									#endregion
									#region Event Further Processing
									//Event Further Processing
									if (dwNewRecWorkState != dwOldRecWorkState)
									{										
										this.OnWorkStateRecChanged( myCh, 
											dwOldRecWorkState, dwNewRecWorkState,dwNewWorkState);		
									}

									if (dwNewWorkState != dwOldWorkState)
									{										
										this.OnWorkStateChanged( myCh, dwOldWorkState, dwNewWorkState);		
									}									

									if (jHeader.Status == ImageStatus.EOF)
									{							
										this.OnToEndHappened(myCh, "EOF");																																
									}
									else if (jHeader.Status == ImageStatus.TOP)
									{							
										this.OnToEndHappened(myCh, "TOP");																																
									}

									if (jHeader.Status == ImageStatus.None ||
										jHeader.Status == ImageStatus.Bad)
									{							
										continue;																				
									}	
									if (jHeader.Length != inPut.Length)
									{
										continue;
									}


									#endregion
									#region Fetch & convert to image

									short sOldPlayRate = this.MonitorPlayRate;
									short sNewPlayRate = jHeader.PlayRate;

									if (sNewPlayRate != sOldPlayRate)
									{									
										this.OnPlayRateChanged(myCh, sOldPlayRate, sNewPlayRate , dwNewWorkState);		
									}

									try
									{
										if (dwNewWorkState != ImgWorkStatus.Live)
										{											
											myCh.ImageAlarmEnable = false;
											myCh.ImageMotionEnable = false;
										}
										else
										{											
											myCh.ImageAlarmEnable = jHeader.SensorAlarm;
											myCh.ImageMotionEnable = jHeader.MotionAlarm;					
										}
										myCh.ImageRecordTime = ""; 						
										if (DisplayRecordData == 0)
										{
											myCh.ImageRecordTime = jHeader.DateAndTime.ToString("MM/dd/yyyy HH:mm:ss");
										}
										else
										{
											myCh.ImageRecordTime = jHeader.DateAndTime.ToString("dd/MM/yyyy HH:mm:ss");											
										}																							
									}
									catch
									{
										myCh.ImageRecordTime = "0000/00/00 00:00:00";
									}	
									myCh.JPEGHeader = jHeader.JPEGHeader;
									#endregion
								}

								img = new Bitmap(inPut);						
																
								#endregion

								#region Display Image		

								//暫時限制在 run 模式下才寫出
								if (myCh.ChannelState == ChannelStatus.Run)
								{
									try
									{										
										myCh.ScreenControl.Image = img;										
										// the shown bitmap reads its stream: the finally below leaves it open
										inPut = null;
										myCh.ScreenControl.Refresh();
									}
									catch (InvalidOperationException)
									{
										try
										{
											Thread.Sleep(300);
										}
										catch
										{}
										continue;
									}
									AddPicCount();
								}

								#endregion

								if (UseMultiPlay)
								{
									sequencePlayRunFlag = false;
								}
	
							}
						}
						if (iChIndex == Channels.Count)
						{
							iChIndex = 1;
						}
						else
						{
							iChIndex++;
						}						
						#region 控制速度的機制 注意: 必須先處理iChIndex == 1 才可執行本流程 所以調整在此處

						#region M4 model
						htimer.Stop();
						vSleepTime += (int)htimer.Duration;	

						bool BIsM4device=DVRUtil.IsSupportMpeg4(TargetMachineCode);

						if((BIsM4device==false) && (myCh.GetParent().Channels.Count==1))
						{
							System.Threading.Thread.Sleep(23);
						}
						else
						{
							if ((iChIndex == 1) && (myCh.GetParent().Channels.Count>1)) 
							// when ch count is 1 , no need to display image at CH1.
							{
								if (BIsM4device)
								{
									int vSleepTimeRev=myVideoReceiver.GetFrameInterval() - vSleepTime;
									if (vSleepTimeRev >0)
									{
										// 前一次channel 1執行所需時間已經超過 ,則不需再睡,避免連continue也睡.
										System.Threading.Thread.Sleep(vSleepTimeRev);	
									}
									vSleepTime = 0;
								}
							}

							if ((iChIndex == 1) && (myCh.GetParent().Channels.Count==1))
							{
								System.Threading.Thread.Sleep(myVideoReceiver.GetFrameInterval()); 
							}

						}
						#endregion
					
						#endregion
					}
					catch (ThreadInterruptedException)
					{
						try
						{
							if (myReq != null)
								myReq.AbortRequest();
						}
						catch (Exception)
						{}
						sequencePlayRunFlag = false;
					}
					catch (System.Exception)
					{
					}	
					finally
					{
						try
						{
							if (inPut != null)
								inPut.Close();
						}
						catch (System.Exception)
						{}					
					}
				}
			}
			else
			{
				IDVRImages myIDVRImages = GetIDVRImagesInstance(TargetMachineCode);
				SequenceImageData[] imgDatas = null;
				string sResponseString = null;
				int iRealChannelID = 0;
				while (sequencePlayRunFlag)
				{
					try
					{
						bool IsSuccess = false;
						GetChannelsCountOfMode(mDivisionMode);
						IsSuccess = myIDVRImages.GetImages(
							SequencePlayUri, SequencePlayTimeOut,out imgDatas ,
							out sResponseString , m_WepProxy);

						if (IsSuccess)
						{
							for (int j=0;j<imgDatas.Length;j++)
							{								
								iRealChannelID = imgDatas[j].RealChannelID;
								foreach (Channel chItem in Channels)
								{
									if (chItem.RealChannelID == iRealChannelID && 
										chItem.ChannelState == ChannelStatus.Run)
									{
										if (imgDatas[j].ImageWorkState != ImgWorkStatus.None)
										{
											ImgWorkStatus dwOldWorkState = MonitorWorkState;
											ImgWorkStatus dwNewWorkState  = imgDatas[j].ImageWorkState;

											ImgRecordState dwOldRecWorkState = MonitorRecWorkState;
											ImgRecordState dwNewRecWorkState  = imgDatas[j].ImageRecordState;

											ImgMotionAlarmState dwOldMotionAlarmWorkState = MonitorMotionAlarmWorkState;
											ImgMotionAlarmState dwNewMotionAlarmWorkState  = imgDatas[j].ImageMotionAlarmState;

											ImgSensorAlarmState dwOldSensorAlarmWorkState = MonitorSensorAlarmWorkState;
											ImgSensorAlarmState dwNewSensorAlarmWorkState  = imgDatas[j].ImageSensorAlarmState;

											byte dwOldVlossWorkState = MonitorVlossWorkState;		
											byte dwNewVlossWorkState = 0;		
											dwNewVlossWorkState = imgDatas[j].ImageVlossState;

											if (dwNewSensorAlarmWorkState == ImgSensorAlarmState.SensorAlarming)
											{		
												this.setAllChannelsAlarmSoundSensor(true);												
											}
											else
											{
												this.setAllChannelsAlarmSoundSensor(false);												
											}

											if (dwNewMotionAlarmWorkState == ImgMotionAlarmState.Motioning)
											{											
												this.setAllChannelsAlarmSoundMotion(true);												
											}
											else
											{	
												this.setAllChannelsAlarmSoundMotion(false);
											}

											if (dwNewVlossWorkState != dwOldVlossWorkState)
											{
												this.OnWorkStateVlossChanged(chItem, dwOldVlossWorkState,dwNewVlossWorkState);			
											}
											
											if (dwNewSensorAlarmWorkState != dwOldSensorAlarmWorkState)
											{
												this.OnWorkStateSensorAlarmChanged(chItem, dwOldSensorAlarmWorkState,dwNewSensorAlarmWorkState,dwNewWorkState);			
											}

											if (dwNewMotionAlarmWorkState != dwOldMotionAlarmWorkState)
											{
												this.OnWorkStateMotionAlarmChanged(chItem, dwOldMotionAlarmWorkState,dwNewMotionAlarmWorkState,dwNewWorkState);			
											}
											
											if (dwNewRecWorkState != dwOldRecWorkState)
											{										
												this.OnWorkStateRecChanged( chItem, 
													dwOldRecWorkState, dwNewRecWorkState,dwNewWorkState);		
											}

											if (dwNewWorkState != dwOldWorkState)
											{										
												this.OnWorkStateChanged( chItem, dwOldWorkState, dwNewWorkState);		
											}
											
											if (dwNewMotionAlarmWorkState != dwOldMotionAlarmWorkState)																		
											{
												this.OnWorkStateNotifyIconMotionAlarmChanged(
													chItem, dwOldMotionAlarmWorkState, dwNewMotionAlarmWorkState,"1");
											}
																
											if (dwNewSensorAlarmWorkState != dwOldSensorAlarmWorkState)																		
											{
												this.OnWorkStateNotifyIconSensorAlarmChanged(
													chItem, dwOldSensorAlarmWorkState, dwNewSensorAlarmWorkState,"1");
											}							

										}
										

										if (imgDatas[j].ImageState != ImageStatus.Invalid)
										{
											if (imgDatas[j].ImageState == ImageStatus.EOF)
											{							
												this.OnToEndHappened(chItem, "EOF");																																
											}
											else if (imgDatas[j].ImageState == ImageStatus.TOP)
											{							
												this.OnToEndHappened(chItem, "TOP");																																
											}
											if (imgDatas[j].ImageState == ImageStatus.None ||
												imgDatas[j].ImageState == ImageStatus.Bad)
											{							
												continue;																				
											}	
										}
										
										if (imgDatas[j].ImageWorkState != ImgWorkStatus.None)
										{
											if (imgDatas[j].currentPlayRate != 0)
											{
												short sOldPlayRate = this.MonitorPlayRate;
												short sNewPlayRate = imgDatas[j].currentPlayRate;

												if (sNewPlayRate != sOldPlayRate)
												{									
													this.OnPlayRateChanged(chItem, sOldPlayRate, sNewPlayRate , imgDatas[j].ImageWorkState);		
												}
											}
										}
										

										chItem.ImageRecordTime = ""; 						
										if (DisplayRecordData == 0)
										{
											chItem.ImageRecordTime = imgDatas[j].ImageRecordTime;
										}
										else
										{
											string strRecordTime = imgDatas[j].ImageRecordTime;
											string[] recDate = strRecordTime.Split('/','\n');											
											chItem.ImageRecordTime = recDate[1] + "/" + recDate[0] + "/" + recDate[2];											
										}

										chItem.JPEGHeader = imgDatas[j].JPEGHeader;

										// Display Image	
										if (chItem.ChannelState == ChannelStatus.Run)
										{
											try
											{
												chItem.ScreenControl.Image = imgDatas[j].BitmapData;
												chItem.ScreenControl.Refresh();
											}
											catch (System.InvalidOperationException excpProgram)
											{
												// we can ignore this exection 
												//when the control is disposed.		
											}

											AddPicCount();
										}
									}
								}
							}
						}
						else
						{							
							OnConnectFail(Channels[1], sResponseString);
						}					

					}
					catch (ThreadInterruptedException interruptedExcption )
					{
						//Becuase this thread will be use to stop;
						sequencePlayRunFlag = false;
					}
					catch (Exception excp)
					{
#if DEBUG				
						Debug.WriteLine("lordaTor SequencePlay Exception:" + excp.Message);			
#endif
					}                    
				}				
			}
		}
		
		public void TextAddLabel(string strText , int index)
		{								
			string[] tempArray = strText.Split(' ','\n');

			foreach(Channel chItem in Channels)
			{
				if (chItem.RealChannelID == int.Parse(tempArray[0]))
					chItem.TextControl.TextReNew(strText.Substring(tempArray[0].Length + 1) , index  , chItem.ScreenControl.Width);
			}
			

		}
		public void TextControlClear()
		{
			foreach(Channel chItem in Channels)
			{
				chItem.TextControl.Text = "";
				chItem.TextControl.ClearQueue();
			}
		}
		public bool DisplayImageOnce(string strUri)
		{
			if (mbSupportMultiPlay) throw new InvalidOperationException();

			bool result = false;			
			IDVRImages myIDVRImages = GetIDVRImagesInstance(TargetMachineCode);
			SequenceImageData[] imgDatas = null;
			string sResponseString = null;
			int iRealChannelID = 0;
			try
			{
				Uri uri = new Uri(strUri);
				bool IsSuccess = false;				
				GetChannelsCountOfMode(mDivisionMode);
				IsSuccess = myIDVRImages.GetImages(
					uri, SequencePlayTimeOut,out imgDatas ,
					out sResponseString ,m_WepProxy);
				if (IsSuccess)
				{
					for (int j=0;j<imgDatas.Length;j++)
					{								
						iRealChannelID = imgDatas[j].RealChannelID;
						foreach (Channel chItem in Channels)
						{
							if (chItem.RealChannelID == iRealChannelID )										
							{
								if (imgDatas[j].ImageWorkState != ImgWorkStatus.None)
								{
									ImgWorkStatus dwOldWorkState = MonitorWorkState;
									ImgWorkStatus dwNewWorkState  = imgDatas[j].ImageWorkState;

									if (dwNewWorkState != dwOldWorkState)
									{										
										this.OnWorkStateChanged( chItem, dwOldWorkState, dwNewWorkState);		
									}
								}
								

								if (imgDatas[j].ImageState != ImageStatus.Invalid)
								{
									if (imgDatas[j].ImageState == ImageStatus.EOF)
									{							
										this.OnToEndHappened(chItem, "EOF");																																
									}
									else if (imgDatas[j].ImageState == ImageStatus.TOP)
									{							
										this.OnToEndHappened(chItem, "TOP");																																
									}
									if (imgDatas[j].ImageState == ImageStatus.None ||
										imgDatas[j].ImageState == ImageStatus.Bad)
									{							
										continue;																				
									}	
								}
								
								if (imgDatas[j].ImageWorkState != ImgWorkStatus.None)
								{
									if (imgDatas[j].currentPlayRate != 0)
									{
										short sOldPlayRate = this.MonitorPlayRate;
										short sNewPlayRate = imgDatas[j].currentPlayRate;

										if (sNewPlayRate != sOldPlayRate)
										{									
											this.OnPlayRateChanged(chItem, sOldPlayRate, sNewPlayRate , imgDatas[j].ImageWorkState);		
										}
									}
								}
								

								chItem.ImageRecordTime = ""; 						
								if (DisplayRecordData == 0)
								{
									chItem.ImageRecordTime = imgDatas[j].ImageRecordTime;
								}
								else
								{
									string strRecordTime = imgDatas[j].ImageRecordTime;
									string[] recDate = strRecordTime.Split('/','\n');											
									chItem.ImageRecordTime = recDate[1] + "/" + recDate[0] + "/" + recDate[2];											
								}


								// Display Image	
								try
								{
									chItem.ScreenControl.Image = imgDatas[j].BitmapData;
									chItem.ScreenControl.Refresh();
								}
								catch (System.InvalidOperationException excpProgram)
								{
									// we can ignore this exection 
									//when the control is disposed.		
								}

								AddPicCount();								
							}
						}
					}
					result = true;
				}		                
			}
			catch (Exception excp)
			{
				System.Threading.Thread.Sleep(200);
				#if DEBUG				
				Debug.WriteLine("lordaTor DisplayImageOnce Fail!");															
				Debug.WriteLine("Exception:" + excp.Message);			
				#endif
			}  
			return result;
		}
		public bool DisplayImageOnce(string strUri, Channel CopyImageChannel , out Bitmap CopyImage)
		{
			if (mbSupportMultiPlay) throw new InvalidOperationException();

			bool result = false;	
			IDVRImages myIDVRImages = GetIDVRImagesInstance(TargetMachineCode);
			SequenceImageData[] imgDatas = null;
			string sResponseString = null;
			int iRealChannelID = 0;
			CopyImage = null;
			try
			{
				Uri uri = new Uri(strUri);
				bool IsSuccess = false;				
				GetChannelsCountOfMode(mDivisionMode);
				IsSuccess = myIDVRImages.GetImages(
					uri, SequencePlayTimeOut,out imgDatas ,
					out sResponseString ,m_WepProxy);
				if (IsSuccess)
				{
					for (int j=0;j<imgDatas.Length;j++)
					{								
						iRealChannelID = imgDatas[j].RealChannelID;
						foreach (Channel chItem in Channels)
						{
							if (chItem.RealChannelID == iRealChannelID )										
							{
								if (imgDatas[j].ImageWorkState != ImgWorkStatus.None)
								{
									ImgWorkStatus dwOldWorkState = MonitorWorkState;
									ImgWorkStatus dwNewWorkState  = imgDatas[j].ImageWorkState;

									if (dwNewWorkState != dwOldWorkState)
									{										
										this.OnWorkStateChanged( chItem, dwOldWorkState, dwNewWorkState);		
									}
								}
								

								if (imgDatas[j].ImageState != ImageStatus.Invalid)
								{
									if (imgDatas[j].ImageState == ImageStatus.EOF)
									{							
										this.OnToEndHappened(chItem, "EOF");																																
									}
									else if (imgDatas[j].ImageState == ImageStatus.TOP)
									{							
										this.OnToEndHappened(chItem, "TOP");																																
									}
									if (imgDatas[j].ImageState == ImageStatus.None ||
										imgDatas[j].ImageState == ImageStatus.Bad)
									{							
										continue;																				
									}	
								}
								
								if (imgDatas[j].ImageWorkState != ImgWorkStatus.None)
								{
									if (imgDatas[j].currentPlayRate != 0)
									{
										short sOldPlayRate = this.MonitorPlayRate;
										short sNewPlayRate = imgDatas[j].currentPlayRate;

										if (sNewPlayRate != sOldPlayRate)
										{									
											this.OnPlayRateChanged(chItem, sOldPlayRate, sNewPlayRate , imgDatas[j].ImageWorkState);		
										}
									}
								}
								

								chItem.ImageRecordTime = ""; 						
								if (DisplayRecordData == 0)
								{
									chItem.ImageRecordTime = imgDatas[j].ImageRecordTime;
								}
								else
								{
									string strRecordTime = imgDatas[j].ImageRecordTime;
									string[] recDate = strRecordTime.Split('/','\n');											
									chItem.ImageRecordTime = recDate[1] + "/" + recDate[0] + "/" + recDate[2];											
								}


								// Display Image	
								try
								{
									if (chItem == CopyImageChannel)
									{
										CopyImage = new Bitmap(imgDatas[j].BitmapData);
									}
									chItem.ScreenControl.Image = imgDatas[j].BitmapData;
									chItem.ScreenControl.Refresh();
									
								}
								catch (System.InvalidOperationException excpProgram)
								{
									// we can ignore this exection 
									//when the control is disposed.		
								}

								AddPicCount();								
							}
						}
					}
					result = true;
				}		                
			}
			catch (Exception excp)
			{
				System.Threading.Thread.Sleep(200);
				#if DEBUG				
				Debug.WriteLine("lordaTor DisplayImageOnce Fail!");															
				Debug.WriteLine("Exception:" + excp.Message);			
				#endif
			}  
			return result;
		}
		public void AllRun()
		{						
			for (int i = 0;i<DVRUtil.ViewerMaxChannel;i++)
			{
				this.mImgChannelsSensorAlarmState[i] = false;
			}
			for (int j = 0;j<DVRUtil.ViewerMaxChannel;j++)
			{
				this.mImgChannelsMotionAlarmState[j] = false;
			}

			foreach (Channel chItem in Channels)
			{
				if (chItem.Uri != null && chItem.ChannelState != ChannelStatus.Run)
				{					
					chItem.Run();					
				}
			}		
			
			StartDetectAlarm();
		}
		public void AllRun(bool ExcludeStop,bool ExcludePause)
		{						
			for (int i = 0;i<DVRUtil.ViewerMaxChannel;i++)
			{
				this.mImgChannelsSensorAlarmState[i] = false;
			}
			for (int j = 0;j<DVRUtil.ViewerMaxChannel;j++)
			{
				this.mImgChannelsMotionAlarmState[j] = false;
			}

			foreach (Channel chItem in Channels)
			{
				if (chItem.Uri != null && chItem.ChannelState != ChannelStatus.Run)
				{					
					if(ExcludeStop == true)
					{
						if(chItem.ChannelState != ChannelStatus.Stop)
						{
							chItem.Run();	
						}
					}
					else
					{
						if(ExcludePause == true)
						{
							if(chItem.ChannelState != ChannelStatus.Pause)
							{
								chItem.Run();	
							}
						}
						else
						{
							chItem.Run();	
						}
					}
				}

			}	
			
			StartDetectAlarm();
		}
		public void AllStop()
		{
			foreach (Channel chItem in Channels)
			{
				if (chItem.Uri != null && (
					chItem.ChannelState == ChannelStatus.Run ||
					chItem.ChannelState == ChannelStatus.Pause))
				{					
					chItem.NotifyStop();
				}
			}			
			foreach (Channel chItem in Channels)
			{
				if (chItem.Uri != null && (
					chItem.ChannelState == ChannelStatus.Run ||
					chItem.ChannelState == ChannelStatus.Pause))
				{					
					chItem.Stop();
				}
			}			
			StopDetectAlarm();
		}
		public void AllClose()
		{			
			foreach (Channel chItem in Channels)
			{
				if (chItem.Uri != null && (
					chItem.ChannelState ==  ChannelStatus.Run ||
					chItem.ChannelState == ChannelStatus.Pause))
				{
					chItem.NotifyStop();
				}
			}			
			foreach (Channel chItem in Channels)
			{
				if (chItem.Uri != null && (
					chItem.ChannelState == ChannelStatus.Run ||
					chItem.ChannelState == ChannelStatus.Pause))
				{					
					chItem.Close();
				}
			}
			StopDetectAlarm();
		}
		public void AllPause()
		{
			foreach (Channel chItem in Channels)
			{
				if (chItem.Uri != null && 
					chItem.ChannelState ==  ChannelStatus.Run)
				{					
					chItem.Pause();
				}
			}			
		}
		#region "播放共用alarm聲音"
		/// <summary>
		/// 開始偵測警報聲音執行緒
		/// </summary>
		public void StartDetectAlarm()
		{
			if(mAlarmBuzzerOn == false)
			{
				StopDetectAlarm();
				return;
			}

			if (DetectAlarmRunning) return;

			stopSoundEvent = new ManualResetEvent(false);
			AudioPlayerProxy.InitProxy();
			AlarmSoundThread = new Thread(new ThreadStart(AlarmSoundThreadWorker));
			AlarmSoundThread.IsBackground = true;
			AlarmSoundThread.Priority = ThreadPriority.Normal;
			AlarmSoundThread.Name = "AlarmSound Thread";
			AlarmSoundThread.Start();
		}
		/// <summary>
		/// 停止偵測警報聲音執行緒
		/// </summary>
		public void StopDetectAlarm()
		{
			if (DetectAlarmRunning) WaitDetectAlarmForStop();
		}
		private bool DetectAlarmRunning
		{
			get 
			{
				if (AlarmSoundThread != null) 
				{
					if (AlarmSoundThread.Join(0) == false) return true;
					FreeDetectAlarm();
				}				
				return false;
			}
		}
		private void WaitDetectAlarmForStop()
		{
			if (AlarmSoundThread != null) 
			{
				stopSoundEvent.Set();
				AlarmSoundThread.Join();
				FreeDetectAlarm();
			}
		}
		private void FreeDetectAlarm()
		{
			AlarmSoundThread = null;
			if (stopSoundEvent != null) stopSoundEvent.Close();
			stopSoundEvent = null;
		}
		private void AlarmSoundThreadWorker()
		{						
			int i=0;					
			while(true) 
			{						
				if (stopSoundEvent.WaitOne(0,false)) return;

				try
				{
					i=0;
					for (int j=0;j<Channels.Count;j++)
					{												
						if (Channels[j+1].ChannelState != ChannelStatus.Run)
						{
							mImgChannelsSensorAlarmState[j] = false;
							mImgChannelsMotionAlarmState[j] = false;
							mImgChannelsTextExecption[j] = false;
						}
					}					
					for (i=0;i<Channels.Count;i++)
					{
						if(mImgChannelsSensorAlarmState[i] == true ||
							mImgChannelsMotionAlarmState[i] == true ||
							mImgChannelsTextExecption[i] == true)
						{
							AudioPlayerProxy.PlayAlarm();							
							//用以設定只可發出一個音效
							if(mImgChannelsTextExecption[i] == true)
							{
								mImgChannelsTextExecption[i] = false;
								break;
							}																
							break;
						}
					}					
					System.Threading.Thread.Sleep(1000);
				}        
				catch (ThreadInterruptedException)
				{																		
				}
				catch (Exception excp)
				{
					System.Threading.Thread.Sleep(200);
#if DEBUG				
					Debug.WriteLine("lordaTor AlarmSound Exception:" + excp.Message);			
#endif
				}  			
			}
		}
		private void setAllChannelsAlarmSoundSensor(bool bSensor)
		{
			for (int i=0;i<DVRUtil.ViewerMaxChannel;i++)
			{
				mImgChannelsSensorAlarmState[i] = bSensor;
			}						
		}
		private void setAllChannelsAlarmSoundMotion(bool bMotion)
		{
			for (int i=0;i<DVRUtil.ViewerMaxChannel;i++)
			{
				mImgChannelsMotionAlarmState[i] = bMotion;
			}						
		}
		private void setAllChannelsTextExecption(bool bExecption)
		{
			for (int i=0;i<DVRUtil.ViewerMaxChannel;i++)
			{
				mImgChannelsTextExecption[i] = bExecption;
			}						
		}
		#endregion
		#region 計算圖片的FPS協助物件
		private volatile int miPicTimerCount = 0;
		private readonly object SyncRoot;
		public int GetPicCount()
		{
			int picCount = 0;
			lock (SyncRoot)
			{
				picCount = miPicTimerCount;
				miPicTimerCount = 0;
			}
			return picCount;
		}
		public void AddPicCount()
		{
			lock (SyncRoot)
			{
				miPicTimerCount++;
			}
		}	
		#endregion
		#region Private Mehtod ----------------------------------------------------
		private void SetDivision(DivisionMode dvsType)
		{
			int iDivisionCount = 0;			
			int iControlX = this.Width;
			int iControlY = this.Height;
			int iWidth = 0;
			int iHeight = 0;
			int iBorderedWidth = 0;
			int iBorderedHeight = 0;			
			Rectangle rcScreenControlbounds,rcBorderControlbounds;
			int x =0;
			int y =0;
			Control[] oldControls = new Control[this.Controls.Count];
			this.Controls.CopyTo(oldControls, 0);
			this.Controls.Clear();			
			foreach (Control oldControl in oldControls)
			{
				oldControl.Dispose();
			}
			mChannels = new ChannelsCollection();
			iDivisionCount = this.GetChannelsCountOfMode(dvsType);
			for ( int i = 1 ; i <= iDivisionCount ; i ++ )
			{				
				int iRow,iColumn;				
				if (dvsType == DivisionMode.Division16 |
					dvsType == DivisionMode.Division9 |
					dvsType == DivisionMode.Division4 |
					dvsType == DivisionMode.Division1)
				{
					iRow = iColumn = (int)(Math.Sqrt(iDivisionCount));
					iWidth = iControlX / iRow;
					iHeight = iControlY / iColumn ;
					x = (i-1) % iRow * iWidth;
					y = (i-1) / iColumn * iHeight;
				}
				else if(dvsType == DivisionMode.Division6)
				{
					if (i==1)
					{
						iWidth = iControlX/3 * 2;
						iHeight = iControlY/3 * 2;
						x=0;
						y=0;
					}
					else 
					{
						iWidth = iControlX / 3;
						iHeight = iControlY/3;
						if ((i==2) || (i==3))
						{
							x=2*iWidth;
							y=(i-2) * iHeight;
						}
						else
						{
							x = (i-4) * iWidth;
							y = iHeight*2;
						}
					}
				}
				else if(dvsType == DivisionMode.Division8)
				{
					if (i==1)
					{
						iWidth = iControlX/4 * 3;
						iHeight = iControlY/4 * 3;
						x=0;
						y=0;
					
					}
					else
					{
						iWidth = iControlX/4;
						iHeight = iControlY/4;
						if ((i>=2) && (i<=4))
						{
							x=3*iWidth;
							y=(i-2) * iHeight;
						
						}
						else
						{
							x = (i-5) * iWidth;
							y= iHeight*3;
						}
					}
				}
				else if(dvsType == DivisionMode.Division10)
				{
					if ((i==1) ||(i==2))
					{
						iWidth = iControlX/2;
						iHeight = iControlY/2;
						x = (i-1)%2*iWidth;
						y = 0;	
					}
					else
					{
						iWidth = iControlX/4;
						iHeight = iControlY/4;
						x = (i-3)%4*iWidth;
						y = 2*iHeight+(i-3)/4*iHeight;
					}

				}
				else if(dvsType == DivisionMode.Division13)
				{
					if (i==1)
					{
						iWidth = iControlX/4 * 2;
						iHeight = iControlY/4 * 2;
						x=0;
						y=0;
					}
					else 
					{
						iWidth = iControlX / 4;
						iHeight = iControlY/4;
						if ((i>=2) && (i<=5))
						{
							x=2*iWidth+((i-2)%2)*iWidth;
							y=((i-2)/2) * iHeight;
						}
						else
						{
							x = ((i-6)%4) * iWidth;
							y = iHeight*2 + ((i-6)/4) * iHeight;
						}
					}
				}
				
				iBorderedWidth = (iWidth - 2 * miChannelBorderWidth > 0)?(iWidth - 2 * miChannelBorderWidth):0;
				iBorderedHeight = (iHeight - 2 * miChannelBorderWidth > 0)?(iHeight - 2 * miChannelBorderWidth):0;
				rcBorderControlbounds = new Rectangle(new Point(miChannelBorderWidth,miChannelBorderWidth),new Size(iBorderedWidth,iBorderedHeight));
				rcScreenControlbounds = new Rectangle(new Point(x,y),new Size(iWidth,iHeight));	
				Panel pnlBorderControl = new Panel();
				PictureBox picScreenControl = new PictureBox();
				picScreenControl.Name = "Screen" + i.ToString(); 				
				picScreenControl.BackColor = mChannelScreenColor;				
				picScreenControl.Location = rcBorderControlbounds.Location;
				picScreenControl.Size = rcBorderControlbounds.Size;
				picScreenControl.SizeMode = GetRealSizeMode(this.mChannelsSizeMode);
				picScreenControl.AllowDrop = true;
				picScreenControl.Tag = i;
				//Add Text Label
				ChannelLabel lblTextControl = new ChannelLabel();
				lblTextControl.Text = "";
				lblTextControl.BackColor = System.Drawing.Color.Transparent;
				lblTextControl.Location = rcBorderControlbounds.Location;
				lblTextControl.Size = rcBorderControlbounds.Size;
				lblTextControl.TextAlign = ContentAlignment.TopLeft;
				lblTextControl.AllowDrop = true;
				lblTextControl.Dock = DockStyle.Fill;
				lblTextControl.MouseEnter +=new EventHandler(picScreen_MouseEnter);
				lblTextControl.MouseLeave +=new EventHandler(picScreen_MouseLeave);
				lblTextControl.DragOver +=new DragEventHandler(picScreen_DragOver);
				lblTextControl.DragDrop +=new DragEventHandler(picScreen_DragDrop);								
				lblTextControl.Tag = i;

				pnlBorderControl.Name = "Border" + i.ToString();
				pnlBorderControl.BackColor = mChannelBorderColor;
				pnlBorderControl.Location = rcScreenControlbounds.Location;
				pnlBorderControl.Size = rcScreenControlbounds.Size;
				pnlBorderControl.Tag = i;
				pnlBorderControl.Controls.Add(picScreenControl);								
				picScreenControl.Controls.Add(lblTextControl);
				this.Controls.Add(pnlBorderControl);
				Channel chInstance = new Channel();
				chInstance.BorderControl = pnlBorderControl;
				chInstance.ScreenControl = picScreenControl;
				chInstance.TextControl = lblTextControl;
				chInstance.ChannelNO = i;
				chInstance.SetParent(this);
				chInstance.BrandImage = mChannelBrandImage;
				chInstance.ScreenControl.Paint += new PaintEventHandler(chInstance.ScreenControl_Paint);
				mChannels.Add(chInstance);                
			}            
		}

		public void RemoveScreenMouseDragDrop(int chid)
		{			
			Channels[chid].TextControl.DragDrop -= new System.Windows.Forms.DragEventHandler(this.picScreen_DragDrop);
		}


		private void AdjustDivisionSize()
		{
			if (mChannels == null | mChannels.Count == 0) return;
			int iDivisionCount = 0;
			int iControlX = this.Width;
			int iControlY = this.Height;
			int iWidth = 0 ;
			int iHeight = 0;
			int iBorderedWidth = 0;
			int iBorderedHeight = 0;			
			Rectangle rcScreenControlbounds,rcBorderControlbounds;
			int x =0;
			int y =0;
			iDivisionCount = this.GetChannelsCountOfMode(mDivisionMode);
			for ( int i = 1 ; i <= iDivisionCount ; i ++ )
			{
				if (mDivisionMode == DivisionMode.Division16 |
					mDivisionMode == DivisionMode.Division9 |
					mDivisionMode == DivisionMode.Division4 |
					mDivisionMode == DivisionMode.Division1)
				{
					int iRow,iColumn;
					iRow = iColumn = (int)(Math.Sqrt(iDivisionCount));
					iWidth = iControlX / iRow;
					iHeight = iControlY / iColumn ;
					x = (i-1) % iRow * iWidth;
					y = (i-1) / iColumn * iHeight;
				}
				else if (mDivisionMode == DivisionMode.Division6)
				{
					if (i==1)
					{
						iWidth = iControlX/3 * 2;
						iHeight = iControlY/3 * 2;
						x=0;
						y=0;
					}
					else 
					{
						iWidth = iControlX / 3;
						iHeight = iControlY/3;
						if ((i==2) || (i==3))
						{
							x=2*iWidth;
							y=(i-2) * iHeight;
						}
						else
						{
							x = (i-4) * iWidth;
							y = iHeight*2;
						}
					}

				}
				else if(mDivisionMode == DivisionMode.Division8)
				{
					if (i==1)
					{
						iWidth = iControlX/4 * 3;
						iHeight = iControlY/4 * 3;
						x=0;
						y=0;
					
					}
					else
					{
						iWidth = iControlX/4;
						iHeight = iControlY/4;
						if ((i>=2) && (i<=4))
						{
							x=3*iWidth;
							y=(i-2) * iHeight;
						
						}
						else
						{
							x = (i-5) * iWidth;
							y= iHeight*3;
						}
					}
				}
				else if(mDivisionMode == DivisionMode.Division10)
				{
					if ((i==1) ||(i==2))
					{
						iWidth = iControlX/2;
						iHeight = iControlY/2;
						x = (i-1)%2*iWidth;
						y = 0;	
					}
					else
					{
						iWidth = iControlX/4;
						iHeight = iControlY/4;
						x = (i-3)%4*iWidth;
						y = 2*iHeight+(i-3)/4*iHeight;
					}

				}
				else if(mDivisionMode == DivisionMode.Division13)
				{
					if (i==1)
					{
						iWidth = iControlX/4 * 2;
						iHeight = iControlY/4 * 2;
						x=0;
						y=0;
					}
					else 
					{
						iWidth = iControlX / 4;
						iHeight = iControlY/4;
						if ((i>=2) && (i<=5))
						{
							x=2*iWidth+((i-2)%2)*iWidth;
							y=((i-2)/2) * iHeight;
						}
						else
						{
							x = ((i-6)%4) * iWidth;
							y = iHeight*2 + ((i-6)/4) * iHeight;
						}
					}
				}
				
				iBorderedWidth = (iWidth - 2 * miChannelBorderWidth > 0)?(iWidth - 2 * miChannelBorderWidth):0;
				iBorderedHeight = (iHeight - 2 * miChannelBorderWidth > 0)?(iHeight - 2 * miChannelBorderWidth):0;
				rcBorderControlbounds = new Rectangle(new Point(miChannelBorderWidth,miChannelBorderWidth),new Size(iBorderedWidth,iBorderedHeight));
				rcScreenControlbounds = new Rectangle(new Point(x,y),new Size(iWidth,iHeight));	

				//改變程式規則使變化更小
				mChannels[i].ScreenControl.Location = rcBorderControlbounds.Location;
				mChannels[i].ScreenControl.Size = rcBorderControlbounds.Size;	
				mChannels[i].BorderControl.Location = rcScreenControlbounds.Location;
				mChannels[i].BorderControl.Size = rcScreenControlbounds.Size;			
			}            
		}
		private System.Windows.Forms.PictureBoxSizeMode GetRealSizeMode(ImageSizeMode szChannelsSizeMode)
		{
			System.Windows.Forms.PictureBoxSizeMode realmode;
			switch (szChannelsSizeMode)
			{
				case ImageSizeMode.StretchImage:
					realmode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;				
					break;
				case ImageSizeMode.CenterImage:
					realmode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
					break;				
				default:
					realmode = System.Windows.Forms.PictureBoxSizeMode.Normal;
					break;
			}
			return realmode;
		}
		private IJpeg_Header GetIJpeg_HeaderInstance(string strTargetMachineCode)
		{
			if (DivisionMonitor.htIJpeg == null)
			{
				Hashtable temp = new Hashtable(26, 0.5f);
				temp.Add(DivisionMonitor.MCODE_3016, 0);
				temp.Add(DivisionMonitor.MCODE_3009, 1);
				temp.Add(DivisionMonitor.MCODE_3004, 2);
				temp.Add(DivisionMonitor.MCODE_3226, 3);
				temp.Add(DivisionMonitor.MCODE_3229, 4);
				temp.Add(DivisionMonitor.MCODE_3224, 5);
				temp.Add(DivisionMonitor.MCODE_3024, 6);
				temp.Add(DivisionMonitor.MCODE_3014, 7);
				temp.Add(DVRUtil.MC_3024M, 8);
				temp.Add(DVRUtil.MC_3024MD, 9);
				temp.Add(DVRUtil.MC_3021M, 10);
				temp.Add(DVRUtil.MC_3021MD, 11);
				temp.Add(DivisionMonitor.MCODE_3021t, 12);
				DivisionMonitor.htIJpeg = temp;
			}
			IJpeg_Header returnValue = null;
			string machineCode = strTargetMachineCode;
			object codeIndex = machineCode;
			if (machineCode != null)
			{
				codeIndex = DivisionMonitor.htIJpeg[codeIndex];
				if (codeIndex != null)
				{
					switch ((int)codeIndex)
					{
						case 0:
							returnValue = new JpegHeader3016();
							break;
						case 1:
							returnValue = new JpegHeader3016();
							break;
						case 2:
							returnValue = new JpegHeader3016();
							break;
						case 3:
							returnValue = new JpegHeader3016();
							break;
						case 4:
							returnValue = new JpegHeader3016();
							break;
						case 5:
							returnValue = new JpegHeader3016();
							break;
						case 6:
							returnValue = new JpegHeader3024();
							break;
						case 7:
							returnValue = new JpegHeader3014();
							break;
						case 8:
							returnValue = new JpegHeader3024M();
							break;
						case 9:
							returnValue = new JpegHeader3024MD();
							break;
						case 10:
							returnValue = new JpegHeader3021M();
							break;
						case 11:
							returnValue = new JpegHeader3021MD();
							break;
						case 12:
							returnValue = new JpegHeader3021t();
							break;
					}
				}
			}
			return returnValue;
		}
		private IDVRImages GetIDVRImagesInstance(
			string strTargetMachineCode)
		{
			IDVRImages returnValue = null;			
			string machineCode = TargetMachineCode;
			object internedCode = machineCode;
			if (machineCode != null)
			{
				internedCode = string.IsInterned((string)internedCode);
				if (DivisionMonitor.MCODE_3014.Equals(internedCode))
				{
					returnValue = new DVRImages3014();					
				}
				// target machinecode add here.
			}
			return returnValue;
		}
		private int GetChannelsCountOfMode(DivisionMode dvsType)
		{			
			return (int)dvsType;
		}

		#endregion
		#region Events Processing -------------------------------------------------

		private static System.Collections.Hashtable htIJpeg = null;
		private void DivisionMonitor_Resize(object sender, System.EventArgs e)
		{
			AdjustDivisionSize();
		}
		private void picScreen_MouseEnter(object sender, System.EventArgs e)
		{
			if (mChannelMouseFocus)
			{
				
				Label temp;
				temp = sender as Label;
				if ((temp !=null) && (mChannels[(int)temp.Tag] != null))
				{				
					mChannels[(int)temp.Tag].BorderControl.BackColor = mChannelHoverColor;
				}
			}
		}
		private void picScreen_MouseLeave(object sender, System.EventArgs e)
		{
			if (mChannelMouseFocus)
			{
				Label temp;
				temp = sender as Label;
				if ((temp !=null) && (mChannels[(int)temp.Tag] != null))
				{				
					mChannels[(int)temp.Tag].BorderControl.BackColor = mChannelBorderColor;
				}
			}
		}
		private void picScreen_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			Label dropCh =sender as Label;			
			if (dropCh ==null )
			{	
				e.Effect = DragDropEffects.None;
				return;
			}
			
			if (!e.Data.GetDataPresent(typeof(TreeNode)))
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			TreeNode tNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
			Uri tUri = tNode.Tag as Uri;
			if (tUri == null)
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			//Left mouse button down (Mono leaves the mouse buttons out of KeyState).
			bool bLeftDown = (e.KeyState & 1) == 1 || (Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left;
			if (bLeftDown && 
				(e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
			{
				e.Effect = DragDropEffects.Move;
			}
			else if(bLeftDown && 
				(e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
			this.miDropChannelNo =(int)dropCh.Tag; 
					
			}
		private int miDropChannelNo;		
        private void picScreen_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			try
			{
				if (e.Data.GetDataPresent(typeof(TreeNode)))
				{					
					TreeNode tNode;
					tNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
					Uri tUri = tNode.Tag as Uri;
					if (e.Effect == DragDropEffects.Copy ||
						e.Effect == DragDropEffects.Move)
					{
						if (is3024MOneCh)
						{
							//Release All channel link.
							this.AllClose();							
							mChannels[miDropChannelNo].ChannelNO = tNode.Index + 1;	 
						}						
						mChannels[miDropChannelNo].Close();						
						mChannels[miDropChannelNo].Uri = tUri;					
						mChannels[miDropChannelNo].RealChannelID = tNode.Index + 1;
						if (tNode.Text.IndexOf(':') == -1)
						{
							mChannels[miDropChannelNo].ChannelTitle = tNode.Text;
						}
						else
						{
							mChannels[miDropChannelNo].ChannelTitle = tNode.Text.Substring(tNode.Text.IndexOf(':') + 1);
						}						
						mChannels[miDropChannelNo].Run();
						mChannels[miDropChannelNo].TextControl.Text = "";
						mChannels[miDropChannelNo].TextControl.ClearQueue();
						
					} 
				}
			}
			catch(Exception excp)
			{				
				#if DEBUG
				Debug.WriteLine("lordaTor VideoControl DragDrop exception: " + excp.Message);
				#endif
			}
			
		}
		public IDVRNetRequest GetDVRNetRequest(string strHostname, int port, WebProxy wp, int dvrCh)
		{
			IDVRNetRequest returnReq = null;
			if (DVRUtil.IsSupportMpeg4(TargetMachineCode))
			{
				DVRNetRequestM4 m4Req = new DVRNetRequestM4(strHostname, port, wp, dvrCh - 1);
				m4Req.VideoReceiver = VideoReceiver;
				returnReq = m4Req;
			}
			else
			{
				returnReq = new DVRNetRequest(strHostname, port, wp);
			}
			return returnReq;
		}
		#endregion
			
		#region Events
		#region DivisionMonitor.OnWorkStateChanged
		public class WorkStateChangedEventArgs:System.EventArgs
		{
			private ImgWorkStatus mOldWorkState;
			public ImgWorkStatus OldWorkState 
			{
				get{return this.mOldWorkState;}
				set{this.mOldWorkState = value;}
			}
			private ImgWorkStatus mNewWorkState;
			public ImgWorkStatus NewWorkState 
			{
				get{return this.mNewWorkState;}
				set{this.mNewWorkState = value;}
			}
			private Channel mCh;
			public Channel SenderChannel 
			{
				get{return this.mCh;}
				set{this.mCh = value;}
			}
		}
		public delegate void WorkStateChangedCallBack(object sender , WorkStateChangedEventArgs e);		
		public event WorkStateChangedCallBack WorkStateChanged =  null;
		protected virtual void OnWorkStateChanged(Channel ch,ImgWorkStatus dwOldWorkState,ImgWorkStatus dwNewWorkState)
		{
			if (WorkStateChanged != null)
			{
				this.mImgWorkState = dwNewWorkState;
				WorkStateChangedEventArgs e = new WorkStateChangedEventArgs();						
				e.SenderChannel = ch;
				e.OldWorkState = dwOldWorkState;
				e.NewWorkState = dwNewWorkState;
				WorkStateChanged(this,e);
			}
			else
			{
				this.mImgWorkState = dwNewWorkState;
			}
		}
		public void AddOnWorkStateChanged(WorkStateChangedCallBack handler)
		{
			if (WorkStateChanged == null)			
				WorkStateChanged = handler;			
			else
				WorkStateChanged += handler;
		}	
		public void RemoveOnWorkStateChanged(WorkStateChangedCallBack handler)
		{			
			WorkStateChanged -= handler;
		}
		#endregion
		#region DivisionMonitor.OnPlayRateChanged
		public class PlayRateChangedEventArgs:System.EventArgs
		{
			private short mOldPlayRate;
			public short OldPlayRate 
			{
				get{return this.mOldPlayRate;}
				set{this.mOldPlayRate = value;}
			}
			private short mNewPlayRate;
			public short NewPlayRate 
			{
				get{return this.mNewPlayRate;}
				set{this.mNewPlayRate = value;}
			}
			private ImgWorkStatus mNewWorkState;
			public ImgWorkStatus NewWorkState 
			{
				get{return this.mNewWorkState;}
				set{this.mNewWorkState = value;}
			}
			private Channel mCh;
			public Channel SenderChannel 
			{
				get{return this.mCh;}
				set{this.mCh = value;}
			}
		}
		public delegate void PlayRateChangedCallBack(object sender , PlayRateChangedEventArgs e);		
		public event PlayRateChangedCallBack PlayRateChanged =  null;
		protected virtual void OnPlayRateChanged(Channel ch,short sOldPlayRate,short sNewPlayRate,ImgWorkStatus dwNewWorkState)
		{
			if (PlayRateChanged != null)
			{
				try
				{
					this.mImgPlayRate = sNewPlayRate;
					PlayRateChangedEventArgs e = new PlayRateChangedEventArgs();						
					e.SenderChannel = ch;
					e.OldPlayRate = sOldPlayRate;
					e.NewPlayRate = sNewPlayRate;
					e.NewWorkState = dwNewWorkState;
					PlayRateChanged(this,e);
				}
				catch (System.Exception excp)
				{
					#if DEBUG
					System.Diagnostics.Debug.WriteLine("lordaTor DivisionMonitor OnPlayRateChanged Exception:" + excp.Message);			
					#endif 
				}
			}
		}
		public void AddOnPlayRateChanged(PlayRateChangedCallBack handler)
		{
			if (PlayRateChanged == null)			
				PlayRateChanged = handler;			
			else
				PlayRateChanged += handler;
		}	
		public void RemoveOnPlayRateChanged(PlayRateChangedCallBack handler)
		{			
			PlayRateChanged -= handler;
		}
		#endregion
		#region DivisionMonitor.OnTookEndHappened
		public class ToEndHappenedEventArgs:System.EventArgs
		{			
			private string msEndInfo;
			public string EndInfo 
			{
				get{return this.msEndInfo;}
				set{this.msEndInfo = value;}
			}			
			private Channel mCh;
			public Channel SenderChannel 
			{
				get{return this.mCh;}
				set{this.mCh = value;}
			}
		}
		public delegate void ToEndCallBack(object sender , ToEndHappenedEventArgs e);		
		public event ToEndCallBack ToEndHappened =  null;
		protected virtual void OnToEndHappened(Channel ch,string sEndInfo)
		{
			if (ToEndHappened != null)
			{
				ToEndHappenedEventArgs e = new ToEndHappenedEventArgs();						
				e.SenderChannel = ch;
				e.EndInfo = sEndInfo;
				ToEndHappened(this,e);
			}
		}
		public void AddOnToEndHappened(ToEndCallBack handler)
		{
			if (ToEndHappened == null)			
				ToEndHappened = handler;			
			else
				ToEndHappened += handler;
		}	
		public void RemoveOnToEndHappened(ToEndCallBack handler)
		{			
			ToEndHappened -= handler;
		}
		#endregion
		#region UserControlReponse.OnConnectFail
		public class ConnectFailEventArgs:System.EventArgs
		{
			private string mResponseString;
			public string ResponseString 
			{
				get{return this.mResponseString;}
				set{this.mResponseString = value;}
			}
			private Channel mCh;
			public Channel SenderChannel 
			{
				get{return this.mCh;}
				set{this.mCh = value;}
			}
		}
		public delegate void ConnectFailCallBack(object sender , ConnectFailEventArgs e);		
		public event ConnectFailCallBack ConnectFail =  null;
		protected virtual void OnConnectFail(Channel ch, string sResponseString)
		{
			if (ConnectFail != null)
			{
				ConnectFailEventArgs e = new ConnectFailEventArgs();						
				e.SenderChannel = ch;
				e.ResponseString = sResponseString;
				ConnectFail(this,e);
			}
		}
		public void AddOnConnectFail(ConnectFailCallBack handler)
		{
			if (ConnectFail == null)			
				ConnectFail = handler;			
			else
				ConnectFail += handler;
		}	
		public void RemoveOnConnectFail(ConnectFailCallBack handler)
		{			
			ConnectFail -= handler;
		}
		#endregion
		#region DivisionMonitor.OnRecWorkStateChanged
		public class WorkStateRecChangedEventArgs:System.EventArgs
		{
			private ImgWorkStatus mNewWorkState;
			public ImgWorkStatus NewWorkState 
			{
				get{return this.mNewWorkState;}
				set{this.mNewWorkState = value;}
			}
			private ImgRecordState mOldRecWorkState;
			public ImgRecordState OldRecWorkState
			{
				get{return this.mOldRecWorkState;}
				set{this.mOldRecWorkState = value;}
			}
			private ImgRecordState mNewRecWorkState;
			public ImgRecordState NewRecWorkState 
			{
				get{return this.mNewRecWorkState;}
				set{this.mNewRecWorkState = value;}
			}
			private Channel mCh;
			public Channel SenderChannel 
			{
				get{return this.mCh;}
				set{this.mCh = value;}
			}
		}
		public delegate void WorkStateRecChangedCallBack(object sender , WorkStateRecChangedEventArgs e);		
		public event WorkStateRecChangedCallBack WorkStateRecChanged =  null;
		protected virtual void OnWorkStateRecChanged(Channel ch,ImgRecordState dwOldRecWorkState,ImgRecordState dwNewRecWorkState , ImgWorkStatus dwNewWorkState)
		{
			if (WorkStateRecChanged != null)
			{
				this.mImgWorkState = dwNewWorkState;
				this.mImgRecWorkState = dwNewRecWorkState;
				WorkStateRecChangedEventArgs e = new WorkStateRecChangedEventArgs();						
				e.SenderChannel = ch;
				e.OldRecWorkState = dwOldRecWorkState;
				e.NewRecWorkState = dwNewRecWorkState;
				e.NewWorkState = dwNewWorkState;
				WorkStateRecChanged(this,e);
			}
			else
			{
				this.mImgWorkState = dwNewWorkState;
				this.mImgRecWorkState = dwNewRecWorkState;
			}
		}
		public void AddOnWorkStateRecChanged(WorkStateRecChangedCallBack handler)
		{
			if (WorkStateRecChanged == null)			
				WorkStateRecChanged = handler;			
			else
				WorkStateRecChanged += handler;
		}	
		public void RemoveOnWorkStateRecChanged(WorkStateRecChangedCallBack handler)
		{			
			WorkStateRecChanged -= handler;
		}
		#endregion
		#region DivisionMonitor.OnWorkStateMotionAlarmChanged
		public class WorkStateMotionAlarmChangedEventArgs:System.EventArgs
		{
			private ImgWorkStatus mNewWorkState;
			public ImgWorkStatus NewWorkState 
			{
				get{return this.mNewWorkState;}
				set{this.mNewWorkState = value;}
			}
			private ImgMotionAlarmState mOldMotionAlarmWorkState;
			public ImgMotionAlarmState OldMotionAlarmWorkState 
			{
				get{return this.mOldMotionAlarmWorkState;}
				set{this.mOldMotionAlarmWorkState = value;}
			}
			private ImgMotionAlarmState mNewMotionAlarmWorkState;
			public ImgMotionAlarmState NewMotionAlarmWorkState 
			{
				get{return this.mNewMotionAlarmWorkState;}
				set{this.mNewMotionAlarmWorkState = value;}
			}

			private Channel mCh;
			public Channel SenderChannel 
			{
				get{return this.mCh;}
				set{this.mCh = value;}
			}
		}
		public delegate void WorkStateMotionAlarmChangedCallBack(object sender , WorkStateMotionAlarmChangedEventArgs e);		
		public event WorkStateMotionAlarmChangedCallBack WorkStateMotionAlarmChanged =  null;
		protected virtual void OnWorkStateMotionAlarmChanged(Channel ch,ImgMotionAlarmState dwOldMotionAlarmWorkState,ImgMotionAlarmState dwNewMotionAlarmWorkState, ImgWorkStatus dwNewWorkState)
		{
			if (WorkStateMotionAlarmChanged != null)
			{
				this.mImgWorkState = dwNewWorkState;				
				this.mImgMotionAlarmState = dwNewMotionAlarmWorkState;
				WorkStateMotionAlarmChangedEventArgs e = new WorkStateMotionAlarmChangedEventArgs();						
				e.SenderChannel = ch;
				e.OldMotionAlarmWorkState = dwOldMotionAlarmWorkState;
				e.NewMotionAlarmWorkState = dwNewMotionAlarmWorkState;
				e.NewWorkState = dwNewWorkState;
				if (WorkStateMotionAlarmChanged != null)
					WorkStateMotionAlarmChanged(this,e);
			}
		}
		public void AddOnWorkStateMotionAlarmChanged(WorkStateMotionAlarmChangedCallBack handler)
		{
			if (WorkStateMotionAlarmChanged == null)			
				WorkStateMotionAlarmChanged = handler;			
			else
				WorkStateMotionAlarmChanged += handler;
		}	
		public void RemoveOnWorkStateMotionAlarmChanged(WorkStateMotionAlarmChangedCallBack handler)
		{			
			WorkStateMotionAlarmChanged-= handler;
		}
		#endregion
		#region DivisionMonitor.OnWorkStateSensorAlarmChanged
		public class WorkStateSensorAlarmChangedEventArgs:System.EventArgs
		{
			private ImgWorkStatus mNewWorkState;
			public ImgWorkStatus NewWorkState 
			{
				get{return this.mNewWorkState;}
				set{this.mNewWorkState = value;}
			}
			private ImgSensorAlarmState mOldSensorAlarmWorkState;
			public ImgSensorAlarmState OldSensorAlarmWorkState 
			{
				get{return this.mOldSensorAlarmWorkState;}
				set{this.mOldSensorAlarmWorkState = value;}
			}
			private ImgSensorAlarmState mNewSensorAlarmWorkState;
			public ImgSensorAlarmState NewSensorAlarmWorkState 
			{
				get{return this.mNewSensorAlarmWorkState;}
				set{this.mNewSensorAlarmWorkState = value;}
			}

			private Channel mCh;
			public Channel SenderChannel 
			{
				get{return this.mCh;}
				set{this.mCh = value;}
			}
		}
		public delegate void WorkStateSensorAlarmChangedCallBack(object sender , WorkStateSensorAlarmChangedEventArgs e);		
		public event WorkStateSensorAlarmChangedCallBack WorkStateSensorAlarmChanged =  null;
		protected virtual void OnWorkStateSensorAlarmChanged(Channel ch, ImgSensorAlarmState dwOldSensorAlarmWorkState, ImgSensorAlarmState dwNewSensorAlarmWorkState, ImgWorkStatus dwNewWorkState)
		{
			if (WorkStateSensorAlarmChanged != null)
			{
				this.mImgWorkState = dwNewWorkState;				
				this.mImgSensorAlarmState = dwNewSensorAlarmWorkState;
				WorkStateSensorAlarmChangedEventArgs e = new WorkStateSensorAlarmChangedEventArgs();						
				e.SenderChannel = ch;
				e.OldSensorAlarmWorkState = dwOldSensorAlarmWorkState;
				e.NewSensorAlarmWorkState = dwNewSensorAlarmWorkState;
				e.NewWorkState = dwNewWorkState;
				if (WorkStateSensorAlarmChanged != null)
					WorkStateSensorAlarmChanged(this,e);
			}
		}
		public void AddOnWorkStateSensorAlarmChanged(WorkStateSensorAlarmChangedCallBack handler)
		{
			if (WorkStateSensorAlarmChanged == null)			
				WorkStateSensorAlarmChanged = handler;			
			else
				WorkStateSensorAlarmChanged += handler;
		}	
		public void RemoveOnWorkStateSensorAlarmChanged(WorkStateSensorAlarmChangedCallBack handler)
		{			
			WorkStateSensorAlarmChanged -= handler;
		}
		#endregion
		#region DivisionMonitor.OnWorkStateVlossChanged
		public class WorkStateVlossChangedEventArgs:System.EventArgs
		{
			private byte mOldVlossWorkState;
			public byte OldVlossWorkState 
			{
				get{return this.mOldVlossWorkState;}
				set{this.mOldVlossWorkState = value;}
			}
			private byte mNewVlossWorkState;
			public byte NewVlossWorkState 
			{
				get{return this.mNewVlossWorkState;}
				set{this.mNewVlossWorkState = value;}
			}			
			private Channel mCh;
			public Channel SenderChannel 
			{
				get{return this.mCh;}
				set{this.mCh = value;}
			}
		}
		public delegate void WorkStateVlossChangedCallBack(object sender , WorkStateVlossChangedEventArgs e);		
		public event WorkStateVlossChangedCallBack WorkStateVlossChanged =  null;
		protected virtual void OnWorkStateVlossChanged(Channel ch, byte dwOldVlossWorkState, byte dwNewVlossWorkState)
		{
			if (WorkStateVlossChanged != null)
			{
				this.mImgVlossState = dwNewVlossWorkState;
				WorkStateVlossChangedEventArgs e = new WorkStateVlossChangedEventArgs();						
				e.SenderChannel = ch;
				e.OldVlossWorkState = dwOldVlossWorkState;
				e.NewVlossWorkState = dwNewVlossWorkState;
				WorkStateVlossChanged(this,e);
			}
		}
		public void AddOnWorkStateVlossChanged(WorkStateVlossChangedCallBack handler)
		{
			if (WorkStateVlossChanged == null)			
				WorkStateVlossChanged = handler;			
			else
				WorkStateVlossChanged += handler;
		}	
		public void RemoveOnWorkStateVlossChanged(WorkStateVlossChangedCallBack handler)
		{			
			WorkStateVlossChanged -= handler;
		}
		#endregion
		#region DivisionMonitor.OnWorkStateNotifyIconMotionAlarmChanged
		public class WorkStateNotifyIconMotionAlarmChangedEventArgs:System.EventArgs
		{
			private ImgMotionAlarmState mOldMotionAlarmWorkState;
			public ImgMotionAlarmState OldMotionAlarmWorkState 
			{
				get{return this.mOldMotionAlarmWorkState;}
				set{this.mOldMotionAlarmWorkState = value;}
			}
			private ImgMotionAlarmState mNewMotionAlarmWorkState;
			public ImgMotionAlarmState NewMotionAlarmWorkState 
			{
				get{return this.mNewMotionAlarmWorkState;}
				set{this.mNewMotionAlarmWorkState = value;}
			}
			private Channel mCh;
			public Channel SenderChannel 
			{
				get{return this.mCh;}
				set{this.mCh = value;}
			}
			private string strMessage;
			public string NotifyIconMessage 
			{
				get{return this.strMessage;}
				set{this.strMessage = value;}
			}

		}
		public delegate void WorkStateNotifyIconMotionAlarmChangedCallBack(object sender , WorkStateNotifyIconMotionAlarmChangedEventArgs e);		
		public event WorkStateNotifyIconMotionAlarmChangedCallBack WorkStateNotifyIconMotionAlarmChanged =  null;
		protected virtual void OnWorkStateNotifyIconMotionAlarmChanged(Channel ch, ImgMotionAlarmState dwOldMotionAlarmWorkState, ImgMotionAlarmState dwNewMotionAlarmWorkState , string dwstrNotifyIconMessage)
		{
			if (this.WorkStateNotifyIconMotionAlarmChanged != null)
			{
				this.mImgMotionAlarmState = dwNewMotionAlarmWorkState;
				WorkStateNotifyIconMotionAlarmChangedEventArgs e = new WorkStateNotifyIconMotionAlarmChangedEventArgs();						
				e.SenderChannel = ch;
				e.OldMotionAlarmWorkState = dwOldMotionAlarmWorkState;
				e.NewMotionAlarmWorkState = dwNewMotionAlarmWorkState;
				e.NotifyIconMessage = dwstrNotifyIconMessage;
				WorkStateNotifyIconMotionAlarmChanged(this,e);
			}
		}
		public void AddOnWorkStateNotifyIconMotionAlarmChanged(WorkStateNotifyIconMotionAlarmChangedCallBack handler)
		{
			if (WorkStateNotifyIconMotionAlarmChanged == null)			
				WorkStateNotifyIconMotionAlarmChanged = handler;			
			else
				WorkStateNotifyIconMotionAlarmChanged += handler;
		}	
		public void RemoveOnWorkStateNotifyIconMotionAlarmChanged(WorkStateNotifyIconMotionAlarmChangedCallBack handler)
		{			
			WorkStateNotifyIconMotionAlarmChanged -= handler;
		}
		#endregion
		#region DivisionMonitor.OnWorkStateNotifyIconSensorAlarmChanged
		public class WorkStateNotifyIconSensorAlarmChangedEventArgs:System.EventArgs
		{			
			private ImgSensorAlarmState mOldSensorAlarmWorkState;
			public ImgSensorAlarmState OldSensorAlarmWorkState 
			{
				get{return this.mOldSensorAlarmWorkState;}
				set{this.mOldSensorAlarmWorkState = value;}
			}
			private ImgSensorAlarmState mNewSensorAlarmWorkState;
			public ImgSensorAlarmState NewSensorAlarmWorkState 
			{
				get{return this.mNewSensorAlarmWorkState;}
				set{this.mNewSensorAlarmWorkState = value;}
			}
			private Channel mCh;
			public Channel SenderChannel 
			{
				get{return this.mCh;}
				set{this.mCh = value;}
			}
			private string strMessage;
			public string NotifyIconMessage 
			{
				get{return this.strMessage;}
				set{this.strMessage = value;}
			}
		}
		public delegate void WorkStateNotifyIconSensorAlarmChangedCallBack(object sender , WorkStateNotifyIconSensorAlarmChangedEventArgs e);		
		public event WorkStateNotifyIconSensorAlarmChangedCallBack WorkStateNotifyIconSensorAlarmChanged =  null;
		protected virtual void OnWorkStateNotifyIconSensorAlarmChanged(Channel ch, ImgSensorAlarmState dwOldSensorAlarmWorkState, ImgSensorAlarmState dwNewSensorAlarmWorkState , string dwstrNotifyIconMessage)
		{
			if (WorkStateNotifyIconSensorAlarmChanged != null)
			{				
				this.mImgSensorAlarmState = dwNewSensorAlarmWorkState;
				WorkStateNotifyIconSensorAlarmChangedEventArgs e = new WorkStateNotifyIconSensorAlarmChangedEventArgs();						
				e.SenderChannel = ch;
				e.OldSensorAlarmWorkState = dwOldSensorAlarmWorkState;
				e.NewSensorAlarmWorkState = dwNewSensorAlarmWorkState;
				e.NotifyIconMessage = dwstrNotifyIconMessage;
				if (WorkStateNotifyIconSensorAlarmChanged != null)
					WorkStateNotifyIconSensorAlarmChanged(this,e);
			}
		}
		public void AddOnWorkStateNotifyIconSensorAlarmChanged(WorkStateNotifyIconSensorAlarmChangedCallBack handler)
		{
			if (WorkStateNotifyIconSensorAlarmChanged == null)			
				WorkStateNotifyIconSensorAlarmChanged = handler;			
			else
				WorkStateNotifyIconSensorAlarmChanged += handler;
		}	
		public void RemoveOnWorkStateNotifyIconSensorAlarmChanged(WorkStateNotifyIconSensorAlarmChangedCallBack handler)
		{			
			WorkStateNotifyIconSensorAlarmChanged -= handler;
		}
		#endregion
		#region DivisionMonitor.OnWorkStateDiskFullChanged
		public class WorkStateDiskFullChangedEventArgs:System.EventArgs
		{			
			private ImgDiskFullState mOldDiskFullWorkState;
			public ImgDiskFullState OldDiskFullWorkState 
			{
				get{return this.mOldDiskFullWorkState;}
				set{this.mOldDiskFullWorkState = value;}
			}
			private ImgDiskFullState mNewDiskFullWorkState;
			public ImgDiskFullState NewDiskFullWorkState 
			{
				get{return this.mNewDiskFullWorkState;}
				set{this.mNewDiskFullWorkState = value;}
			}

		}
		public delegate void WorkStateDiskFullChangedCallBack(object sender , WorkStateDiskFullChangedEventArgs e);		
		public event WorkStateDiskFullChangedCallBack WorkStateDiskFullChanged =  null;
		protected virtual void OnWorkStateDiskFullChanged(ImgDiskFullState dwOldDiskFullWorkState, ImgDiskFullState dwNewDiskFullWorkState)
		{
			if (WorkStateDiskFullChanged != null)
			{
				this.mImgDiskFullState = dwNewDiskFullWorkState;				
				WorkStateDiskFullChangedEventArgs e = new WorkStateDiskFullChangedEventArgs();						
				e.OldDiskFullWorkState = dwOldDiskFullWorkState;
				e.NewDiskFullWorkState = dwNewDiskFullWorkState;				
				if (WorkStateDiskFullChanged != null)
					WorkStateDiskFullChanged(this,e);
			}
		}
		public void AddOnWorkStateDiskFullChanged(WorkStateDiskFullChangedCallBack handler)
		{
			if (WorkStateDiskFullChanged == null)			
				WorkStateDiskFullChanged = handler;			
			else
				WorkStateDiskFullChanged += handler;
		}	
		public void RemoveOnWorkStateDiskFullChanged(WorkStateDiskFullChangedCallBack handler)
		{			
			WorkStateDiskFullChanged -= handler;
		}
		#endregion
		#region DivisionMonitor.OnWorkStateTextInsIndexChanged 
		public class WorkStateTextInsIndexChangedEventArgs:System.EventArgs
		{
			private byte mOldTextInsIndexWorkState;
			public byte OldTextInsIndexWorkState 
			{
				get{return this.mOldTextInsIndexWorkState;}
				set{this.mOldTextInsIndexWorkState = value;}
			}
			private byte mNewTextInsIndexWorkState;
			public byte NewTextInsIndexWorkState 
			{
				get{return this.mNewTextInsIndexWorkState;}
				set{this.mNewTextInsIndexWorkState = value;}
			}			
			private byte mNewTextInsExceptionWorkState;
			public byte NewTextInsExceptionWorkState 
			{
				get{return this.mNewTextInsExceptionWorkState;}
				set{this.mNewTextInsExceptionWorkState = value;}
			}
			private Channel mCh;
			public Channel SenderChannel 
			{
				get{return this.mCh;}
				set{this.mCh = value;}
			}
		}
		public delegate void WorkStateTextInsIndexChangedCallBack(object sender , WorkStateTextInsIndexChangedEventArgs e);		
		public event WorkStateTextInsIndexChangedCallBack WorkStateTextInsIndexChanged =  null;
		protected virtual void OnWorkStateTextInsIndexChanged(Channel ch, byte dwOldTextInsIndexWorkState, byte dwNewTextInsIndexWorkState,byte dwTextInsException)
		{
			if (WorkStateTextInsIndexChanged != null)
			{
				this.mImgTextInsIndexState = dwNewTextInsIndexWorkState;
				if (1 <= dwTextInsException)
				{					
					WorkStateTextInsIndexChangedEventArgs e = new WorkStateTextInsIndexChangedEventArgs();						
					e.SenderChannel = ch;
					e.OldTextInsIndexWorkState = dwOldTextInsIndexWorkState;
					e.NewTextInsIndexWorkState = dwNewTextInsIndexWorkState;
					e.NewTextInsExceptionWorkState = dwTextInsException;
					WorkStateTextInsIndexChanged(this,e);
				}
			}
		}
		public void AddOnWorkStateTextInsIndexChanged(WorkStateTextInsIndexChangedCallBack handler)
		{
			if (WorkStateTextInsIndexChanged == null)			
				WorkStateTextInsIndexChanged = handler;			
			else
				WorkStateTextInsIndexChanged += handler;
		}	
		public void RemoveOnWorkStateTextInsIndexChanged(WorkStateTextInsIndexChangedCallBack handler)
		{			
			WorkStateTextInsIndexChanged -= handler;
		}
		#endregion
		#endregion
		
		#region ChannelClasses  =======================================================


		public class ChannelsCollection: IEnumerable
		{
			ArrayList maChannels = new ArrayList();
			public Channel this[int ChannelNumber]
			{
				get
				{
					if (ChannelNumber > maChannels.Count | ChannelNumber <= 0)
					{
						return null;
					}
					else
					{
						return (Channel)maChannels[ChannelNumber-1];
					}
				}
			}	
			public bool Add(Channel newChannel)
			{
				if (newChannel != null)
				{
					maChannels.Add(newChannel);
					return true;
				}
				else
				{
					return false;
				}
			}
			public int Count
			{
				get
				{
					return maChannels.Count;
				}
			}
			public int LinkCount
			{
				get 
				{
					int count = 0 ;
					foreach (Channel ch in maChannels)
					{
						if (ch.Uri != null)
						{
							count ++;
						}
					}
					return count;
				}
			}
			public int RunStateCount
			{
				get 
				{
					int count = 0 ;
					foreach (Channel ch in maChannels)
					{
						if (ch.ChannelState == ChannelStatus.Run)
						{
							count ++;
						}
					}
					return count;
				}
			}
			public int PauseStateCount
			{
				get 
				{
					int count = 0 ;
					foreach (Channel ch in maChannels)
					{
						if (ch.ChannelState == ChannelStatus.Pause)
						{
							count ++;
						}
					}
					return count ;
				}
			}
			public int StopStateCount
			{
				get 
				{
					int count = 0 ;
					foreach (Channel ch in maChannels)
					{
						if (ch.ChannelState == ChannelStatus.Stop)
						{
							count ++;
						}
					}
					return count ;
				}
			}
			public int CloseStateCount
			{
				get 
				{
					int count = 0 ;
					foreach (Channel ch in maChannels)
					{
						if (ch.ChannelState == ChannelStatus.Close)
						{
							count ++;
						}
					}
					return count ;
				}
			}
			public Uri[] AllUri
			{
				get
				{
					Uri[] temp = new Uri[maChannels.Count];
					for (int i=0 ; i< maChannels.Count ; i++)
					{
						temp[i] = ((Channel)maChannels[i]).Uri;
					}
					return temp;
				}
			}
			public int[] AllRealChannelID
			{
				get 
				{	
					int[] temp = new int[maChannels.Count];
					for (int i=0 ; i< maChannels.Count ; i++)
					{
						temp[i] = ((Channel)maChannels[i]).RealChannelID;
					}
					return temp;
				}
			}
			#region IEnumerable Members

			public System.Collections.IEnumerator GetEnumerator()
			{
				return new ChannelsEnumerator(this);				
			}
			private class ChannelsEnumerator: IEnumerator
			{
				ChannelsCollection chc;
				private int channelNo = 0;
				public ChannelsEnumerator(ChannelsCollection chc)
				{
					this.chc = chc;
				}
				public bool MoveNext()
				{
					if (channelNo < chc.Count)
					{
						channelNo ++;
						return true;
					}
					else return false;
				}

				public void Reset()
				{
					this.channelNo = 0;
				}

				public object Current
				{
					get
					{
						return chc[channelNo];
					}
				}
			}
			#endregion
		}


		public class Channel
		{		
			private System.Windows.Forms.Panel pnlBorder;
			private System.Windows.Forms.PictureBox picScreen;
			private ChannelLabel textScreen;
			private int miChannelNO;			
			private ImgMotionAlarmState milastMotionState;
			private ImgSensorAlarmState milastSensorState;
			private int miRealChannelID;
			private string msChannelTitle;
			private int miTimeOut=10000;
			private ChannelStatus chState;
			private string msImageRecordTime = "";
			private bool mbImageAlarmEnable = false;
			private bool mbImageMotionEnable = false;
			private Uri mUri;
			private DivisionMonitor mParentMonitor;
			private Image mBrandImage;
			private byte[] bJPEGHeader;
			private Thread VideoThread;
			private IDVRNetRequest dvrReq;
			
			public System.Threading.AutoResetEvent CompletePauseSignal = new System.Threading.AutoResetEvent(false);

			private volatile bool videoThreadRunFlag = false;
			private static object syncDrawObj = new object();

			public Channel()
			{
				this.miTimeOut = 10000;
				this.miRealChannelID = 0;
				this.msImageRecordTime = "";
				lock (this)
				{
					this.chState = ChannelStatus.Close;	
				}

			}
			#region PIC Image V1.3
			static private Image alarmImage = null;
			static private Image motionImage  = null;
			private void initImageIcon()
			{
				string StartPath = System.Windows.Forms.Application.StartupPath + "\\stateGif\\";
				alarmImage = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(StartPath + "AlarmOnPic.gif")));
				motionImage = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(StartPath + "MotionOnPic.gif")));					
			}
			private Image GetAlarmImage()
			{
				if (alarmImage == null) this.initImageIcon();
				return alarmImage;
			}
			private Image GetMotionImage()
			{
				if (motionImage == null) this.initImageIcon();
				return motionImage;
			}			
			#endregion
			#region Basic properties
			public Panel BorderControl
			{
				get
				{
					return this.pnlBorder;
				}
				set
				{
					this.pnlBorder = value;
				}
			}

			public PictureBox ScreenControl
			{
				get
				{
					return this.picScreen;
				}
				set
				{
					this.picScreen = value;
				}
			}
			public ChannelLabel TextControl
			{
				get
				{
					return this.textScreen;
				}
				set
				{
					this.textScreen = value;
				}
			}
			public Uri Uri
			{
				get
				{
					return this.mUri;
				}
				set
				{
					lock (this)
					{
						this.mUri = value;
					}

				}
			}
			public int  ChannelNO
			{
				get
				{
					return this.miChannelNO;
				}
				set
				{
					this.miChannelNO = value;
				}
			}
			#region Notify Motion Alarm Icon Thread
			public ImgMotionAlarmState lastMotionState
			{
				get
				{
					return this.milastMotionState;
				}
				set
				{
					this.milastMotionState = value;
				}
			}
			#endregion
			#region Notify Sensor Alarm Icon Thread
			public ImgSensorAlarmState lastSensorState
			{
				get
				{
					return this.milastSensorState;
				}
				set
				{
					this.milastSensorState = value;
				}
			}
			#endregion
			public int  RealChannelID
			{
				get
				{
					return this.miRealChannelID;
				}
				set
				{
					this.miRealChannelID = value;
				}
			}
			public string ChannelTitle
			{
				get
				{
					return this.msChannelTitle;
				}
				set
				{
					this.msChannelTitle = value;
				}
			}
			public string ImageRecordTime
			{
				get
				{
					return this.msImageRecordTime;
				}
				set
				{
					this.msImageRecordTime = value;
				}
			}
			public bool ImageAlarmEnable
			{
				get
				{
					return this.mbImageAlarmEnable;
				}
				set
				{
					this.mbImageAlarmEnable = value;
				}
			}
			public bool ImageMotionEnable
			{
				get
				{
					return this.mbImageMotionEnable;
				}
				set
				{
					this.mbImageMotionEnable = value;
				}
			}
			public int TimeOut
			{
				get
				{
					return this.miTimeOut;
				}
				set
				{
					this.miTimeOut = value;
				}
			}
			public DivisionMonitor GetParent()
			{
				return this.mParentMonitor;
			}
			internal void SetParent(DivisionMonitor dm)
			{
				this.mParentMonitor = dm;
			}
			public DivisionMonitor.ChannelStatus ChannelState
			{
				get
				{
					return this.chState;
				}
			}
			#endregion 
			#region Brand + Textrea
			public Image BrandImage
			{
				get
				{
					return this.mBrandImage;
				}
				set
				{
					lock (this)
					{
						this.mBrandImage = value;
					}
					this.picScreen.Image = mBrandImage; 
				}
			}
			public byte[] JPEGHeader
			{
				get
				{
					return this.bJPEGHeader;
				}
				set
				{
					this.bJPEGHeader = value;
				}
			}
			#endregion
			/// <summary>
			/// 判斷ref的物件是否為M4 model
			/// </summary>
			/// <returns></returns>
			private bool IsSupportMpeg4()
			{				
				return DVRUtil.IsSupportMpeg4(this.GetParent().TargetMachineCode);
			}
			private bool IsSupportMpeg4(string code)
			{				
				return DVRUtil.IsSupportMpeg4(code);
			}		
			#region Run , Pause , Stop , Close -------------
			public bool Run()
			{				
				//已run則不執行,沒續寫視訊flag,可以stop流程再重作
			    if (this.chState == ChannelStatus.Run) return false;

				if (this.GetParent().UseMultiPlay)
				{	
					if (this.mUri == null ) return false;
					try
					{
						//bug: 如果正在執行aborting中 ,不用去呼叫新的thread.
						if (	(this.chState != ChannelStatus.Pause) ||
							(this.VideoThread == null ) ||
							(!this.VideoThread.IsAlive))
						{
							if (this.VideoThread != null) this.Stop();	
							if (IsSupportMpeg4())
							{
								DVRVideoReceiver dvr = this.GetParent().myVideoReceiver;
								if (dvr != null)
								{
									dvr.AddViewerPosAndChannel(this.miChannelNO - 1, this.RealChannelID - 1);
								}
								this.GetParent().myVideoReceiver.ChannelPause(this.ChannelNO - 1, false);											
							}

							videoThreadRunFlag = true;
							this.VideoThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.VideoThreadWorker));
							VideoThread.IsBackground = true;
							this.dvrReq = GetNetRequestAndInit();

							this.VideoThread.Name = "Channel VideoThread " + this.miChannelNO.ToString();
							lock (this)
							{
								this.chState = ChannelStatus.Run;
							}

							this.VideoThread.Start();
						}
						else
						{
							lock (this)
							{
								this.chState = ChannelStatus.Run;
							}
							CompletePauseSignal.Set();
							// if M4, resume the channel.
							if (IsSupportMpeg4())
							{
								try
								{
									this.GetParent().myVideoReceiver.ChannelPause(this.ChannelNO - 1, false);										
								}
								catch
								{}
							}
						}
					}
					catch (System.Exception excp)
					{
#if DEBUG						
						System.Diagnostics.Debug.WriteLine("lordaTor Channel Run excp:" +
							excp.Message);
#endif
						return false;
					}
				}
				else
				{
					if(IsSupportMpeg4())
					{
						DVRVideoReceiver dvr = this.GetParent().myVideoReceiver;
						if (dvr != null)
						{
							dvr.AddViewerPosAndChannel(this.miChannelNO - 1, this.RealChannelID - 1);
						}
					}

					lock (this)
					{
						this.chState = ChannelStatus.Run;										
					}
					this.GetParent().SequencePlayUri = this.Uri;
					this.GetParent().SequencePlayTriger(ChannelStatus.Run);
					this.ScreenControl.Refresh();
				}

				return true;
			}
			/// <summary>
			/// 新增run的參數 排除stop 或是pause的狀態切換
			/// </summary>
			/// <param name="ExcludeStop"></param>
			/// <param name="ExcludePause"></param>
			/// <returns></returns>
			public bool Run(bool ExcludeStop,bool ExcludePause)
			{
				bool result = true;

				if(ExcludeStop == false || this.chState != ChannelStatus.Stop)
				{
					if(ExcludePause == false || this.chState != ChannelStatus.Pause)
					{
						result = this.Run();
					}
				}

				return result;
			}
			public bool Pause()
			{
				if (this.chState != ChannelStatus.Run) return false;
				if (this.GetParent().UseMultiPlay)
				{
					if (this.dvrReq == null) return false;
				}
				lock (this)
				{
					this.chState = ChannelStatus.Pause;
				}
				if (!this.GetParent().UseMultiPlay)				
				{					
					this.GetParent().SequencePlayTriger(ChannelStatus.Pause);										
				}
				// if codec then set pause event
				if (IsSupportMpeg4()) 
				{             
					this.GetParent().myVideoReceiver.ChannelPause(this.ChannelNO - 1, true);					
				}
				return true;
			}
			public void NotifyStop()
			{				
				this.videoThreadRunFlag = false;
				if (this.dvrReq != null)
				{
					this.dvrReq.AbortRequest();
				}
			}
			public bool Stop()
			{
				try
				{
					if ((this.chState == ChannelStatus.Run) || 
						(this.chState == ChannelStatus.Pause))
					{	
						if (IsSupportMpeg4())
						{							
							DVRVideoReceiver dvr = this.GetParent().myVideoReceiver;
							if (dvr != null)
							{
								if (this.dvrReq != null)
								{						
									this.videoThreadRunFlag = false;
									this.dvrReq.AbortRequest();																			
								}
								dvr.RemoveViewerPosAndChannel(this.miChannelNO - 1, this.RealChannelID - 1);										
							}	
						}
						if (this.GetParent().UseMultiPlay)
						{
							if (this.dvrReq == null)
							{	
								return false;
							}										
							this.dvrReq.RemoveOnRequestComplete(
								new lordaTor.DVRNetCompleteCallBack(this.dvrReq_RequestComplete));						
			
							if (this.VideoThread != null)
							{
								this.videoThreadRunFlag = false;
								CompletePauseSignal.Set();
								this.VideoThread.Join();
								this.VideoThread = null;
							}
						}
						lock (this)
						{
							this.chState = ChannelStatus.Stop;
						}
						if (!this.GetParent().UseMultiPlay)
						{
							this.GetParent().SequencePlayTriger(ChannelStatus.Stop);
						}						
						this.ScreenControl.Image = this.mBrandImage;
					}
					else
					{
						return false;
					}
				}				
				catch (System.Exception excp)
				{						
#if DEBUG				
					Debug.WriteLine("lordaTor VideoControl exception: " + excp.Message);						
#endif
					return false;
				}		
				return true;
			}
			public bool Close()
			{
				this.Stop();
				this.Uri = null;
				this.RealChannelID = 0;
				this.ChannelTitle = "";
				this.ImageRecordTime = "";
				lock (this)
				{
					this.chState = ChannelStatus.Close;	
				}		
				if (!this.GetParent().UseMultiPlay)
				{
					this.GetParent().SequencePlayTriger(ChannelStatus.Close);
				}
				//TextControl Clear
				this.TextControl.Text = "";
				this.TextControl.ClearQueue();
				return true;
			}
			#endregion
			#region private method
			private IDVRNetRequest GetNetRequestAndInit()
			{		
				IDVRNetRequest returnReq = null;
				returnReq = GetParent().GetDVRNetRequest(this.mUri.Host ,
					this.mUri.Port ,GetParent().m_WepProxy, this.ChannelNO);
				returnReq.Timeout = this.miTimeOut;
				returnReq.SpecifiedRespType = "image/jpeg";
				returnReq.AddOnRequestComplete(
					new DVRNetCompleteCallBack(this.dvrReq_RequestComplete));
				returnReq.AbsolutePath = this.mUri.AbsolutePath;	
				return returnReq;
			}
			private void VideoThreadWorker()
			{
				if (this.mUri == null) return;
				string sResponseString;	
				DVRVideoReceiver dvr = this.GetParent().myVideoReceiver;
				HiPerfTimer hiPerfTimer = new HiPerfTimer();
				string machineCode = GetParent().TargetMachineCode;
				bool supportMpegFour = IsSupportMpeg4(machineCode);
				while(videoThreadRunFlag)				
				{
					try
					{
						hiPerfTimer.Start();
						if (this.mUri == null) return;
						sResponseString = this.dvrReq.WaitRequest(
							this.mUri.AbsolutePath, this.mUri.Query);
						if (!videoThreadRunFlag || 
							(supportMpegFour && !dvr.IsRunning()))
						{							
							break;
						}						
						if (sResponseString != "")
						{
							this.GetParent().OnConnectFail(this, sResponseString);
							System.Threading.Thread.Sleep(200);
						}	
						if (chState == ChannelStatus.Pause)
						{
							CompletePauseSignal.WaitOne();
							//當暫停狀態被喚起則執行緒時間校正為開始接收資料時間
							hiPerfTimer.Start();

						}	
						if (!GetParent().UseMultiPlay)
						{
							videoThreadRunFlag = false;
						}

						#region M4 model
						if (supportMpegFour && cacheLastImageSource != null)
						{
							cacheLastNativeImage = Image.FromStream(this.cacheLastImageSource.memStream);
							ReDrawPicScreen(machineCode);
						}
						
						//更正流程..讓畫面可以取得資料經過M4引擎後再執行時間控制
						hiPerfTimer.Stop();

						int sleepTime = 0;

						if (supportMpegFour)
						{
							sleepTime
								=(int)(cacheLastImageSource.videoStatus.delayTime -
								hiPerfTimer.Duration);
														
							dvr.AddFrameSleepTime(sleepTime);
							
							if(sleepTime < 0)
							{
								for (int i = -sleepTime; 
									(this.videoThreadRunFlag) && 
									(i > cacheLastImageSource.videoStatus.delayTime);
									i -= ( 3 * cacheLastImageSource.videoStatus.delayTime))
								{
									ImageSource tmp = dvr.GetVideoDataFromQueue(this.ChannelNO - 1, 0);
									if (tmp == null) break;
									cacheLastImageSource = tmp;
								}
							}
						}
						else
						{
							// At most MaxDecodeFramePerSecond images a second, as the MPEG-4 channels.
							sleepTime = 1000 / AppConstant.MaxDecodeFramePerSecond - (int) hiPerfTimer.Duration;
						}

						if (sleepTime > 3)
						{
							if (sleepTime > 1000) sleepTime = 1000;
							Thread.Sleep(sleepTime);
						}
						#endregion
					}
					catch (ThreadInterruptedException interruptedExcption )
					{
						dvrReq.RemoveOnRequestComplete(
							new lordaTor.DVRNetCompleteCallBack(
							this.dvrReq_RequestComplete));
						try
						{
							if (dvrReq != null)
								dvrReq.AbortRequest();						
						}
						catch (Exception excp)
						{}
						videoThreadRunFlag = false;	
					}
					catch (System.Exception excp)
					{				
						try
						{
							System.Threading.Thread.Sleep(200);
						}
						catch
						{
							videoThreadRunFlag = false;
						}
#if DEBUG
						System.Diagnostics.Debug.WriteLine("lordaTor HomePage VideoThread exception:" + excp.Message);
#endif
					}                    
				}
				if (this.dvrReq != null)
				{
					dvrReq.AbortRequest();
				}	
				//protect disable control do abort task.
				if (supportMpegFour)
				{
					lock (syncDrawObj)
					{
						this.cacheLastNativeImage = this.BrandImage;
						this.picScreen.Invalidate();
					}
				}
			}
			/// <summary>
			/// 處理視訊預取跟影像連續模擬的cache屬性
			/// </summary>
			System.Drawing.Image cacheLastNativeImage = null;
			private Image pendingImage = null;
			ImageSource cacheLastImageSource = null;
			private string cacheLastTimeStr = null;
			private DateTime cacheLastTime = DateTime.MinValue;
			private void dvrReq_RequestComplete(object sender , DVRNetCompleteEventArgs e)
			{
				try
				{
					if (e.IsSuccess)
					{
						if (e.ReceviceDataType == DVRNetCompleteEventArgs.DataType.Memory)
						{
							MemoryStream getStream = e.Data.ReceviceMemory;
							if (getStream != null)
							{								
								ShowImage(e.Data.ImageSource);
							}
						}
					}
				}
				catch (System.Exception excp)
				{
					#if DEBUG
					Debug.WriteLine("lordaTor HomePage OnRequestComplete Fail!");															
					Debug.WriteLine("Message: " + excp.Message);			
					#endif
				}
				
			}
			public bool GetImageOnce(string strUri)
			{
				bool result = false;			
				try
				{
					Uri uri = new Uri(strUri);
					IDVRNetRequest csReq = GetParent().GetDVRNetRequest(uri.Host ,uri.Port , 
						GetParent().m_WepProxy, this.ChannelNO);
					csReq.Timeout = this.miTimeOut;
					csReq.AbsolutePath = uri.AbsolutePath;
					csReq.SpecifiedRespType = "image/jpeg";
					csReq.AddOnRequestComplete(
						new DVRNetCompleteCallBack(this.dvrReq_RequestComplete));
					MemoryStream inPut;
					ImageSource imgSource;
					string sResponseString = csReq.WaitRequest(
						uri.AbsolutePath, uri.Query, out imgSource);
					inPut = imgSource.memStream;

					// M4 model
					if (IsSupportMpeg4())
					{						
						this.cacheLastImageSource = imgSource;
						this.cacheLastNativeImage = Image.FromStream(inPut);
						ReDrawPicScreen(GetParent().TargetMachineCode);
					}

					if (sResponseString.Trim() != "")
					{
						GetParent().OnConnectFail(this,sResponseString);
						System.Threading.Thread.Sleep(200);
					}
					else
					{
						if (inPut == null)
						{
							return false;							
						}
						IJpeg_Header jHeader = 
							GetParent().GetIJpeg_HeaderInstance(GetParent().TargetMachineCode);
						if (jHeader == null)
						{
							return false;
						}
						else 
						{
							if (!jHeader.SetData(imgSource)) return false;
						}					
						if (jHeader.Status != ImageStatus.None &&							
							jHeader.Status != ImageStatus.Bad)
						{
							if (jHeader.Length == inPut.Length) 
							{
								result = true;
							}
						}
					}
				}
				catch (System.Exception excp)
				{					
#if DEBUG				
					System.Diagnostics.Debug.WriteLine("libTELLALIXControl DivisionMonitor Channels GetImageOnce exception:" + excp.Message);
#endif
					return false;
				}
				return result;
			}
			public bool GetImageOnce(string strUri , out DateTime RecordTime , out Bitmap CopyImage)
			{			
				bool result = false;
				RecordTime = DateTime.MinValue;
				CopyImage = null;
				try
				{
					Uri uri = new Uri(strUri);
					IDVRNetRequest csReq = GetParent().GetDVRNetRequest(uri.Host, uri.Port,
						GetParent().m_WepProxy, this.ChannelNO);
					csReq.Timeout = this.miTimeOut;
					csReq.SpecifiedRespType = "image/jpeg";
					csReq.AbsolutePath = uri.AbsolutePath;
					csReq.AddOnRequestComplete(
						new DVRNetCompleteCallBack(this.dvrReq_RequestComplete));
					MemoryStream inPut;
					ImageSource imgSource;
					string sResponseString = csReq.WaitRequest(
						uri.AbsolutePath, uri.Query, out imgSource);
					inPut = imgSource.memStream;

					// M4 model
					if (IsSupportMpeg4())
					{						
						this.cacheLastImageSource = imgSource;
						this.cacheLastNativeImage = Image.FromStream(inPut);
						ReDrawPicScreen(GetParent().TargetMachineCode);
					}

					if (sResponseString.Trim() != "")
					{
						GetParent().OnConnectFail(this,sResponseString);
						System.Threading.Thread.Sleep(200);
					}
					else
					{
						if (inPut == null)
						{
							return false;							
						}
						IJpeg_Header jHeader = 
							GetParent().GetIJpeg_HeaderInstance(GetParent().TargetMachineCode);
						if (jHeader == null)
						{
							return false;
						}
						else 
						{
							if (!jHeader.SetData(imgSource)) return false;
						}					
						if (jHeader.Status != ImageStatus.None &&							
							jHeader.Status != ImageStatus.Bad)
						{
							if (jHeader.Length == inPut.Length) 
							{
								RecordTime = jHeader.DateAndTime;
								// a copy of its own: a bitmap read from a stream needs that stream, closed below
								using (Bitmap streamImage = new Bitmap(inPut))
								{
									CopyImage = new Bitmap(streamImage);
								}
								if (this.IsSupportMpeg4() == false)
								{
									inPut.Close();									
								}

								if ((MCODE_3024 == GetParent().TargetMachineCode) ||
									(MCODE_3021t == GetParent().TargetMachineCode))
								{
									if (GetParent().AllowDispTextInsertion)
									{
										if (jHeader.TxtInsertion.Trim() != "")
										{																					
											GetParent().TextAddLabel(jHeader.TxtInsertion , jHeader.TxtInsertionIndex);												
										}	
										else
										{
											this.textScreen.CheckClearQueue(60);
										}
									}
								}
								
								result = true;
								
							}
						}
					}
				}
				catch (System.Exception excp)
				{					
#if DEBUG				
					System.Diagnostics.Debug.WriteLine("libTELLALIXControl DivisionMonitor Channels GetImageOnce exception:" + excp.Message);
#endif
					return false;
				}
				return result;
			}
			#endregion
			protected virtual void ShowImage(ImageSource imageSource)
			{
				MemoryStream inPut = imageSource.memStream;
				string machineCode = this.GetParent().TargetMachineCode;
				try
				{
					#region Header Process
					IJpeg_Header jHeader = 
						GetParent().GetIJpeg_HeaderInstance(machineCode);
					if (jHeader == null)
					{
						return;
					}
					else 
					{
						if (!jHeader.SetData(imageSource)) return;
					}
					if (!jHeader.GifIsPic)
					{						
						ImgWorkStatus dwOldWorkState = this.GetParent().MonitorWorkState;
						ImgWorkStatus dwNewWorkState  = ImgWorkStatus.None;
						ImgRecordState dwOldRecWorkState = this.GetParent().MonitorRecWorkState;
						ImgRecordState dwNewRecWorkState  = ImgRecordState.NoRecord;
						ImgSensorAlarmState dwOldSensorAlarmWorkState = this.GetParent().MonitorSensorAlarmWorkState;
						ImgSensorAlarmState dwNewSensorAlarmWorkState  = ImgSensorAlarmState.NoSensorAlarm;
						ImgMotionAlarmState dwOldMotionAlarmWorkState = this.GetParent().MonitorMotionAlarmWorkState;
						ImgMotionAlarmState dwNewMotionAlarmWorkState  = ImgMotionAlarmState.NoMotion;
						ImgDiskFullState dwOldDiskFullWorkState = this.GetParent().MonitorDiskFullWorkState;
						ImgDiskFullState dwNewDiskFullWorkState  = ImgDiskFullState.NoDiskFull;
						byte bOldVlossWorkState = this.GetParent().MonitorVlossWorkState;
						byte dwOldTextInsIndexWorkState = this.GetParent().MonitorTextInsIndex;
						byte dwNewVlossWorkState = 0;
						byte dwNewTextInsIndexState = 0;
						byte dwTextInsException = jHeader.TextInsertionException;
												
						#region WorkState Property Setting
						dwNewTextInsIndexState = jHeader.TextInsertionExceptionIndex;
						if (jHeader.Paused)										
						{
							dwNewWorkState = ImgWorkStatus.Pause;										
						}
						else if(jHeader.Playing)
						{
							dwNewWorkState = ImgWorkStatus.Play;										
						}
						else
						{
							dwNewWorkState = ImgWorkStatus.Live;						
						}			
									
						if (jHeader.Recording)
						{
							dwNewRecWorkState = ImgRecordState.Recording;										
						}

						if (jHeader.MotionAlarm)
						{										
							dwNewMotionAlarmWorkState = ImgMotionAlarmState.Motioning;											
						}			

						if (jHeader.SensorAlarm)
						{										
							dwNewSensorAlarmWorkState = ImgSensorAlarmState.SensorAlarming;										
						}

						if (jHeader.IsDiskFull)
						{										
							dwNewDiskFullWorkState = ImgDiskFullState.DiskFulled;										
						}
						
						//處理 alarm sound 的資料
						if (dwNewSensorAlarmWorkState == ImgSensorAlarmState.SensorAlarming)
						{
							if (MCODE_3024 == machineCode) 
							{								
								this.GetParent().setAllChannelsAlarmSoundSensor(true);
							}
							else
							{
								GetParent().mImgChannelsSensorAlarmState[this.ChannelNO-1] = true;
							}
						}
						else
						{
							if (MCODE_3024 == machineCode) 
							{												
								this.GetParent().setAllChannelsAlarmSoundSensor(false);
							}
							else
							{								
								GetParent().mImgChannelsSensorAlarmState[this.ChannelNO-1] = false;
							}
						}

						if (dwNewMotionAlarmWorkState == ImgMotionAlarmState.Motioning)
						{
							if (MCODE_3024 == machineCode) 
							{												
								this.GetParent().setAllChannelsAlarmSoundMotion(true);
							}	
							else
							{
								GetParent().mImgChannelsMotionAlarmState[this.ChannelNO-1] = true;
							}
						}
						else
						{
							if (MCODE_3024 == machineCode) 
							{												
								this.GetParent().setAllChannelsAlarmSoundMotion(false);
							}	
							else
							{
								GetParent().mImgChannelsMotionAlarmState[this.ChannelNO-1] = false;
							}
						}


						if (MCODE_3024 == machineCode || MCODE_3021t == machineCode)										
						{
							if (dwNewTextInsIndexState != dwOldTextInsIndexWorkState)
							{
								this.GetParent().OnWorkStateTextInsIndexChanged(this, dwOldTextInsIndexWorkState,dwNewTextInsIndexState,dwTextInsException);			
							}
						}

						if (MCODE_3016 == machineCode ||				
							MCODE_3009 == machineCode ||
							MCODE_3004 == machineCode ||
							MCODE_3226 == machineCode ||
							MCODE_3229 == machineCode ||
							MCODE_3224 == machineCode ||
						    IsSupportMpeg4(machineCode))	
						{
							if (dwNewDiskFullWorkState != dwOldDiskFullWorkState)
							{
								this.GetParent().OnWorkStateDiskFullChanged(dwOldDiskFullWorkState,dwNewDiskFullWorkState);			
							}	

						}
						
						if (MCODE_3024 == machineCode || MCODE_3021t == machineCode)										
						{
							dwNewVlossWorkState = inPut.ToArray()[40];												
							if (dwNewVlossWorkState != bOldVlossWorkState)
							{								
								this.GetParent().OnWorkStateVlossChanged(this, bOldVlossWorkState,dwNewVlossWorkState);			
							}

							if (dwNewSensorAlarmWorkState != dwOldSensorAlarmWorkState)
							{		
								this.GetParent().OnWorkStateSensorAlarmChanged(this, dwOldSensorAlarmWorkState,dwNewSensorAlarmWorkState,dwNewWorkState);			
							}

							if (dwNewMotionAlarmWorkState != dwOldMotionAlarmWorkState)
							{	
								this.GetParent().OnWorkStateMotionAlarmChanged(this, dwOldMotionAlarmWorkState,dwNewMotionAlarmWorkState,dwNewWorkState);			
							}									
						}						
						
						if (MCODE_3024 == machineCode || MCODE_3021t == machineCode)
						{
							if (GetParent().AllowDispTextInsertion)
							{
								if (jHeader.TxtInsertion.Trim() != "")
								{																					
									GetParent().TextAddLabel(jHeader.TxtInsertion , jHeader.TxtInsertionIndex);												
								}	
								else
								{
									this.textScreen.CheckClearQueue(60);
								}
							}
						}
						
						//如果對嵌入圖片有影響則需向上層震動訊息
						if(dwNewMotionAlarmWorkState != dwOldMotionAlarmWorkState)																		
						{
							if (MCODE_3024 == machineCode || MCODE_3021t == machineCode)
							{
								this.GetParent().OnWorkStateNotifyIconMotionAlarmChanged(
									this, dwOldMotionAlarmWorkState, dwNewMotionAlarmWorkState,"1");
							}
						}
										
						if (dwNewMotionAlarmWorkState != this.lastMotionState)
						{
							if (MCODE_3024 != machineCode || MCODE_3021t == machineCode)
							{
								this.lastMotionState = dwNewMotionAlarmWorkState;
								this.GetParent().OnWorkStateNotifyIconMotionAlarmChanged(
									this, dwOldMotionAlarmWorkState, dwNewMotionAlarmWorkState,"2");
							}
						}

						if(dwNewSensorAlarmWorkState != dwOldSensorAlarmWorkState)																		
						{
							if (MCODE_3024 == machineCode || MCODE_3021t == machineCode)
							{
								this.GetParent().OnWorkStateNotifyIconSensorAlarmChanged(
									this, dwOldSensorAlarmWorkState, dwNewSensorAlarmWorkState,"1");
							}
						}
						
						if (dwNewSensorAlarmWorkState != this.lastSensorState)
						{
							if (MCODE_3024 != machineCode || MCODE_3021t == machineCode)
							{
								this.lastSensorState = dwNewSensorAlarmWorkState;
								this.GetParent().OnWorkStateNotifyIconSensorAlarmChanged(
									this, dwOldSensorAlarmWorkState, dwNewSensorAlarmWorkState,"2");
							}
						}
						
						#endregion
						#region Event Further Processing

						//Event Further Processing
						if (dwNewRecWorkState != dwOldRecWorkState)
						{										
							this.GetParent().OnWorkStateRecChanged( this, 
								dwOldRecWorkState, dwNewRecWorkState,dwNewWorkState);		
						}

						if (dwNewWorkState != dwOldWorkState)
						{										
							this.GetParent().OnWorkStateChanged( this, dwOldWorkState, dwNewWorkState);		
						}									

						if (jHeader.Status == ImageStatus.EOF)
						{							
							this.GetParent().OnToEndHappened(this, "EOF");																																
						}						
						else if (jHeader.Status == ImageStatus.TOP)
						{							
							this.GetParent().OnToEndHappened(this, "TOP");																																
						}
						
						if (jHeader.Status == ImageStatus.None ||
							jHeader.Status == ImageStatus.Bad)
						{							
							return;																				
						}	
						if (jHeader.Length != inPut.Length)
						{
							return;
						}
						#endregion
						#region Events Further Processing 
						// Events Further Processing
						short sOldPlayRate = this.GetParent().MonitorPlayRate;
						short sNewPlayRate = jHeader.PlayRate;
						if (sNewPlayRate != sOldPlayRate)
						{								
							this.GetParent().OnPlayRateChanged(this, sOldPlayRate, sNewPlayRate , dwNewWorkState);		
						}						
						try
						{
							if (dwNewWorkState != ImgWorkStatus.Live)
							{							
								this.ImageAlarmEnable = jHeader.SensorAlarm;
								this.ImageMotionEnable = jHeader.MotionAlarm;
							}
							else
							{							
								this.ImageAlarmEnable = jHeader.SensorAlarm;
								this.ImageMotionEnable = jHeader.MotionAlarm;					
							}
							//儲存決定 staic
							if (!jHeader.DateAndTime.Equals(cacheLastTime))
							{
								cacheLastTime = jHeader.DateAndTime;
								if (GetParent().DisplayRecordData == 0)
								{
									cacheLastTimeStr = jHeader.DateAndTime.ToString("MM/dd/yyyy HH:mm:ss");
								}
								else
								{
									cacheLastTimeStr = jHeader.DateAndTime.ToString("dd/MM/yyyy HH:mm:ss");											
								}	
							}
							this.ImageRecordTime = cacheLastTimeStr;
						}					
						catch
						{
							this.ImageRecordTime = "0000/00/00 00:00:00";
						}

						this.JPEGHeader = jHeader.JPEGHeader;
						#endregion
					}
					#endregion

					#region Display Image	

					//Here Screen need enable Double Buffered
					// reserve the last image;
					if (this.IsSupportMpeg4(machineCode))
					{
						this.cacheLastImageSource = imageSource;						
					}
					else
					{
						#region pic size 10K only
						Bitmap img = new Bitmap(inPut);						
						try
						{
							// the control is changed on its own thread: Mono's controls are not thread-safe.
							// One image waits for it at most; a newer one takes the place of the waiting one.
							if (Interlocked.Exchange(ref pendingImage, img) == null)
							{
								this.ScreenControl.BeginInvoke(new MethodInvoker(delegate { this.ScreenControl.Image = Interlocked.Exchange(ref pendingImage, null); this.ScreenControl.Invalidate(); }));
							}
						}
						catch (System.InvalidOperationException excpicsrc)
						{
							// no window yet to show it in
							pendingImage = null;
							System.Threading.Thread.Sleep(300);
							return;						
						}
						#endregion
					}
					#endregion
					this.GetParent().AddPicCount();					
				} 
				catch (System.Exception excp)
				{					
#if DEBUG				
					System.Diagnostics.Debug.WriteLine("lordaTor VideoControl ShowImage exception:" + excp.Message);
#endif


				}
			}
			/// <summary>
			/// 暫時切換timestamp texrtInsertion 資料處理管道
			/// </summary>
			/// <param name="machineCode"></param>
			/// <returns></returns>
			private bool HasTextInsertion(string machineCode)
			{
				return (MCODE_3024 == machineCode ||
					MCODE_3021t == machineCode);
			}
			private void ReDrawPicScreen(string machineCode)
			{
				bool HasTxt = false;
				Control drawControl = null;
				lock (syncDrawObj)
				{
					if (this.picScreen.Width > 0)
					{
						drawControl = this.textScreen;
						if (HasTextInsertion(machineCode))
						{
							drawControl = this.picScreen;
							HasTxt = true;
						}
						using (Bitmap buffer = new Bitmap(this.cacheLastNativeImage,
							new Size(this.picScreen.Width, this.picScreen.Height)))
						using (Graphics bufferGraphics = Graphics.FromImage(buffer))
						using (Graphics controlGraphics = drawControl.CreateGraphics())
						{
							ReDrawControl(drawControl, bufferGraphics, machineCode);
							controlGraphics.DrawImage(buffer, 0, 0);
						}
					}
				}
				if (HasTxt)
				{
					drawControl.Refresh();
				}
			}
			private void ReDrawControl(Control ctrl, Graphics myGraphics, string machineCode)
			{
				try
				{
					if (ctrl == null) return; 
					System.Drawing.StringFormat strFormat = 
						new System.Drawing.StringFormat();
					DisplayChannelMode tempmode = GetParent().DisplayCHMode;
					if (tempmode != DisplayChannelMode.None && 
						this.RealChannelID != 0)
					{
						string sDispChannelStr = "";
						switch (tempmode)
						{
							case DisplayChannelMode.RealChannelID:
								sDispChannelStr = "CH " + this.RealChannelID.ToString();
								break;
							case DisplayChannelMode.ChannelTitle:
								sDispChannelStr = this.ChannelTitle;
								break;
							case DisplayChannelMode.All:
								sDispChannelStr = this.RealChannelID.ToString() + ": " + this.ChannelTitle;
								break;
						}
						Font myFont = GetParent().PrintCHFont;					
						SizeF sz = myGraphics.MeasureString(sDispChannelStr, 
							myFont,ctrl.Width,strFormat);						
						SolidBrush cSB 
							= new SolidBrush(GetParent().DisplayCHColor);
						PointF PrintStartPosition = 
							new PointF(5 ,ctrl.Height - sz.Height + sz.Height/4);
						GraphicsPath myPath = new GraphicsPath();										
						myPath.AddString(sDispChannelStr, myFont.FontFamily,(int)myFont.Style, 
							myFont.Size, PrintStartPosition , strFormat);										
						myGraphics.FillPath(cSB, myPath);						
						myGraphics.DrawPath(new Pen(GetParent().DisplayCHBorderColor),myPath);						
					}
					if (GetParent().DisplayRecordTime &&
						this.ImageRecordTime != "")
					{
						Font myFont = GetParent().PrintDateFont;
						SizeF sz = myGraphics.MeasureString(this.ImageRecordTime, 
							myFont,ctrl.Width,strFormat);						
						SolidBrush cSB 
							= new SolidBrush(GetParent().DisplayRTColor);						
						PointF PrintStartPosition = 
							new PointF(5 , 2);						
						GraphicsPath myPath = new GraphicsPath();										
						myPath.AddString(this.ImageRecordTime, myFont.FontFamily,(int)myFont.Style, 
							myFont.Size, PrintStartPosition , strFormat);										
						myGraphics.FillPath(cSB, myPath);						
						myGraphics.DrawPath(new Pen(GetParent().DisplayRTBorderColor),myPath);						
					}

					int AlarmStartPosX = this.ScreenControl.Width - 30;					
					if ((machineCode == MCODE_3016) ||
						(machineCode == MCODE_3009) ||
						(machineCode == MCODE_3004) ||
						(machineCode == MCODE_3226) ||
						(machineCode == MCODE_3229) ||
						(machineCode == MCODE_3224) ||
						IsSupportMpeg4(machineCode))
					{
						if (this.ImageAlarmEnable)
						{										
							myGraphics.DrawImage(GetAlarmImage(),
								new PointF(AlarmStartPosX, 2));
							AlarmStartPosX -= 30;
						}
						if (this.ImageMotionEnable)
						{
							myGraphics.DrawImage(GetMotionImage(),
								new PointF(AlarmStartPosX, 2));								
						}
					}
				}
				catch (System.Exception excp)
				{					
#if DEBUG				
					System.Diagnostics.Debug.WriteLine("lordaTor VideoControl Paint exception:" + excp.Message);
#endif
				}
			}
			public void ScreenControl_Paint(object sender, PaintEventArgs e)
			{
				lock (syncDrawObj)
				{
					PictureBox pic;
					try
					{
						pic = sender as PictureBox;
						if (pic == null)
						{						
							return;
						}

						Graphics myGraphics = e.Graphics;
						if (cacheLastNativeImage != null)
							myGraphics.DrawImage(cacheLastNativeImage, 0 , 0 , pic.Width , pic.Height);
						ReDrawControl(pic,myGraphics, GetParent().TargetMachineCode);

					}
					catch (System.Exception excp)
					{					
	#if DEBUG				
						System.Diagnostics.Debug.WriteLine("lordaTor VideoControl Paint exception:" + excp.Message);
	#endif
					}
				}//lock
			}
			#region for snapshot gain image
			public Image GetLastImageClone()
			{
				Image img = null;
				// MPEG-4 frames are kept in the cache; JPEG models show theirs in the screen.
				Image last = cacheLastNativeImage != null ? cacheLastNativeImage : this.picScreen.Image;
				if (last != null)
				{
					lock (syncDrawObj)
					{
						img = (Image)last.Clone();
					}
				}
				return img;
			}
			#endregion
		}

		//picscreen控制項的實作..用以標示文字於影像上
		public class ChannelLabel : Label
		{


			// label 最後傳入的index 用於判斷不需更新此 
			
			int lastIndex = -1;			
			DateTime lastTime = DateTime.Now;

			public Queue boxes = new Queue();
			public System.Collections.ArrayList activeBoxes = 
				new System.Collections.ArrayList();

			int splitlength = 0;
			int preRefWidth = 0;
			int miBufferSize = 5;
			public ChannelLabel()
			{
				this.Font = new Font("Lucida Console",14);
				this.boxes.Clear();
				this.activeBoxes.Clear();
				this.Text = "";

				lastIndex = -1;			
				lastTime = DateTime.Now;
				miBufferSize = 5;
			}
			
			public void ClearQueue()
			{
				if(boxes.Count > 0)
				{
					boxes.Clear();
					activeBoxes.Clear();
					lastIndex = -1;			
					lastTime = DateTime.Now;
				}
			}
			
			public System.Collections.ArrayList GetTextArray()
			{
				return this.activeBoxes;

			}
			/// <summary>
			/// 取得或設CHANNEL 文字的bufferSize 若小於1 將改為5
			/// </summary>
			public int TextBufferSize
			{
				get {return this.miBufferSize;}
				set 
				{   if ((value > 10) || (value < 1))
					{
						miBufferSize = 5;
					}
					else
					{
						miBufferSize = value;
					}
				}
			}

			public void CheckClearQueue(int overSeconds)
			{
				TimeSpan ts = DateTime.Now.Subtract(this.lastTime);

				if(ts.TotalSeconds > overSeconds)
				{
					this.Text = "";
					
					ClearQueue();
				}
			}


			public void TextReNew(string tmpText , int index , int refWidth)
			{								
				if (tmpText.Trim() == "") return;
				//如果index相同或說只改變了日期時則不需要繼續處理
				if (index == lastIndex) return;
				this.lastIndex = index;
				this.lastTime = System.DateTime.Now;

				//如果boxes數量已大於settBufferSize則需進行移除
				if(boxes.Count >= miBufferSize)
				{
					string smesg = "";
					lock(this)
					{
						smesg = (string)boxes.Dequeue();
					}
					activeBoxes.Remove(smesg);	
				}												

				boxes.Enqueue(tmpText);
				activeBoxes.Add(tmpText);
				if (preRefWidth != refWidth)
				{
					splitlength = this.ReGetSplitLength(refWidth);
					preRefWidth = refWidth;
				}
				string printText = "";
				string newtmpText;
				foreach (string item in activeBoxes)
				{
					newtmpText = item;
					if (item.Length > splitlength)
					{
						newtmpText = item.Insert(splitlength,System.Environment.NewLine);
					}
					if (printText == "")
					{
						printText = newtmpText;
					}
					else
					{
						printText = printText + 
							System.Environment.NewLine + 
							newtmpText;
					}
				}
				this.Text = System.Environment.NewLine + printText;
			}
			
			/// <summary>
			/// override OnPaint event let it can display long strings.
			/// </summary>
			/// <param name="e"></param>
			protected override void OnPaint(PaintEventArgs e)
			{			
				Graphics g = e.Graphics;
				g.SmoothingMode = SmoothingMode.AntiAlias;
				System.Drawing.StringFormat strFortmat = 
					new System.Drawing.StringFormat();
									
				SolidBrush sb = new SolidBrush(Color.FromArgb(153,0,0,0));
				g.DrawString(this.Text, this.Font , sb, 
					new PointF(2,5),strFortmat);

				SolidBrush sr = new SolidBrush(Color.FromArgb(153,255,255,255));
				g.DrawString(this.Text, this.Font , sr, 
					new PointF(1,4),strFortmat);
			}
			private int ReGetSplitLength(int refWidth)
			{
				int maxLength = 60;
				int outputVal = maxLength;
				Graphics myGraphic = this.CreateGraphics();			
				string testStr = "AAAAAAAAAAAAAAAAAAAA";
				for (int i = 20 ; i < maxLength ; i ++)
				{
					testStr = testStr + "A";
					if (myGraphic.MeasureString(testStr,this.Font).Width >= refWidth)
					{
						outputVal = i;
						break;
					}
				}
				return outputVal;
			}
		}
		#endregion				
	}
}
