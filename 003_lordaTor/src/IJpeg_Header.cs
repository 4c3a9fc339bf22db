/*
 * Read-only view of one frame's header: SetData parses an ImageSource into the implementation's
 * fields, and each getter then reports what the last parse stored.
 */
using System;
using System.Windows.Forms;

namespace lordaTor
{
  /// <summary>
  /// IJpeg_Header 的摘要描述。
  /// </summary>
  public interface IJpeg_Header
	{
    /// <summary>
    /// Returns false when the source can't be parsed; the implementations here may then still hold
    /// values from an earlier frame.
    /// </summary>
    bool SetData( ImageSource imageSource );

    bool Valid{get;}

    uint Length{get;}

    DateTime DateAndTime{get;}

    uint SerialNumber{get;}

    string MachineCode
    {
      get;
    }

    ImageQuality Quality
    {
      get;
    }

    bool SensorAlarm
    {
      get;
    }

    bool MotionAlarm
    {
      get;
    }

    bool VideolossAlarm
    {
      get;
    }

    ushort ImageWidth
    {
      get;
    }

    ushort ImageHeight
    {
      get;
    }

    ImageStatus Status
    {
      get;
    }

    bool Recording
    {
      get;
    }

    bool Playing
    {
      get;
    }

    bool DVRPlaying
    {
      get;
    }

    bool Paused
    {
      get;
    }

    bool Forwarding
    {
      get;
    }

    /// <summary>
    /// Signed rate; in JpegHeader3016 a negative value means the frame is not playing forward.
    /// </summary>
    short PlayRate
    {
      get;
    }

    byte[] JPEGHeader
    {
      get;
    }

    // 判斷是否為GIF的檔頭
    bool GifIsPic
    {
      get;
    }

    bool IsDiskFull
    {
      get;
    }

    string TxtInsertion
    {
      get;
    }

    int TxtInsertionIndex
    {
      get;
    }

    byte TextInsertionException
    {
      get;
    }

    byte TextInsertionExceptionIndex
    {
      get;
    }
    
  }
}
