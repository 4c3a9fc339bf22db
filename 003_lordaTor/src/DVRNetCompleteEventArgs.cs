/*
 * Carries the outcome of one request to RequestComplete handlers. It holds a success flag, whether
 * the payload is text or memory, the payload itself, a caller-supplied context and a
 * proxy-authentication flag. A timeout is recognised only by the received string being exactly
 * "TIMED OUT".
 */
using System;
using System.IO;

namespace lordaTor
{
	/// <summary>
	/// Summary description for DVRNetCompleteEventArgs.
	/// </summary>
	public partial class DVRNetCompleteEventArgs : EventArgs
	{
		/// <summary>
		/// Pairs the text payload with the image payload; a struct, so each property read returns a
		/// copy of it.
		/// </summary>
		public struct ReceviceData
		{
			public ReceviceData(string receviceString, ImageSource imageSource)
			{
				// A null image source leaves both ImageSource and ReceviceMemory null. Otherwise
				// ReceviceMemory is the source's memStream as it was at construction.
				if (imageSource == null)
				{
					this.imageSource = null;
					mReceviceMemory = null;
				}
				else
				{
					this.imageSource = imageSource;
					this.mReceviceMemory = imageSource.memStream;
				}

				this.mReceviceString = receviceString;
			}

			private ImageSource imageSource;
			public ImageSource ImageSource
			{
				get
				{
					return imageSource;
				}
			}

			private MemoryStream mReceviceMemory;
			public MemoryStream ReceviceMemory
			{
				get
				{
					return mReceviceMemory;
				}
			}

			private string mReceviceString;
			public string ReceviceString
			{
				get
				{
					return mReceviceString;
				}
			}
		}

		public enum DataType
		{
			String,
			Memory
		}

		public DVRNetCompleteEventArgs(bool bSuccess, DataType dtType, ReceviceData rData)
		{
			this.mbSuccess = bSuccess;

			this.mdtType = dtType;

			this.mrData = rData;

			// DVRNetRequest.TimeoutCallback builds its args with this exact string, which is how
			// IsTimedOut becomes true. Any other text, or a null string, leaves it false.
			if ( rData.ReceviceString == "TIMED OUT" )
			{
				bTimedOut = true;
			}
		}

		private bool mbSuccess;

		private DataType mdtType;
		public DataType ReceviceDataType
		{
			get
			{
				return mdtType;
			}
		}

		private ReceviceData mrData;
		public ReceviceData Data
		{
			get
			{
				return mrData;
			}
		}

		public bool IsSuccess
		{
			get
			{
				return mbSuccess;
			}
		}

		private object m_context = null;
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

		// 添加判断是否需要用户名和密码
		private bool bProxyAuthenticationRequired = false;
		/// <summary>
		/// Set by the sender after construction from the request's state; it is not derived from
		/// the payload.
		/// </summary>
		public bool ProxyAuthenticationRequired
		{
			get
			{
				return bProxyAuthenticationRequired;
			}
			set
			{
				bProxyAuthenticationRequired = value;
			}
		}

		private bool bTimedOut = false;
		public bool IsTimedOut
		{
			get
			{
				return bTimedOut;
			}

		}

	}
}
