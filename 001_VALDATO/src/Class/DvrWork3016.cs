/*
 * Drives one recorder over HTTP text commands: StartWork stores the address and proxy, GetNetID
 * opens a session whose id SendCommand appends to every later request, and DoLogin, GetInfo and
 * the play, record and text-insertion calls then each send one command and turn the "key=value"
 * reply lines into fields or datasets. A reply not starting with OK becomes null, with the reason
 * left in m_strLastMessage. State such as the work, record and play rate is only changed after a
 * successful reply. The async overloads run the same calls on a background thread and pass their
 * result to a callback on that thread.
 */
using System;
using System.Data;
using System.Net;
using System.Threading;
using lordaTor;

namespace VALDATO.Class
{
	/// <summary>
	/// The 16-channel recorder (machine code 2234), base of DvrWork3009 and DvrWork3004. Its text
	/// commands go to /vb.htm through DVRNetRequest with the session's net_id, and each reply
	/// starts with OK; its channels' images are the Uris that DivisionMonitor requests.
	/// </summary>
	public class DvrWork3016 : IDvrWorkOrg
	{
		private string m_strIP = "";
		private int m_intPort = 80;
		private WebProxy m_WebProxy = null;
		private string m_strDvrDns = "";
		/// <summary>
		/// Null means no session is open; SendCommand then sends commands without a net_id
		/// parameter.
		/// </summary>
		private string m_strNetID = null;
		private string m_strLastMessage = "";
		/// <summary>
		/// Held with a comma at each end so that Supports can match whole names; the lone comma
		/// makes every Support property false until GetInfo reads the list.
		/// </summary>
		private string m_strSupport = ",";
		private bool m_bNPterm = true;
		private string m_strFirmware = "";
		private string m_strDeviceTitle = "";
		private string m_strHardNumber = "";
		private string m_strDvrRight = "";
		private string[] m_strChannelTitles;
		private bool[] m_bChannelsState;
		private dsPlayList m_dsPlayList = new dsPlayList();
		private dsPlayList m_dsAlarmList = new dsPlayList();
		private dsTextSet m_dsPhraseList = new dsTextSet();
		private dsTextSet m_dsExceptionList = new dsTextSet();
		private short m_sPlayRate = 1;
		private short m_sImgPlayRate = 0;
		private int m_intChooseChannel = 0;
		private DvrWorkStatus m_WorkState = DvrWorkStatus.None;
		private DvrRecordStatus m_RecordState = DvrRecordStatus.NoRecord;
		private DvrMotionAlarmStatus m_MotionAlarmState = DvrMotionAlarmStatus.NoMotion;
		private DvrSensorAlarmStatus m_SensorAlarmState = DvrSensorAlarmStatus.NoSensorAlarm;
		private DvrDiskFullStatus m_DiskFullState = DvrDiskFullStatus.NoDiskFull;

		/// <summary>
		/// Milliseconds a command waits for the recorder's reply.
		/// </summary>
		private const int Timeout = 10000;

		public DvrWork3016()
		{
			// NumberOfChannels is virtual, so a subclass's override sizes these arrays even though
			// this runs in the base constructor.
			m_strChannelTitles = new string[NumberOfChannels];
			m_bChannelsState = new bool[NumberOfChannels];
			for (int i = 0; i < NumberOfChannels; i++)
			{
				// Default titles CH1, CH2 and so on, which GetInfo replaces with any "chN" lines
				// the recorder sends.
				m_strChannelTitles[i] = "CH" + (i + 1);
			}
		}

