/*
 * Reads frames that the receiver hands over as bitmaps with side data. SetData needs the GOP
 * header, video status and machine status, keeps the source in mySource and then runs the base
 * pipeline. The overridden steps read those objects rather than fixed header offsets; only
 * validity, length and dimensions come from the bitmap bytes. Subclasses change the reported
 * machine code by setting myMachineCode in their constructors.
 */
using System;
using System.Windows.Forms;


namespace lordaTor
{
  /// <summary>
  /// 支援4114M 4124M用
  /// </summary>
  public class JpegHeader3024M : JpegHeader3016
  {
    #region private variables

    /// <summary>
    /// Printed in decimal by getMachineCode; subclass constructors overwrite it.
    /// </summary>
    protected int myMachineCode = DVRUtil.iMC_3024M;

    /// <summary>
    /// The frame being read: DVRVideoReceiver's bitmap with its GOP header and the states it read.
    /// </summary>
    private ImageSource mySource;

    #endregion private variables

    #region private functions
    public override bool SetData(ImageSource imageSource)
    {
      if( imageSource.dvrHeader == null || imageSource.videoStatus == null || imageSource.machineStatus == null )
      {
        return false;
      }
      // Must be stored before base.SetData, because the overridden steps read it; the base still
      // requires a memStream of at least 64 bytes.
      mySource = imageSource;
      return base.SetData(imageSource);
    }

    protected override bool checkValid(byte[] buffer)
    {
      // The receiver hands over a bitmap ("BM"), not a JPEG.
      bImageValid = ( buffer[0] == 0x42 && buffer[1] == 0x4D );
      return bImageValid;
    }

    protected override void getImageLength(byte[] buffer)
    {
      // The whole buffer length, not a value from a header field.
      u32ImageSize = (uint)buffer.Length;
    }

    protected override void getDateTime(byte[] buffer)
    {
      DvrGopHeader h = mySource.dvrHeader;
      try
      {
        // Values out of range make the constructor throw and fall back to MinValue.
        m_DateTime = new DateTime(h.year, h.month, h.day, h.hour, h.minute, h.second);
      }
      catch (ArgumentOutOfRangeException)
      {
        m_DateTime = DateTime.MinValue;
      }
    }

    protected override void getSerialNumber(byte[] buffer)
    {
      m_u32SerialNumber = (uint)mySource.dvrHeader.gopID;
    }

    protected override void getMachineCode(byte[] buffer)
    {
      m_strMachineCode = myMachineCode.ToString();
    }

    protected override void getQuality(byte[] buffer)
    {
      int q = mySource.dvrHeader.quality;
      // Values 0 to 3 are cast straight to the enum, so 0 is Basic and 3 is Best; any other value
      // is Invalid.
      m_Quality = ( q >= 0 && q <= 3 ) ? (ImageQuality)q : ImageQuality.Invalid;
    }

    /// <summary>
    /// The GOP header's alarm and channel flags hold one bit a channel; a channel whose bit is
    /// clear in channelFlags has lost its video.
    /// </summary>
    private bool channelBit(int flags)
    {
      // Example: channelIndex 2 and flags 0b0101 give (5 >> 2) & 1 = 1, so the bit is set.
      return ( ( flags >> mySource.machineStatus.channelIndex ) & 1 ) != 0;
    }

    protected override void checkSensorAlarm(byte[] buffer)
    {
      m_bSensorAlarm = channelBit(mySource.dvrHeader.sensorAlarmFlag);
    }

    protected override void checkMotionAlarm(byte[] buffer)
    {
      m_bMotionAlarm = channelBit(mySource.dvrHeader.motionAlarmFlag);
    }

    protected override void checkVideoLossAlarm(byte[] buffer)
    {
      // A set bit means the channel has video, so the alarm is its inverse.
      m_bVideolossAlarm = !channelBit(mySource.dvrHeader.channelFlags);
    }

    protected override void getImageWidth(byte[] buffer)
    {
      // Offsets 18 and 22 hold the 32-bit width and height of the bitmap info header, truncated
      // here to 16 bits.
      m_u16ImageWidth = (ushort)BitConverter.ToInt32(buffer, 18);
    }

    protected override void getImageHeight(byte[] buffer)
    {
      m_u16ImageHeight = (ushort)BitConverter.ToInt32(buffer, 22);
    }

    protected override void getImageStatus(byte[] buffer)
    {
      // ok, and any value not listed, gives Normal.
      switch( mySource.videoStatus.VideoFrameStatus )
      {
        case VideoFrameStatus.nodata :
          m_ImageStatus = ImageStatus.None;
          break;
        case VideoFrameStatus.baddata :
          m_ImageStatus = ImageStatus.Bad;
          break;
        case VideoFrameStatus.top :
          m_ImageStatus = ImageStatus.TOP;
          break;
        case VideoFrameStatus.end :
          m_ImageStatus = ImageStatus.EOF;
          break;
        default :
          m_ImageStatus = ImageStatus.Normal;
          break;
      }
    }

    protected override void checkRecording(byte[] buffer)
    {
      m_bRecording = mySource.machineStatus.isRecording;
    }

    protected override void checkPlaying(byte[] buffer)
    {
      m_bPlaying = mySource.machineStatus.isPlaying;
    }

    protected override void checkDVRPlaying(byte[] buffer)
    {
      // Comes from the video mode, while Playing comes from the machine status, so the two can
      // differ.
      m_bDVRPlaying = ( mySource.videoStatus.VideoMode == VideoMode.playback );
    }

    protected override void checkPaused(byte[] buffer)
    {
      m_bPaused = mySource.machineStatus.isPaused;
    }

    protected override void checkForwarding(byte[] buffer)
    {
      // A zero rate counts as forwarding.
      m_bForwarding = ( mySource.machineStatus.playRate >= 0 );
    }

    protected override void checkDiskFull(byte[] buffer)
    {
      m_bDiskFull = false;
    }

    protected override void getPlayRate(byte[] buffer)
    {
      // The receiver's rate already carries its sign.
      m_s16PlayRate = (short)mySource.machineStatus.playRate;
    }
    #endregion private functions
  }//class JpegHeader 3024M : JpegHeader3016
}
