/*
 * Adapts the JpegHeader3016 parsing steps to another byte layout and keeps the base SetData order.
 * Quality runs from Best down to Basic, and sensors and motion share byte 35. Playback, DVR
 * playback and recording each test the whole value of byte 46, so at most one of them is true for
 * a frame. Pause, forwarding, disk full and video loss are fixed false, and status is fixed
 * Normal.
 */
using System.Drawing;
using System.Windows.Forms;


namespace lordaTor
{
  /// <summary>
  /// 支援3010 760B用
  /// </summary>
  public class JpegHeader3014 : JpegHeader3016
  {
    protected override void getQuality(byte[] buffer)
    { //  Image Quality   
      // Reversed scale: 0 gives Best and 3 gives Basic; 4 and above give Invalid.
      switch( buffer[30] )
      {
        case 0 :
          m_Quality = ImageQuality.Best;
          break;
        case 1 :
          m_Quality = ImageQuality.High;
          break;
        case 2 :
          m_Quality = ImageQuality.Standard;
          break;
        case 3 :
          m_Quality = ImageQuality.Basic;
          break;
        default :
          m_Quality = ImageQuality.Invalid;
          break;
      }
    }

    protected override void checkSensorAlarm(byte[] buffer)
    { //  Sensor Alarm    
      // Any of the four low bits counts: 0x04 sets the sensor alarm, while 0x10 alone does not.
      m_bSensorAlarm = ((buffer[35] & 0x0F) > 0);
    }

    protected override void checkMotionAlarm(byte[] buffer)
    { //  Motion Alarm    
      m_bMotionAlarm = ((buffer[35] & 0x10) > 0);
    }

    protected override void checkVideoLossAlarm(byte[] buffer)
    { //  Video Loss Alarm
      // Byte 35 holds the sensors (0x0F) and motion (0x10); this model carries no video loss.
      m_bVideolossAlarm = false;
    }

    protected override void getImageStatus(byte[] buffer)
    { //  Image Status    
      m_ImageStatus = ImageStatus.Normal;
    }

    protected override void checkDVRPlaying(byte[] buffer)
    { 
      if( buffer[46] == 0x03 ) //  0x23: dvr+dvr button, 0x03 dvr button
      {
        m_bDVRPlaying = true;
      }
      else
      {
        m_bDVRPlaying = false;
      }
    }

    protected override void checkPlaying(byte[] buffer)
    { 
      if( buffer[46] == 0x17 )
      {
        m_bPlaying = true;
      }
      else
      {
        m_bPlaying = false;
      }
    }

    protected override void checkRecording(byte[] buffer)
    { 
      if( buffer[46] == 0x01 )
      {
        m_bRecording = true;
      }
      else
      {
        m_bRecording = false;
      }
    }

    protected override void checkPaused(byte[] buffer)
    { //  Paused ?   
      m_bPaused = false;
    }

    protected override void checkForwarding(byte[] buffer)
    { //  Forwarding ?    
      m_bForwarding = false;
    }

    protected override void getPlayRate(byte[] buffer)
    { //  Play Rate    
      // The raw byte, 0 to 255, is never negated, because the base sign flip lives in the
      // overridden getPlayRate.
      m_s16PlayRate = buffer[31];
    }

    protected override void checkDiskFull(byte[] buffer)
    {  //  Disk Full?   
      m_bDiskFull = false;
    }

  }//public class JpegHeader3014 : JpegHeader3016

}