		#region net commands
		/// <summary>
		/// Sends one text command; returns the reply, or null when it does not start with OK.
		/// </summary>
		protected string SendCommand(string strCommand)
		{
			string reply = null;
			DVRNetRequest req = new DVRNetRequest(m_strIP, m_intPort, m_WebProxy);
			req.Timeout = Timeout;
			try
			{
				// The command goes in the query string, so a command with net id "7" becomes
				// "?getinfo&net_id=7".
				reply = req.WaitRequest("/vb.htm", "?" + strCommand + (m_strNetID == null ? "" : "&net_id=" + m_strNetID));
			}
			catch (ThreadInterruptedException)
			{
				// the scan loops end on it
				throw;
			}
			catch (Exception e)
			{
				m_strLastMessage = e.Message;
				return null;
			}
			if (reply == null || !reply.StartsWith("OK"))
			{
				// An empty or missing body gives no reason of its own, so the request's message is
				// kept instead.
				m_strLastMessage = (reply == null || reply == "") ? req.LastMessage : reply;
				return null;
			}
			return reply;
		}

		/// <summary>
		/// The value after '=' on the reply's first line.
		/// </summary>
		private static string ReplyValue(string reply)
		{
			// A first line "OK getnetid=abc" gives "abc"; a first line without '=' gives "".
			string first = reply.Split('\n')[0].Trim();
			return first.IndexOf('=') < 0 ? "" : first.Substring(first.IndexOf('=') + 1);
		}

		/// <summary>
		/// The reply's list lines after the first, each split at its first '=' into key and value.
		/// </summary>
		private static string[][] ReplyLines(string reply)
		{
			// Callers pass only replies that start with OK, so at least one line survives the
			// split and the result length below is never negative.
			string[] lines = reply.Replace("\r", "").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			string[][] result = new string[lines.Length - 1][];
			for (int i = 1; i < lines.Length; i++)
			{
				int mark = lines[i].IndexOf('=');
				// A line without '=' has mark -1, giving an empty key and the whole line as value.
				result[i - 1] = new string[] { lines[i].Substring(0, Math.Max(mark, 0)), lines[i].Substring(mark + 1) };
			}
			return result;
		}

		/// <summary>
		/// Runs the work off the caller's thread and hands its result to the callback.
		/// </summary>
		private void RunAsync(Func<object> work, DVRWorkCallBack frmCB)
		{
			// The callback runs on this worker thread, so a form must marshal to its own thread
			// before touching controls.
			Thread t = new Thread(() =>
			{
				object result = work();
				if (frmCB != null) frmCB(result);
			});
			// A background thread does not keep the process alive when the program exits.
			t.IsBackground = true;
			t.Start();
		}

		public void StartWork(string strDvrIP, int intDvrPort, WebProxy wp, string strDvrDns)
		{
			m_strIP = strDvrIP;
			m_intPort = intDvrPort;
			m_WebProxy = wp;
			m_strDvrDns = strDvrDns;
			m_WorkState = DvrWorkStatus.Live;
		}

		public void ClearWork()
		{
			if (m_strNetID != null)
			{
				DestroyNetID();
			}
			m_WorkState = DvrWorkStatus.None;
		}

		public bool GetNetID()
		{
			// Cleared first so that the getnetid request itself goes out without an old session
			// id.
			m_strNetID = null;
			string reply = SendCommand("getnetid");
			if (reply == null) return false;
			m_strNetID = ReplyValue(reply);
			return true;
		}

		public bool DestroyNetID()
		{
			bool result = SendCommand("destroynetid") != null;
			// The id is dropped even when the recorder refuses, so the next DoLogin always asks
			// for a new session.
			m_strNetID = null;
			return result;
		}

		public bool DoLogin(string strUserName, string strPassword)
		{
			// Escaping keeps a comma, '&' or '=' in the name or password from splitting the
			// "login=name,password" command.
			string strCommand = "login=" + Uri.EscapeDataString(strUserName) + "," + Uri.EscapeDataString(strPassword);
			if (m_strNetID == null && !GetNetID()) return false;
			string reply = SendCommand(strCommand);
			// the recorder may have dropped the session: once more with a new one
			if (reply == null && GetNetID())
			{
				reply = SendCommand(strCommand);
			}
			if (reply == null) return false;
			// The value after '=' on the login reply is kept as the user's rights string.
			m_strDvrRight = ReplyValue(reply);
			return true;
		}

