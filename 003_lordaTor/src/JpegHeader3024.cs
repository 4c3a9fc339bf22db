/*
 * Adapts the JpegHeader3016 steps to a layout with these traits. Quality runs from Best down to
 * Basic, and sensors and motion share byte 35. Video loss comes from byte 40, recording from byte
 * 34 and the playback states from byte 47. Status is fixed Normal and play rate fixed 1. Text
 * insertion is searched for in the JPEG APP0 and APP1 segments.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace lordaTor
{
  /// <summary>
  /// 支援4100 4124 8004 8024 DVR用
  /// </summary>
  public class JpegHeader3024 : JpegHeader3016
  {
    #region private functions
    protected override void getQuality(byte[] buffer)
    { //  Image Quality   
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
      m_bSensorAlarm = ((buffer[35] & 0x0F) > 0);
    }

    protected override void checkMotionAlarm(byte[] buffer)
    { //  Motion Alarm    
      m_bMotionAlarm = ((buffer[35] & 0x10) > 0);
    }

    protected override void checkVideoLossAlarm(byte[] buffer)
    { //  Video Loss Alarm
      // A zero at byte 40 means video loss; any non-zero value means video is present.
      if( buffer[40] > 0 )
      {
        m_bVideolossAlarm = false;
      }
      else
      {
        m_bVideolossAlarm = true;
      }
    }

    protected override void getImageStatus(byte[] buffer)
    { //  Image Status    
      m_ImageStatus = ImageStatus.Normal;
    }

    protected override void checkDVRPlaying(byte[] buffer)
    { 
      // A byte 47 of 0x01 or 0x02 sets both DVR playing and playing; 0x03 sets paused instead.
      if( (buffer[47] == 0x02) || (buffer[47] == 0x01)  ) 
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
      if( (buffer[47] == 0x02) || (buffer[47] == 0x01) ) 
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
      m_bRecording = (((buffer[34] & 0x02) > 0) );      
    }

    protected override void checkPaused(byte[] buffer)
    { //  Paused ?   
      if( buffer[47] == 0x03 )
      {
        m_bPaused = true;
      }
      else
      {
        m_bPaused = false;
      }
    }

    protected override void checkForwarding(byte[] buffer)
    { //  Forwarding ?    
      m_bForwarding = false;
    }

    protected override void getPlayRate(byte[] buffer)
    { //  Play Rate    
      // Fixed at 1 and never negated, because the base sign flip belongs to the overridden method.
      m_s16PlayRate = 1;
    }

    protected override void checkDiskFull(byte[] buffer)
    {  //  Disk Full?   
      m_bDiskFull = false;
    }

    protected override void getTextInsertion(byte[] buffer)
    {// text insertion
      // Walks JPEG segments from offset 2, just after FF D8, while each marker is FF E0 or FF E1.
      // Each step adds 2 to reach the big-endian length, then adds that length, which counts its
      // own two bytes. For example, a marker at 2 with length 00 10 moves i to 4 + 16 = 20.
      for(int i = 2; (buffer.Length-1) > (i + 1) && (buffer[i+1]==0xE0 || buffer[i+1]==0xE1) && buffer[i]==0xFF; i += 2, i += buffer[i+1] + buffer[i]*256)
      {
        if( (i + 5) >= buffer.Length )
          break;
        if( buffer[i+4] == 'J' && buffer[i+5] == 'H' )
        {
          // Skips the marker, the length and four more bytes to reach a type byte, which must be 1
          // or 17; the ID sits at +2 and the text at +8.
          i += 8;
          char[] cpText = new char[100];
          string strID = "";
          string strText = "";
          if( (i + 8) < buffer.Length && (buffer[i]==1 || buffer[i]==17) )
          {
            if(buffer[i+8]!=0x00)
            {
              strID = buffer[i+2].ToString();
              i += 8;
              int j=0;
              // Reads up to 99 bytes, stopping at a zero byte or the buffer end. It maps 0x80 to
              // the euro sign and other bytes straight to chars. The trailing newline is written
              // at index j, so it is left out of the string.
              while(i < buffer.Length && buffer[i]!=0)
              {
                if(j >= 99)
                  break;
                if(buffer[i]!=0x80)
                {
                  cpText[j++] = (char)buffer[i++];
                }
                else
                {
                  cpText[j++] = '€';
                  i++;
                }
              }
              cpText[j]='\n';
              strText = new string( cpText, 0, j);
            }
          }
          // A found segment of another type, or one with no text, yields a single space; with no
          // JH segment at all, m_TextInsertion keeps its previous value.
          m_TextInsertion = strID + " " + strText;
          break;
        }
      }
    }

    protected override void getTextInsertionIndex(byte[] buffer)
    { //  Text Insertion Index    
      // Read from bytes 20 and 21, the low 16 bits of what the base reads as the serial number.
      m_TextInsertionIndex = (buffer[20] + ( buffer[21] << 8 ) );
    }

    protected override void getTextInsertionException(byte[] buffer)
    { //  Text Insertion Exception    
      m_TextInsertionException = buffer[49];
      m_TextInsertionExceptionIndex = buffer[50];
    }

    #endregion private functions
  }//public class JpegHeader3024 : JpegHeader3016
}
