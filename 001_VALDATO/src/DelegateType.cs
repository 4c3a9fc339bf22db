using System.Windows.Forms;

namespace VALDATO
{
	/// <summary>
	/// Parameterless callback, used to post DisposeHandler onto a popup's UI thread through
	/// BeginInvoke.
	/// </summary>
	internal delegate void	CallMethod0();
	/// <summary>
	/// One-argument callback, used to post a new location to a popup through BeginInvoke with a
	/// single-element argument array.
	/// </summary>
	internal delegate void	CallMethod1(object data);

	/// <summary>
	/// delegate for the device found event
	/// </summary>
	public delegate void DelegateDeviceFound(object sender, DevicePacket devicePacket);
	/// <summary>
	/// Called when a popup is double clicked; it receives the arg passed to AddMessage.
	/// </summary>
	public delegate void PIDelegate(object data);
	internal enum InitDisplayType{
		SingleChannel,
		MultiChannels
	};
	/// <summary>
	/// Receives a raw byte buffer; the name suggests it is meant for invoking on the main thread.
	/// </summary>
	public delegate void MainThreadInvork(byte[] p);
}
namespace VALDATO.Class
{
	/// <summary>
	/// work status of dvr
	/// </summary>
	public enum DvrWorkStatus
	{
		/// <summary>
		/// Numeric values are set explicitly so each status keeps the same integer when it is
		/// stored or compared as a number.
		/// </summary>
		None = 0,
		Live = 1,
		Play = 2,
		Pause = 3,
		DVRPlay = 4
	}
	/// <summary>
	/// PlayStatus
	/// </summary>
	public enum PlayStatus
	{
		None = 0,
		Normal = 1,
		Forward = 2,
		Reward = 3
	}
	/// <summary>
	/// record status
	/// </summary>
	public enum DvrRecordStatus
	{
		/// <summary>
		/// Paired with SupportRecord; RecordState holds this value.
		/// </summary>
		NoRecord = 0,
		Recording = 1
	}
	/// <summary>
	/// Two-state flag held by SensorAlarmState in IDvrWorkOrg.
	/// </summary>
	public enum DvrSensorAlarmStatus
	{
		NoSensorAlarm = 0,
		SensorAlarming = 1
	}
	/// <summary>
	/// Two-state flag held by MotionAlarmState in IDvrWorkOrg.
	/// </summary>
	public enum DvrMotionAlarmStatus
	{
		NoMotion = 0,
		Motioning = 1
	}
	/// <summary>
	/// Two-state flag held by DiskFullState in IDvrWorkOrg.
	/// </summary>
	public enum DvrDiskFullStatus
	{
		NoDiskFull = 0,
		DiskFulled = 1
	}
	/// <summary>
	/// define the one dvr work object's interface 
	/// </summary>
	public interface IDvrWorkOrg
	{
		//------------define for net connect with dvr's api--------------
		/// <summary>
		/// start a dvr work,before call this ,set ipaddress, netport sample rate before
		/// </summary>
		void StartWork(string strDvrIP, int intDvrPort,System.Net.WebProxy wp,string strDvrDns);
		/// <summary>
		/// stop the dvr work ,when break the net or close the program
		/// </summary>
		void ClearWork();
		/// <summary>
		/// destroy the net session
		/// </summary>
		bool DestroyNetID();
		/// <summary>
		/// get a net session id
		/// </summary>
		bool GetNetID();
		/// <summary>
		/// get the play list from dvr
		/// </summary>
		bool GetPlayList(int nHDDNo, int nStartIndex, int nCounts, short DisplayNPterm);
		/// <summary>
		/// get the phrase list from dvr
		/// </summary>
		bool GetTiPhraseList();
		/// <summary>
		/// get the exception list from dvr
		/// </summary>
		bool GetTiExceptionList();

		/// <summary>
		/// Returns one entry of the exception list by index, as a string.
		/// </summary>
		string GetTiExceptionListOne(int mIndex);
		/// <summary>
		/// set the phrase list from dvr
		/// </summary>
		bool SetTiPhraseList(string strCmd);
		/// <summary>
		/// set the exception list from dvr
		/// </summary>
		bool SetTiExceptionList(string strCmd, string strCmd1);

		/// <summary>
		/// dvr pause or resume
		/// </summary>
		bool DoPause(bool bPause);
		/// <summary>
		/// dvr forward 
		/// </summary>
		bool DoForward();
		/// <summary>
		///  dvr reward 
		/// </summary>
		bool DoReward();
		/// <summary>
		/// dvr stop
		/// </summary>
		bool DoStop();
		/// <summary>
		/// dvr start to record
		/// </summary>
		string DoRecord();
		/// <summary>
		/// dvr stop to record
		/// </summary>
		bool DoStopRecord();

		/// <summary>
		/// dvr stop a time spending action
		/// </summary>
		void DoStop(DVRWorkCallBack frmCB);