		public void DoLogin(string strUserName, string strPassword, DVRWorkCallBack frmCB)
		{
			RunAsync(() => DoLogin(strUserName, strPassword), frmCB);
		}

		public bool DoLogout()
		{
			return SendCommand("logout") != null;
		}

		/// <summary>
		/// Reads titles, firmware, hard number, NPterm and capabilities from the recorder.
		/// </summary>
		public bool GetInfo()
		{
			string reply = SendCommand("getinfo");
			if (reply == null) return false;
			foreach (string[] kv in ReplyLines(reply))
			{
				switch (kv[0])
				{
					case "title": m_strDeviceTitle = kv[1]; break;
					case "firmware": m_strFirmware = kv[1]; break;
					case "hardnumber": m_strHardNumber = kv[1]; break;
					case "npterm": m_bNPterm = kv[1] == "1"; break;
					// A list "play,multiplay" is stored as ",play,multiplay,".
					case "support": m_strSupport = "," + kv[1] + ","; break;
					default:
						int ch;
						// A key "ch3" sets the third title; keys such as "chx" or a number above
						// NumberOfChannels are ignored.
						if (kv[0].StartsWith("ch") && int.TryParse(kv[0].Substring(2), out ch) && ch >= 1 && ch <= NumberOfChannels)
						{
							m_strChannelTitles[ch - 1] = kv[1];
						}
						break;
				}
			}
			return true;
		}

		public void DoGetInfo(DVRWorkCallBack frmCB)
		{
			RunAsync(() => GetInfo(), frmCB);
		}

		/// <summary>
		/// Refreshes ChannelsState; strReturnValue is the recorder's state string, or the error.
		/// </summary>
		public bool GetChannelsState(out string strReturnValue)
		{
			string reply = SendCommand("getchannelstate");
			if (reply == null)
			{
				strReturnValue = m_strLastMessage;
				return false;
			}
			strReturnValue = ReplyValue(reply);
			for (int i = 0; i < NumberOfChannels; i++)
			{
				// A state string "1010" marks channels 1 and 3 active; positions past the string's
				// end count as inactive.
				m_bChannelsState[i] = i < strReturnValue.Length && strReturnValue[i] == '1';
			}
			return true;
		}

		public void GetChannelsState(DVRWorkCallBack frmCB)
		{
			string strReturnValue;
			// The returned state string is dropped; the callback gets only the bool result.
			RunAsync(() => GetChannelsState(out strReturnValue), frmCB);
		}

		/// <summary>
		/// Sets the first eight channels' state from the bits of a byte, bit 0 for channel 1.
		/// </summary>
		public bool SetChannelsState(byte byteResp)
		{
			for (int i = 0; i < 8 && i < NumberOfChannels; i++)
			{
				// A byte 0x05 (binary 101) sets channels 1 and 3 and clears channels 2 and 4 to 8;
				// higher channels keep their state.
				m_bChannelsState[i] = (byteResp & (1 << i)) != 0;
			}
			return true;
		}
		#endregion

		#region play and record
		public bool GetPlayList(int nHDDNo, int nStartIndex, int nCounts, short DisplayNPterm)
		{
			string reply = SendCommand("getplaylist=" + nHDDNo + "," + nStartIndex + "," + nCounts);
			if (reply == null) return false;
			dsPlayList play = new dsPlayList();
			dsPlayList alarm = new dsPlayList();
			// The recorder sends year/month/day; DisplayNPterm 0 shows month/day/year, any other
			// value day/month/year.
			string format = (DisplayNPterm == 0) ? "MM/dd/yyyy HH:mm:ss" : "dd/MM/yyyy HH:mm:ss";
			foreach (string[] kv in ReplyLines(reply))
			{
				// id, hdd, type, channel, start, end
				string[] f = kv[1].Split(',');
				// Lines of type REC go to the play list and every other type to the alarm list.
				DataTable table = (f[2] == "REC" ? play : alarm).Tables[0];
				table.Rows.Add(int.Parse(kv[0]), f[0], int.Parse(f[1]), f[2], int.Parse(f[3]),
					RecorderTime(f[4], format), RecorderTime(f[5], format));
			}
			// The new lists replace the old ones only after every line has parsed, so a bad line's
			// exception leaves the previous lists in place.
			m_dsPlayList = play;
			m_dsAlarmList = alarm;
			return true;
		}

