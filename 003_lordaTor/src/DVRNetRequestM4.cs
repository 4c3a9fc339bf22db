/*
 * Implements the request interface without HTTP, taking frames instead from a DVRVideoReceiver
 * queue under this instance's id. Both image WaitRequest overloads poll the queue until a frame
 * arrives, the receiver stops, or AbortRequest clears the running flag. A frame is handed on
 * through RequestComplete, and the returned string is always empty. The proxy overload and
 * DoRequest send nothing.
 */
using System;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace lordaTor
{
	public class DVRNetRequestM4:IDVRNetRequest
	{
		public event DVRNetCompleteCallBack RequestComplete;

		#region network data section
		#region private variables
		private string m_hostname = null;
		private int m_port = 80;
		private string m_AbsolutePath = "";
		private string m_lastMessage = null;
		private int m_timeout = 10000;
		private object m_context = null;
		private string m_strRespType = "";
		private WebProxy m_WebProxy = null;
		#endregion

		#region property
		public string Hostname
		{
			get
			{
				return m_hostname;
			}
			set
			{
				m_hostname = value;
			}
		}

		public int Port
		{
			get
			{
				return m_port;
			}
			set
			{
				m_port = value;
			}
		}

		public string AbsolutePath
		{
			get
			{
				return m_AbsolutePath;
			}
			set
			{
				m_AbsolutePath = value;
			}
		}


		public int Timeout
		{
			get
			{
				return m_timeout;
			}
			set
			{
				m_timeout = value;
			}
		}

		public string LastMessage
		{
			get
			{
				return m_lastMessage;
			}
		}

		public object Context
		{
			get
			{
				return m_context;
			}
			set
			{
				m_context = value;
			}
		}

		public string SpecifiedRespType
		{
			get
			{
				return this.m_strRespType;
			}
			set
			{
				this.m_strRespType = value;
			}
		}

		private DVRVideoReceiver myVideoReceiver = null;
		public DVRVideoReceiver VideoReceiver
		{
			get
			{
				return myVideoReceiver;
			}

			set
			{
				myVideoReceiver = value;
			}
		}

		/// <summary>
		/// Volatile because AbortRequest can clear it from another thread while a WaitRequest loop
		/// reads it.
		/// </summary>
		private volatile bool isDvrRequstRunning;

		/// <summary>
		/// The key passed to GetVideoDataFromQueue to pick this instance's frames.
		/// </summary>
		private int myID = -1; 
		#endregion

		#endregion

		#region constructor section
		public DVRNetRequestM4( string strHostname, int port, WebProxy wp, int id)
		{
			m_hostname = strHostname;

			m_port = port;

			m_WebProxy = wp;

			this.myID = id;

			// Nothing sets this back to true, so after AbortRequest every later WaitRequest
			// returns at once.
			this.isDvrRequstRunning = true;
		}
		#endregion
		
		private const int BUFFER_SIZE = 1028;

		public string WaitRequest( string strAbsolutePath,  string strRequest)
		{
			ImageSource imgSource = null;

			if(myVideoReceiver != null)
			{
				// The first non-null frame ends the loop whether or not a handler is attached;
				// with no handler, that frame is not passed on.
				while(isDvrRequstRunning)
				{
					imgSource= myVideoReceiver.GetVideoDataFromQueue(this.myID,this.myVideoReceiver.GetFrameInterval());

					if(imgSource != null)
					{
						DVRNetCompleteEventArgs args = new DVRNetCompleteEventArgs(true, DVRNetCompleteEventArgs.DataType.Memory, new DVRNetCompleteEventArgs.ReceviceData(null, imgSource));
					 	//我们成功地从Video receive中获得Video数据 并使用event callback这些数据
						if ( RequestComplete == null )
							break;
						RequestComplete(this, args);

						break;
					}

					// A stopped receiver ends the wait even though no frame was taken.
					if(!myVideoReceiver.IsRunning())
					{
						break;
					}
				}
			}

			return "";
		}

		/// <summary>
		/// Same loop as the first overload, but it also hands the frame back through imageSource. A
		/// frame that arrives is kept even when no handler is attached.
		/// </summary>
		public string WaitRequest(string strAbsolutePath, string strRequest, out ImageSource imageSource)
		{
			imageSource = null;

			if(myVideoReceiver != null)
			{
				while(isDvrRequstRunning)
				{
					imageSource= myVideoReceiver.GetVideoDataFromQueue(this.myID,this.myVideoReceiver.GetFrameInterval());

					if(imageSource != null)
					{
						DVRNetCompleteEventArgs args = new DVRNetCompleteEventArgs(true, DVRNetCompleteEventArgs.DataType.Memory, new DVRNetCompleteEventArgs.ReceviceData(null, imageSource));
					 	//我们成功地从Video receive中获得Video数据 并使用event callback这些数据
						if ( RequestComplete == null )
							break;
						RequestComplete(this, args);

						break;
					}

					if(!myVideoReceiver.IsRunning())
					{
						break;
					}
				}
			}

			return "";
		}

		//添加判断 Proxy认证
		public string WaitRequest(string strAbsolutePath, string strRequest, out bool bProxyAuthenticationRequired)
		{
			// No request is made, so the flag is always false.
			bProxyAuthenticationRequired = false;

			return "";
		}

		//空的DvrNetRequestM4实例直接返回
		public void DoRequest(string strAbsolutePath, string strRequest)
		{
			return;
		}

		public void AbortRequest()
		{
			isDvrRequstRunning = false;
		}

		public void AddOnRequestComplete(DVRNetCompleteCallBack handler)
		{
			if (RequestComplete == null)
			{
				this.RequestComplete = handler;
			}
			else
			{
				this.RequestComplete += handler;
			}
		}

		public void RemoveOnRequestComplete(DVRNetCompleteCallBack handler)
		{
			this.RequestComplete -= handler;
		}

		public bool IsSame(string host,int port,WebProxy wp)
		{
			// True means host, port and proxy are all unchanged; the proxy is
			// compared by reference, and a null hostname throws.
			return ((m_hostname.Equals(host)) && (m_port == port)) && (this.m_WebProxy == wp);
		}
		public AutoResetEvent CompleteSignal = new AutoResetEvent(false); 

	}
}
