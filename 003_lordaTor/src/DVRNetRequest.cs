/*
 * Sends an HTTP GET to a recorder asynchronously and gathers the body through chained read
 * callbacks, each reading up to 1028 bytes. When the body is done, it raises RequestComplete with
 * either text or memory and sets CompleteSignal. RequestState holds one request's objects and
 * buffers, and the RState field always points to the latest, so one instance runs one request at a
 * time. The WaitRequest overloads block on CompleteSignal, while DoRequest only starts the
 * request. Timers registered on the thread pool time both the response and each read. A response
 * timeout raises a "TIMED OUT" event itself and sets m_TimedOutFlag, so the completion that
 * follows raises no second event.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace lordaTor
{
	public class DVRNetRequest:IDVRNetRequest
	{
		public event DVRNetCompleteCallBack RequestComplete;

		/// <summary>
		/// One per request; it is passed as the async state to every callback, which is how
		/// respCallback and readCallBack find their request.
		/// </summary>
		public class RequestState
		{
			byte[] m_buffer;
			string m_contentType;

			private int miTimeOut;
			private Encoding enc;

			private WebProxy m_WebProxy;

			private bool bProxyAuthenticationRequired;

			public WebHeaderCollection HttpHeader
			{
				get
				{
					return myHttpHeader;
				}
			}

			#region request object section
			public RequestState( string strHostname, int port, string strAbsolutePath,
				string strRequest, int timeout, WebProxy wp)
			{
				try
				{
					this.m_buffer = new byte[DVRNetRequest.BUFFER_SIZE];

					Uri targetUri = new Uri("http://"+strHostname+":"
						+Convert.ToString(port)+strAbsolutePath+strRequest);

					this.m_request = (HttpWebRequest)WebRequest.Create(targetUri);

					m_request.Headers.Set("Cache-Control", "no-cache");

					this.miTimeOut = timeout;
					this.m_WebProxy = wp;

					bProxyAuthenticationRequired = false;
				}
				catch (WebException we)
				{
					throw we;
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			/// <summary>
			/// Releases the accumulated body once the state is collected.
			/// </summary>
			~RequestState()
			{
				if (this.m_memstream != null)
				{
					m_memstream.Close();
				}
			}

			private HttpWebRequest m_request = null;
			public HttpWebRequest GetRequestObject()
			{
				return m_request;
			}

			#endregion

			#region response object section
			private HttpWebResponse m_response = null;
			private Stream m_streamResponse = null;
			
			/// <summary>
			/// With no proxy given, the system default proxy is used with the default credentials.
			/// </summary>
			public IAsyncResult BeginGetResponse(AsyncCallback cb, WaitOrTimerCallback timeoutCb)
			{
				IAsyncResult ar = null;

				try
				{
					if (this.m_WebProxy == null)
					{
						this.m_request.Proxy = WebProxy.GetDefaultProxy();

						// 设置Proxy认证方式
						this.m_request.Proxy.Credentials = CredentialCache.DefaultCredentials;
					}
					else
					{
						this.m_request.Proxy = this.m_WebProxy;
					}

					// Mono completes the request through the caller's SynchronizationContext: on a
					// form's thread, which then blocks in WaitRequest, it would never complete.
					SynchronizationContext context = SynchronizationContext.Current;
					SynchronizationContext.SetSynchronizationContext(null);
					try
					{
						ar = m_request.BeginGetResponse(cb, this);
					}
					finally
					{
						SynchronizationContext.SetSynchronizationContext(context);
					}
					// The timeout callback receives the request as its state and runs once: with
					// timedOut true after miTimeOut ms, or with false as soon as the response
					// handle signals.
					ThreadPool.RegisterWaitForSingleObject(ar.AsyncWaitHandle, timeoutCb, this.m_request, miTimeOut, true);
				}
				catch (WebException we)
				{
					throw we;
				}
				catch (Exception e)
				{
					throw e;
				}

				return ar;
			}

			/// <summary>
			/// Stores the response and keeps only the media type of its Content-Type for complete()
			/// to compare.
			/// </summary>
			public void EndGetResponse(IAsyncResult rs)
			{
				try
				{
					this.m_response = (HttpWebResponse)m_request.EndGetResponse(rs);
					// Without its parameters: "text/html; charset=utf-8" is text/html.
					m_contentType = m_response.ContentType.Split(';')[0].Trim();
				}
				catch (WebException we)
				{
					// 检测Proxy认证
					WebExceptionStatus status = we.Status;

					if ( status == WebExceptionStatus.ProtocolError )
					{
						HttpWebResponse response = (HttpWebResponse)we.Response;

						// A 403 or 502 from the server is flagged as a proxy-authentication need
						// just like a 407; the exception is rethrown in every case, so
						// respCallback reports failure.
						if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired ||
							response.StatusCode == HttpStatusCode.Forbidden ||
							response.StatusCode == HttpStatusCode.BadGateway)
						{
							bProxyAuthenticationRequired = true;
						}

						// The error reply holds its connection until it is closed.
						response.Close();
					}

					throw we;
				}
				catch (IOException ie)
				{

					throw ie;
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			/// <summary>
			/// Each call registers a fresh timer. If no chunk arrives within miTimeOut ms,
			/// ReadWriteTimeoutCallback closes the stream and the response.
			/// </summary>
			public void BeginRead(AsyncCallback cb)
			{
				try
				{
					this.m_streamResponse = m_response.GetResponseStream();

					IAsyncResult ar = m_streamResponse.BeginRead(m_buffer, 0, m_buffer.Length, cb, this);
					ThreadPool.RegisterWaitForSingleObject(ar.AsyncWaitHandle,
						new WaitOrTimerCallback(this.ReadWriteTimeoutCallback), null,
						this.miTimeOut,
						true);
				}
				catch (WebException we)
				{
					throw we;
				}
				catch(IOException ie)
				{
					throw ie;
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			/// <summary>
			/// Headers are captured on the first read. A positive count is appended to m_memstream
			/// and returned, and readCallBack then starts the next read. A zero count means the
			/// body has ended: the stream and response are closed and 0 is returned.
			/// </summary>
			public int EndRead(IAsyncResult rs)
			{
				try
				{
					if(myHttpHeader == null)
					{
						myHttpHeader = m_response.Headers;
					}

					int n = m_streamResponse.EndRead(rs);

					if (n > 0)
					{
						m_memstream.Write(m_buffer, 0, n);

						return n;
					}
					else
					{
						if(m_streamResponse != null)
						{
							m_streamResponse.Close();
							m_streamResponse = null;
						}

						if(m_response != null)
						{
							m_response.Close();
							m_response = null;
						}
					}
				}
				catch (Exception e)
				{
					// A read that fails ends the request: the response and its stream are closed.
					if(m_response != null)
					{
						m_response.Close();
					}
					throw e;
				}
				return 0;				
			}

			/// <summary>
			/// Acts only when the wait expired; a completed read calls it with timedOut false and
			/// nothing happens.
			/// </summary>
			private void ReadWriteTimeoutCallback(Object state, bool timedOut)
			{
				if (timedOut)
				{
					if(m_streamResponse != null)
					{
						m_streamResponse.Close();
					}

					if(m_response != null)
					{
						m_response.Close();
					}
				}
			}
			#endregion

			#region mmembers section
			private WebHeaderCollection myHttpHeader = null;
			private MemoryStream m_memstream= new MemoryStream();
			/// <summary>
			/// The body is decoded as text when either the specified type or the server's type is
			/// text/html, using Encoding.Default and falling back to ASCII. The specified type wins
			/// the reported content type, except that specified image/jpeg with a text/html reply
			/// reports text/html. With nothing specified, the server's type is reported and stored.
			/// For example, an unspecified type and a server type of image/jpeg give image/jpeg and
			/// an empty string.
			/// </summary>
			public void complete(out string contentType, out MemoryStream memStream, out string strRecevice)
			{
				contentType = "";
				memStream = new MemoryStream();
				strRecevice = "";

				try
				{
					if (this.m_memstream != null)
					{
						if (m_strRespType == "text/html" || m_contentType == "text/html")
						{
							byte[] msg = m_memstream.ToArray();

							try
							{
								enc = Encoding.Default;
								strResponseMessage = enc.GetString(msg, 0, msg.Length);
							}
							catch
							{
								strResponseMessage = Encoding.ASCII.GetString(msg, 0, msg.Length);
							}

							strRecevice = strResponseMessage;
						}
						else
						{
							strResponseMessage = "";
							strRecevice = "";
						}
					}

					// The whole body is copied even when it was also decoded as text.
					m_memstream.WriteTo(memStream);

					if (this.m_strRespType != "")
					{
						if (m_strRespType == "image/jpeg" && m_contentType == "text/html")
						{
							m_contentType = contentType = "text/html";
						}
						else
						{
							m_contentType = contentType = this.m_strRespType;
						}
					}
					else
					{
						contentType = m_strRespType = m_contentType;
					}
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			private string strResponseMessage = "";
			public string ResponseMessage
			{
				get
				{
					return strResponseMessage;
				}
			}

			/// <summary>
			/// Each read returns a new copy of the body, with its position at the end, so a reader
			/// must seek to 0 first.
			/// </summary>
			public MemoryStream ResponseMemoryStream
			{
				get
				{
					MemoryStream _memStream = new MemoryStream();

					m_memstream.WriteTo(_memStream);

					return _memStream;
				}
			 }

			private string m_strRespType = "";
			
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

			// 添加判断是否需要用户名和密码
			public bool ProxyAuthenticationRequired
			{
				get
				{
					return bProxyAuthenticationRequired;
				}
			}

			#endregion
		}

		#region network data section

		#region private variables
		private string m_hostname = null;
		private int m_port = 80;
		private string m_AbsolutePath = "";
		private string m_lastMessage = null;
		/// <summary>
		/// Milliseconds allowed both for the response and for each read.
		/// </summary>
		private int m_timeout = 10000;
		private object m_context = null;
		private string m_strRespType = "";
		private WebProxy m_WebProxy = null;
		/// <summary>
		/// Set by TimeoutCallback and cleared by the next OnComplete, which then skips raising the
		/// event.
		/// </summary>
		private bool m_TimedOutFlag = false;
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
		#endregion

		#endregion

		#region constructor section
		/// <summary>
		/// Mono holds a pool thread for each wait that BeginGetResponse registers, so with a request
		/// waiting on every tile the replies themselves would wait for the pool to grow.
		/// </summary>
		static DVRNetRequest()
		{
			int workerThreads, ioThreads;
			ThreadPool.GetMinThreads(out workerThreads, out ioThreads);
			// Only raises the minimum: a setting already above 64 is kept, and the IO minimum is
			// passed back unchanged.
			ThreadPool.SetMinThreads(Math.Max(workerThreads, 64), ioThreads);
		}

		public DVRNetRequest( string strHostname, int port, WebProxy wp)
		{
			m_hostname = strHostname;
			m_port = port;
			m_WebProxy = wp;
		}
		#endregion
		
		/// <summary>
		/// Size of the read buffer, and so the most bytes a single read appends.
		/// </summary>
		private const int BUFFER_SIZE = 1028;

		//get request----------------------------------
		public string WaitRequest( string strAbsolutePath,  string strRequest)
		{
			// Returns the decoded text, or an empty string when the reply was not text/html. If a
			// WebException, IOException or NullReferenceException is thrown while starting the
			// request, the return value is that exception's message.
			try
			{
				m_AbsolutePath = strAbsolutePath;

				RState = new RequestState( m_hostname, m_port, m_AbsolutePath, strRequest, m_timeout, this.m_WebProxy);

				RState.SpecifiedRespType = this.SpecifiedRespType;

				// A signal that an earlier DoRequest left set would end the wait before this reply.
				CompleteSignal.Reset();
				RState.BeginGetResponse(new AsyncCallback(respCallback), new WaitOrTimerCallback(this.TimeoutCallback));

				// No timeout of its own: it returns only once OnComplete sets the signal.
				CompleteSignal.WaitOne();

				return RState.ResponseMessage;
			}
			catch(WebException we)
			{
				m_lastMessage  = we.Message;
				return m_lastMessage;
			}
			catch(IOException ie)
			{
				m_lastMessage  = ie.Message;
				return m_lastMessage;
			}
			catch(NullReferenceException ne)
			{
				m_lastMessage  = ne.Message;

				return m_lastMessage;
			}
		}

		/// <summary>
		/// Same wait as the first overload; the body comes back as a fresh stream in imageSource.
		/// On the caught exceptions it returns null and leaves imageSource null.
		/// </summary>
		public string WaitRequest(string strAbsolutePath, string strRequest, out ImageSource imageSource)
		{
			imageSource = null;

			MemoryStream memstream = new MemoryStream();

			try
			{
				m_AbsolutePath = strAbsolutePath;

				RState = new RequestState( m_hostname, m_port, m_AbsolutePath, strRequest, m_timeout, this.m_WebProxy);

				RState.SpecifiedRespType = this.SpecifiedRespType;

				CompleteSignal.Reset();
				RState.BeginGetResponse(new AsyncCallback(respCallback), new WaitOrTimerCallback(this.TimeoutCallback));

				CompleteSignal.WaitOne();

			    memstream = RState.ResponseMemoryStream;

				imageSource = new ImageSource();

				imageSource.memStream = memstream;
				
				return RState.ResponseMessage;

			}
			catch(WebException we)
			{
				m_lastMessage  = we.Message;
				return null;
			}
			catch(IOException ie)
			{
				m_lastMessage  = ie.Message;
				return null;
			}
			catch(NullReferenceException ne)
			{
				m_lastMessage  = ne.Message;
 				return null;
			}
		}

		private RequestState RState;

		// 添加判断Proxy认证相关信息
		public string WaitRequest(string strAbsolutePath, string strRequest, out bool bProxyAuthenticationRequired)
		{
			// After the wait, this reports the flag that EndGetResponse set for a 407, 403 or 502
			// reply.
			bProxyAuthenticationRequired = false;

			try
			{
				m_AbsolutePath = strAbsolutePath;

				RState = new RequestState( m_hostname, m_port, m_AbsolutePath, strRequest, m_timeout, this.m_WebProxy);

				RState.SpecifiedRespType = this.SpecifiedRespType;

				CompleteSignal.Reset();
				RState.BeginGetResponse(new AsyncCallback(respCallback), new WaitOrTimerCallback(this.TimeoutCallback));

				CompleteSignal.WaitOne();

				bProxyAuthenticationRequired = RState.ProxyAuthenticationRequired;

				return RState.ResponseMessage;
			}
			catch(WebException we)
			{
				m_lastMessage  = we.Message;
				return null;
			}
			catch(IOException ie)
			{
				m_lastMessage  = ie.Message;
				return null;
			}
			catch(NullReferenceException ne)
			{
				m_lastMessage  = ne.Message;

				return null;
			}
		}

		/// <summary>
		/// Returns at once; the result arrives only through RequestComplete. IOException and
		/// NullReferenceException are swallowed without updating LastMessage.
		/// </summary>
		public void DoRequest(string strAbsolutePath, string strRequest)
		{
			try
			{
				m_AbsolutePath = strAbsolutePath;

				RState = new RequestState( m_hostname, m_port, m_AbsolutePath, strRequest, m_timeout, this.m_WebProxy);

				RState.SpecifiedRespType = this.SpecifiedRespType;

				RState.BeginGetResponse(new AsyncCallback(respCallback), new WaitOrTimerCallback(this.TimeoutCallback));
			}
			catch(WebException we)
			{
				m_lastMessage  = we.Message;
			}
			catch(IOException)
			{
			}
			catch(NullReferenceException)
			{
			}
		}

		/// <summary>
		/// Aborts the latest request only; any exception is ignored, including the one thrown when
		/// no request has started.
		/// </summary>
		public void AbortRequest()
		{
			try
			{
				RState.GetRequestObject().Abort();
			}
			catch(Exception)
			{}
		}

		/// <summary>
		/// Runs on a pool thread. On success it starts the read chain; any failure records the
		/// message and completes with false, so waiters are still released.
		/// </summary>
		private void respCallback(IAsyncResult rs)
		{
			RequestState reqState = (RequestState) rs.AsyncState;

			try
			{
				reqState.EndGetResponse(rs);

				reqState.BeginRead(new AsyncCallback(this.readCallBack));
			}
			catch(WebException wse)
			{
				this.m_lastMessage = wse.Message;

				this.OnComplete(reqState, false);
			}
			catch(NullReferenceException nre)
			{
				this.m_lastMessage  = nre.Message;

				OnComplete(reqState, false);
			}
			catch(Exception e)
			{
				this.m_lastMessage = e.Message;

				this.OnComplete(reqState, false);
			}
		}

		/// <summary>
		/// Reads are chained until EndRead returns 0, which completes the request as a success.
		/// </summary>
		private void readCallBack(IAsyncResult rs)
		{
			RequestState reqState = (RequestState) rs.AsyncState;

			try
			{

				if (reqState.EndRead(rs)>0)
				{
					reqState.BeginRead(new AsyncCallback(this.readCallBack));
				}
				else
				{
					OnComplete(reqState, true);
				}				
			}
			catch(WebException wse)
			{
				this.m_lastMessage = wse.Message;

				OnComplete(reqState, false);
			}
			catch(NullReferenceException nre)
			{
				this.m_lastMessage  = nre.Message;

				OnComplete(reqState, false);
			}
			catch(Exception e)
			{
				this.m_lastMessage = e.Message;
				
				OnComplete(reqState, false);
			}
		}

		/// <summary>
		/// An AutoResetEvent, so each Set releases a single WaitOne and then resets.
		/// </summary>
		public AutoResetEvent CompleteSignal = new AutoResetEvent(false); 

		/// <summary>
		/// Called once per request. It acts only when the response did not arrive in time: it
		/// raises the "TIMED OUT" event with the caller's context, ignores any handler exception,
		/// then aborts the request.
		/// </summary>
		private void TimeoutCallback(Object state, bool timedOut)
		{
			if (timedOut)
			{
				HttpWebRequest request = state as HttpWebRequest;

				if (request != null)
				{
					this.m_TimedOutFlag = true;
									
					DVRNetCompleteEventArgs args = new DVRNetCompleteEventArgs(false, DVRNetCompleteEventArgs.DataType.String, new DVRNetCompleteEventArgs.ReceviceData("TIMED OUT", null));

					if ( this.RequestComplete != null)
					{
						try
						{
							args.Context = this.Context;
							this.RequestComplete(this, args);
						}
						catch (Exception)
						{
							
						}
					}

					request.Abort();
				}
			}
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

		/// <summary>
		/// Always finishes the state and sets CompleteSignal; the event is raised only when no
		/// timeout was reported. A text/html reply is sent as String data; anything else is sent as
		/// Memory data, carrying the image source only on success.
		/// </summary>
		protected virtual void OnComplete(RequestState state, bool bSuccess)
		{
			ImageSource imgSource = new ImageSource();

			string contentType;

			MemoryStream memStream;

			string strRecevice;

			state.complete(out contentType, out memStream, out strRecevice);

			if (! this.m_TimedOutFlag)
			{
				if ( this.RequestComplete != null)
				{
					if (contentType == "text/html")
					{
						DVRNetCompleteEventArgs args = new DVRNetCompleteEventArgs(bSuccess, DVRNetCompleteEventArgs.DataType.String, new DVRNetCompleteEventArgs.ReceviceData(strRecevice, null));

						args.Context = this.Context;
						args.ProxyAuthenticationRequired = state.ProxyAuthenticationRequired;
						this.RequestComplete(this, args);
					}
					else
					{ 
						imgSource.memStream = memStream;

						DVRNetCompleteEventArgs args = new DVRNetCompleteEventArgs(bSuccess, DVRNetCompleteEventArgs.DataType.Memory, new DVRNetCompleteEventArgs.ReceviceData(null, (bSuccess) ? imgSource : null));
						args.Context = this.Context;
						args.ProxyAuthenticationRequired = state.ProxyAuthenticationRequired;
						this.RequestComplete(this, args);
					}  
				}
			}
			else
			{
				// The timeout event has already been raised, so this completion is silent and the
				// flag is ready for the next request.
				this.m_TimedOutFlag = false;
			}
			
			CompleteSignal.Set();
		}
	}
}