		private static string RecorderTime(string value, string format)
		{
			// An empty time, such as a recording not yet ended, stays empty instead of failing the
			// parse.
			return value == "" ? "" : DateTime.ParseExact(value, "yyyy/MM/dd HH:mm:ss",
				System.Globalization.CultureInfo.InvariantCulture).ToString(format, System.Globalization.CultureInfo.InvariantCulture);
		}

		public bool DoPlay(string HDDNo, string strEntryID)
		{
			// A successful play starts at rate 1 in Play state.
			return Playing(SendCommand("play=" + HDDNo + "," + strEntryID) != null);
		}

		public bool DoSearch(string strDateTime)
		{
			return Playing(SendCommand("search=" + Uri.EscapeDataString(strDateTime)) != null);
		}

		private bool Playing(bool bSuccess)
		{
			if (bSuccess)
			{
				m_WorkState = DvrWorkStatus.Play;
				m_sPlayRate = 1;
			}
			return bSuccess;
		}

		public bool DoPause(bool bPause)
		{
			if (SendCommand("pause=" + (bPause ? "1" : "0")) == null) return false;
			m_WorkState = bPause ? DvrWorkStatus.Pause : DvrWorkStatus.Play;
			return true;
		}

		public bool DoForward()
		{
			return SetRate(SendCommand("forward"));
		}

		public bool DoReward()
		{
			return SetRate(SendCommand("reward"));
		}

		private bool SetRate(string reply)
		{
			if (reply == null) return false;
			// The reply's value is the recorder's new rate, which the recorder decides after the
			// forward or reward step.
			m_sPlayRate = short.Parse(ReplyValue(reply));
			m_WorkState = DvrWorkStatus.Play;
			return true;
		}

		public bool DoStop()
		{
			if (SendCommand("stop") == null) return false;
			// Stopping playback returns the view to live images at normal rate.
			m_WorkState = DvrWorkStatus.Live;
			m_sPlayRate = 1;
			return true;
		}

		public void DoStop(DVRWorkCallBack frmCB)
		{
			RunAsync(() => DoStop(), frmCB);
		}

		/// <summary>
		/// Starts recording; returns the recorder's reply, or the error.
		/// </summary>
		public string DoRecord()
		{
			string reply = SendCommand("record=1");
			// On failure the error text is returned in place of a reply, so callers tell them
			// apart only by content.
			if (reply == null) return m_strLastMessage;
			m_RecordState = DvrRecordStatus.Recording;
			return reply;
		}

		public bool DoStopRecord()
		{
			if (SendCommand("record=0") == null) return false;
			m_RecordState = DvrRecordStatus.NoRecord;
			return true;
		}
		#endregion

		#region text insertion
		/// <summary>
		/// frmTISetting interrupts its download worker when a new download starts; the download then fails.
		/// </summary>
		private string SendTiDownload(string strCommand)
		{
			try
			{
				return SendCommand(strCommand);
			}
			catch (ThreadInterruptedException)
			{
				// The interrupted download counts as failed, and the exception does not reach the
				// worker that started it.
				return null;
			}
		}