		/// <summary>
		/// play dvr with entryid
		/// </summary>
		bool DoPlay(string HDDNo, string strEntryID);
		/// <summary>
		/// search the dvr with date/time
		/// </summary>
		bool DoSearch(string strDateTime);
		/// <summary>
		/// get the dvr information
		/// </summary>
		void DoGetInfo(DVRWorkCallBack frmCB);
		/// <summary>
		/// logout from the dvr
		/// </summary>
		bool DoLogout();
		/// <summary>
		///login to the dvr with username and password
		/// </summary>
		bool DoLogin(string strUserName, string strPassword);
		/// <summary>
		/// do a dvr login operation by the callback method
		/// </summary>
		void DoLogin(string strUserName, string strPassword, DVRWorkCallBack frmCB);
		/// <summary>
		/// get channels's state
		/// </summary>
		bool GetChannelsState(out string strReturnValue);
		/// <summary>
		/// get channels state by callback method
		/// </summary>
		void GetChannelsState(DVRWorkCallBack frmCB);
		/// <summary>
		/// Set channels state
		/// </summary>
		bool SetChannelsState(byte byteResp);
		/// <summary>
		/// get forward image's path string
		/// </summary>
		string GetForwardImageString(int channelID, bool bForward);
		/// <summary>
		/// get step image's path string
		/// </summary>
		string GetStepImageString(int channelID,bool bForward);
		/// <summary>
		/// get textmode image 
		/// </summary>
		string GetTextModeImageStringForPlay(int channelID);
		/// <summary>
		/// get stop status image path string
		/// </summary>
		string GetImageString(int channelID);
		/// <summary>
		/// get or set dns of dvr
		/// </summary>
		string DvrDns{get;set;}
		/// <summary>
		/// if use proxy ,set proxy
		/// </summary>
		System.Net.WebProxy WebProxy{get;set;}
		/// <summary>
		/// TV or NPterm
		/// </summary>
		bool NPterm{get;}
		/// <summary>
		/// blank page's url of dvr
		/// </summary>
		string BlankPageUrl{get;}
		/// <summary>
		/// mainpage's url of dvr
		/// </summary>
		string MainPageUrl{get;}

		/// <summary>
		/// Whether the recorder can play more than one stream at a time.
		/// </summary>
		bool SupportMultiPlay { get; }
		/// <summary>
		/// get the play list of dvr
		/// </summary>
		dsPlayList PlayList{get;}
		/// <summary>
		/// get the alarm list of dvr
		/// </summary>
		dsPlayList AlarmList{get;}
		/// <summary>
		/// get the phrase list of dvr
		/// </summary>
		dsTextSet PhraseList{get;}
		/// <summary>
		/// get the exception list of dvr
		/// </summary>
		dsTextSet ExceptionList{get;}
		/// <summary>
		/// get or set the play rate of dvr
		/// </summary>
		short PlayRate{get;set;}
		/// <summary>
		/// get or set the image rate of dvr
		/// </summary>
		short ImgPlayRate{get;set;}
		/// <summary>
		/// get the ip address of dvr
		/// </summary>
		string IPAddress{get;}
		/// <summary>
		/// get the net port of dvr
		/// </summary>
		int NetPort{get;}
		/// <summary>
		/// get channels'state of dvr
		/// </summary>
		bool[] ChannelsState{get;}
		/// <summary>
		/// get or set the work state of dvr
		/// </summary>
		DvrWorkStatus WorkState{get;set;}
		/// <summary>
		/// get or set the record state of dvr
		/// </summary>
		DvrRecordStatus RecordState{get;set;}
		/// <summary>
		/// Alarm and disk states are settable, so the implementer's status handling can update
		/// them.
		/// </summary>
		DvrMotionAlarmStatus MotionAlarmState{get;set;}
		DvrSensorAlarmStatus SensorAlarmState{get;set;}
		DvrDiskFullStatus DiskFullState{get;set;}
		/// <summary>
		/// get the  firmware version of dvr
		/// </summary>
		string FirmwareVersion{get;}
		/// <summary>
		/// get the  channels'state titles  of dvr
		/// </summary>
		string[] ChannelTitles{get;}
		/// <summary>
		/// get the device title of dvr
		/// </summary>
		string DeviceTitle{get;}
		/// <summary>
		/// get the number of channels of dvr
		/// </summary>
		int NumberOfChannels{get;}

		/// <summary>
		/// get machine code 
		/// </summary>
		string MachineCode{get;}
		/// <summary>
		/// get machine support play
		/// </summary>
		bool SupportPlay{get;}
		/// <summary>
		/// get machine support pause
		/// </summary>
		bool SupportPause{get;}
		/// <summary>
		/// get machine support forward
		/// </summary>
		bool SupportForward{get;}
		/// <summary>
		/// get machine support reward
		/// </summary>
		bool SupportReward{get;}
		/// <summary>
		/// get machine support forward step
		/// </summary>
		bool SupportForwardStep{get;}
		/// <summary>
		/// get machine support reward step
		/// </summary>
		bool SupportRewardStep{get;}
		/// <summary>
		/// get machine support record
		/// </summary>
		bool SupportRecord{get;}
		/// <summary>
		/// get device hardNumber
		/// </summary>
		string HardNumber{get;}
		/// <summary>
		/// get login right 
		/// </summary>
		string DvrRight{get;set;}
		/// <summary>
		/// The currently selected channel index.
		/// </summary>
		int ChooseChannel{get;set;}
		/// <summary>
		/// Whether the recorder accepts text insertion, the feature that the phrase and exception
		/// lists feed.
		/// </summary>
		bool IsSupportTextInsertion{get;}
	}
	/// <summary>
	/// Completion callback for the asynchronous overloads (DoStop, DoGetInfo, DoLogin,
	/// GetChannelsState); the result is passed as an untyped object.
	/// </summary>
	public delegate void DVRWorkCallBack(object obj);
}
