/*
 * Value type that bundles one sequence image with its channel, capture-time text, work and image
 * states, play rate, header bytes and alarm states. The constructor rejects bad input. The state
 * properties have setters, but because this is a struct, a setter called on a copy changes only
 * that copy. default(SequenceImageData) skips the constructor checks and has a null bitmap and
 * channel 0.
 */
using System;
using System.Drawing;

namespace lordaTor
{
	/// <summary>
	/// 連續圖資料結構
	/// </summary>
	public struct SequenceImageData
	{
		private Bitmap bmpData;			// 圖片影像資料
		private int intRealChannelID;	// 實體通道號碼
    private string strImageRecordTime;	// 圖片攝取時間
		private ImgWorkStatus iwState;	// 工作狀態		
    private ImgRecordState iwRecordState;	// 錄影狀態
    private ImgMotionAlarmState iwMotionState;	// 移動偵測狀態
    private ImgSensorAlarmState iwSensorState;	// 警報輸入感應器狀態
    private byte iwVlossState;	// 視訊訊號遺失狀態

    private ImageStatus imgState;  // Jpeg影像狀態
    private short sPlayRate;				// 播放速度
    private byte[] btJPEGHeader;		// JPEG標頭

    /// <summary>
    /// Sequence Image Data
    /// </summary>
		public SequenceImageData( Bitmap bmpData, int RealChannelID, string ImageRecordTime, 
      ImgWorkStatus WorkState, ImageStatus ImgState, short currentPlayRate, byte[] JPEGHeader,
      ImgRecordState ImgRecordState, ImgMotionAlarmState ImgMotionState, ImgSensorAlarmState ImgSensorState, byte ImgVlossState ) 
		{
			// Channels start at 1: a zero or negative channel, a null bitmap or a null time string
			// throws ArgumentException.
			if( (bmpData == null) || (RealChannelID <= 0) || (ImageRecordTime == null) )
			{
				throw new ArgumentException();
			}

			// A non-zero play rate needs a work state other than None: rate 1 with None throws,
			// while rate 0 with None is allowed.
			if( (currentPlayRate != 0) && (WorkState == ImgWorkStatus.None) )
			{
				throw new ArgumentException();
			}

			this.bmpData = bmpData;
			this.intRealChannelID = RealChannelID;
			this.strImageRecordTime = ImageRecordTime;
			this.iwState = WorkState;
			this.iwRecordState = ImgRecordState;
			this.iwMotionState = ImgMotionState;
			this.iwSensorState = ImgSensorState;
			// The ImgVlossState argument is not stored; ImageVlossState reads 0 until its setter
			// is used.
			this.iwVlossState = 0;	// 目前此參數未量到... 因為從760B DVR跑到的無法支援
			this.imgState = ImgState;
			this.sPlayRate = currentPlayRate;
			// Stored by reference: if this is a JpegHeader3016.JPEGHeader array, the next SetData
			// on that parser overwrites these bytes.
			this.btJPEGHeader = JPEGHeader;
		}

		/// <summary>
		/// 圖片影像資料
		/// </summary>
		public Bitmap BitmapData
		{
			get
			{
				return this.bmpData;
			}
		}

		/// <summary>
		/// 實體通道號碼
		/// </summary>
		public int RealChannelID
		{
			get
			{
				return this.intRealChannelID;
			}
		}

		/// <summary>
		/// 圖片攝取時間
		/// </summary>
		public string ImageRecordTime
		{
			get
			{
				return this.strImageRecordTime;
			}
		}

		/// <summary>
		/// 影像工作狀態
		/// </summary>
		public ImgWorkStatus ImageWorkState
		{
			set { this.iwState = value; }
			get { return this.iwState;}
		}

    /// <summary>
    /// 錄影狀態
    /// </summary>
    public ImgRecordState ImageRecordState
    {
      set { this.iwRecordState = value; }
      get { return this.iwRecordState; }
    }

    /// <summary>
    /// 移動偵測狀態
    /// </summary>
    public ImgMotionAlarmState ImageMotionAlarmState
    {
      set { this.iwMotionState = value; }
      get { return this.iwMotionState; }
    }

    /// <summary>
    /// 警報輸入感應器狀態
    /// </summary>
    public ImgSensorAlarmState ImageSensorAlarmState
    {
      set { this.iwSensorState = value; }
      get { return this.iwSensorState; }
    }

    /// <summary>
    /// 視訊訊號遺失狀態
    /// </summary>
    public byte ImageVlossState
    {
      set { this.iwVlossState = value; }
      get { return this.iwVlossState; }
    }

		/// <summary>
		/// 影像狀態
		/// </summary>
		public ImageStatus ImageState
		{
			// ImageState, currentPlayRate and JPEGHeader have no setters; only the constructor
			// fills them.
			get { return this.imgState;}
		}
		
		/// <summary>
		/// 播放速度
		/// </summary>
		public short currentPlayRate
		{
			get { return this.sPlayRate;}
		}

		/// <summary>
		/// JPEG標頭
		/// </summary>
		public byte[] JPEGHeader
		{
			get { return this.btJPEGHeader;}
		}
	}
}