		public bool GetTiPhraseList()
		{
			string reply = SendTiDownload("gettiphrase");
			if (reply == null) return false;
			dsTextSet ds = new dsTextSet();
			foreach (string[] kv in ReplyLines(reply))
			{
				DataRow row = ds.Tables[0].NewRow();
				row["Index"] = int.Parse(kv[0]);
				row["PhraseText"] = kv[1];
				ds.Tables[0].Rows.Add(row);
			}
			// AcceptChanges marks the downloaded rows as unchanged, so later edits are the only
			// changes the dataset reports.
			ds.AcceptChanges();
			m_dsPhraseList = ds;
			return true;
		}

		public bool GetTiExceptionList()
		{
			string reply = SendTiDownload("gettiexception");
			if (reply == null) return false;
			dsTextSet ds = new dsTextSet();
			foreach (string[] kv in ReplyLines(reply))
			{
				// count, reset, buzzer, flag, notify, ftp, dwell, text
				string[] f = kv[1].Split(new char[] { ',' }, 8);
				DataRow row = ds.Tables[0].NewRow();
				row["Index"] = int.Parse(kv[0]);
				row["Count"] = int.Parse(f[0]);
				row["ResetTime"] = int.Parse(f[1]);
				row["Buzzer"] = f[2] == "1";
				row["Flag"] = f[3] == "1";
				row["NotifyRemote"] = f[4] == "1";
				row["FTP"] = f[5] == "1";
				row["DWELL"] = int.Parse(f[6]);
				row["ExceptionText"] = f[7];
				ds.Tables[0].Rows.Add(row);
			}
			ds.AcceptChanges();
			m_dsExceptionList = ds;
			return true;
		}

		/// <summary>
		/// The text of exception row mIndex (1 to 26), downloading the list first if needed.
		/// </summary>
		public string GetTiExceptionListOne(int mIndex)
		{
			if (m_dsExceptionList.Tables[0].Rows.Count == 0)
			{
				// If the download fails the list stays empty and the loop below finds nothing,
				// returning "".
				GetTiExceptionList();
			}
			foreach (DataRow row in m_dsExceptionList.Tables[0].Rows)
			{
				if ((int)row["Index"] == mIndex) return (string)row["ExceptionText"];
			}
			return "";
		}

		/// <summary>
		/// strCmd is "k&amp;value=..." as frmTISetting builds it: phrases k, k+1, ... take the values.
		/// </summary>
		public bool SetTiPhraseList(string strCmd)
		{
			return SendCommand("settiphrase=" + strCmd) != null;
		}

		/// <summary>
		/// strCmd sets the texts of rows k, k+1, ...; strCmd1 their options
		/// ("k&amp;value=count,reset,buzzer,flag,notify,ftp,dwell...").
		/// </summary>
		public bool SetTiExceptionList(string strCmd, string strCmd1)
		{
			// The options are sent only when the texts were accepted; a failed options command
			// still leaves the new texts on the recorder.
			return SendCommand("settiexception=" + strCmd) != null && SendCommand("settiexceptionopt=" + strCmd1) != null;
		}
		#endregion

		#region image strings
		/// <summary>
		/// The live image of channel channelID (1 to NumberOfChannels).
		/// </summary>
		public string GetImageString(int channelID)
		{
			return MainPageUrl + "image.jpg?ch=" + channelID;
		}

		/// <summary>
		/// The session's playback image, played forwards or backwards.
		/// </summary>
		public string GetForwardImageString(int channelID, bool bForward)
		{
			// The session id ties the image to this session's playback instead of the live view.
			return GetImageString(channelID) + "&net_id=" + m_strNetID + "&play=" + (bForward ? "f" : "r");
		}

		/// <summary>
		/// Each request pauses the playback and steps one frame.
		/// </summary>
		public string GetStepImageString(int channelID, bool bForward)
		{
			return GetImageString(channelID) + "&net_id=" + m_strNetID + "&step=" + (bForward ? "f" : "r");
		}

		public string GetTextModeImageStringForPlay(int channelID)
		{
			// Adds text=1 to the forward playback image of the channel.
			return GetForwardImageString(channelID, true) + "&text=1";
		}
		#endregion

		#region properties
		public string DvrDns
		{
			get { return m_strDvrDns; }
			set { m_strDvrDns = value; }
		}

		public WebProxy WebProxy
		{
			get { return m_WebProxy; }
			set { m_WebProxy = value; }
		}

		public bool NPterm
		{
			get { return m_bNPterm; }
		}

		public string BlankPageUrl
		{
			get { return MainPageUrl + "blank.htm"; }
		}

		public string MainPageUrl
		{
			get { return "http://" + m_strIP + ":" + m_intPort + "/"; }
		}

		private bool Supports(string strName)
		{
			// The commas make "play" match ",play," but not the "play" inside ",multiplay,".
			return m_strSupport.IndexOf("," + strName + ",") >= 0;
		}

		public bool SupportMultiPlay
		{
			get { return Supports("multiplay"); }
		}

		public dsPlayList PlayList
		{
			get { return m_dsPlayList; }
		}

		public dsPlayList AlarmList
		{
			get { return m_dsAlarmList; }
		}

		public dsTextSet PhraseList
		{
			get { return m_dsPhraseList; }
		}

		public dsTextSet ExceptionList
		{
			get { return m_dsExceptionList; }
		}

		public short PlayRate
		{
			get { return m_sPlayRate; }
			set { m_sPlayRate = value; }
		}

		public short ImgPlayRate
		{
			get { return m_sImgPlayRate; }
			set { m_sImgPlayRate = value; }
		}

		public string IPAddress
		{
			get { return m_strIP; }
		}

		public int NetPort
		{
			get { return m_intPort; }
		}

		public bool[] ChannelsState
		{
			get { return m_bChannelsState; }
		}

		public DvrWorkStatus WorkState
		{
			get { return m_WorkState; }
			set { m_WorkState = value; }
		}

		public DvrRecordStatus RecordState
		{
			get { return m_RecordState; }
			set { m_RecordState = value; }
		}

		public DvrMotionAlarmStatus MotionAlarmState
		{
			get { return m_MotionAlarmState; }
			set { m_MotionAlarmState = value; }
		}

		public DvrSensorAlarmStatus SensorAlarmState
		{
			get { return m_SensorAlarmState; }
			set { m_SensorAlarmState = value; }
		}

		public DvrDiskFullStatus DiskFullState
		{
			get { return m_DiskFullState; }
			set { m_DiskFullState = value; }
		}

		public string FirmwareVersion
		{
			get { return m_strFirmware; }
		}

		public string[] ChannelTitles
		{
			get { return m_strChannelTitles; }
		}

		public string DeviceTitle
		{
			get { return m_strDeviceTitle; }
		}

		/// <summary>
		/// The subclasses override the channel count and the machine code.
		/// </summary>
		public virtual int NumberOfChannels
		{
			get { return 16; }
		}

		public virtual string MachineCode
		{
			get { return "2234"; }
		}

		public bool SupportPlay
		{
			get { return Supports("play"); }
		}

		public bool SupportPause
		{
			get { return Supports("pause"); }
		}

		public bool SupportForward
		{
			get { return Supports("forward"); }
		}

		public bool SupportReward
		{
			get { return Supports("reward"); }
		}

		public bool SupportForwardStep
		{
			get { return Supports("forwardstep"); }
		}

		public bool SupportRewardStep
		{
			get { return Supports("rewardstep"); }
		}

		public bool SupportRecord
		{
			get { return Supports("record"); }
		}

		public string HardNumber
		{
			get { return m_strHardNumber; }
		}

		public string DvrRight
		{
			get { return m_strDvrRight; }
			set { m_strDvrRight = value; }
		}

		public int ChooseChannel
		{
			get { return m_intChooseChannel; }
			set { m_intChooseChannel = value; }
		}

		public bool IsSupportTextInsertion
		{
			get { return Supports("textinsertion"); }
		}
		#endregion
	}
}
