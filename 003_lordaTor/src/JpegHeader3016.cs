/*
 * Parses a fixed 64-byte frame header at the start of an ImageSource stream into the fields that
 * the IJpeg_Header getters return. SetData rejects data that is too short or not recognised, then
 * calls one protected virtual step per field in a fixed order. Subclasses for other layouts
 * override single steps and inherit the rest. Multi-byte numbers are read little-endian, and the
 * recording, playback, pause, forwarding and disk-full flags all come from byte 53.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;


namespace lordaTor
{
	/// <summary>
	/// 支援3016用
	/// </summary>
	public partial class JpegHeader3016 : IJpeg_Header
	{
    protected bool bImageValid;
    protected uint u32ImageSize;
    protected DateTime m_DateTime;
    protected uint m_u32SerialNumber;
    protected string m_strMachineCode;
    protected ImageQuality m_Quality;
    protected bool m_bSensorAlarm; 
    protected bool m_bMotionAlarm;
    protected bool m_bVideolossAlarm; 
    protected ushort m_u16ImageWidth; 
    protected ushort m_u16ImageHeight; 
    protected ImageStatus m_ImageStatus;
    protected bool m_bRecording; 
    protected bool m_bPlaying; 
    protected bool m_bDVRPlaying; 
    protected bool m_bPaused; 
    protected bool m_bDiskFull;
    protected bool m_bForwarding; 
    protected short m_s16PlayRate; 
    protected byte[] m_JPEGHeaderArray;
    protected byte VdoLoss = 0;
    protected bool m_bGifIsPic;
    protected string m_TextInsertion = "";
    protected int m_TextInsertionIndex;
    protected byte m_TextInsertionException = 0;
    protected byte m_TextInsertionExceptionIndex = 0;

    /// <summary>
    /// Starts every value in an invalid or empty state; m_DateTime stays at default(DateTime) until
    /// a frame is parsed.
    /// </summary>
    public JpegHeader3016()
		{
			bImageValid = false;
			u32ImageSize = 0;
			m_u32SerialNumber = 0;
			m_strMachineCode = "";
			m_Quality = ImageQuality.Invalid;

			m_bSensorAlarm = false;
			m_bMotionAlarm = false;
			m_bVideolossAlarm = false;
			m_u16ImageWidth = 0;
			m_u16ImageHeight = 0;
			m_ImageStatus = ImageStatus.Invalid;
			m_bRecording = false;
			m_bPlaying = false;
			m_bDVRPlaying = false;
			m_bPaused = false; 
			m_bForwarding = false;
			m_bDiskFull = false;
			m_s16PlayRate = 0;

      // Allocated once and refilled by each SetData, so the array handed out by JPEGHeader changes
      // when the next frame is parsed.
      m_JPEGHeaderArray = new byte[64];



		}

    /// <summary>
    /// 依照資料流填入JPEG的資訊
    /// </summary>
		public virtual bool SetData(ImageSource imageSource)
		{
      MemoryStream stream = imageSource.memStream;

			if( stream == null )
			{
				return false;
			}
      // illegal image size (length of stream less than 64 bytes)
      if (stream.Length < 64)
      {
        return false;
      }

      // The steps read indexes up to 55 and setJPEGHeader copies 64 bytes, so the length check
      // above keeps every fixed index in range.
      byte[] buffer = stream.ToArray();

      // On a failed check the method returns before any other field changes, so the getters still
      // describe the previous frame.
      if( checkValid(buffer) == false )
      {
        return false;
      }
      getImageLength( buffer );
      getDateTime(buffer);
      getSerialNumber(buffer);
      getMachineCode(buffer);
      getQuality( buffer);
      checkSensorAlarm(buffer);
      checkMotionAlarm(buffer);
      checkVideoLossAlarm(buffer);
      getImageWidth(buffer);
      getImageHeight(buffer);
      getImageStatus(buffer);
      checkRecording(buffer);
      checkPlaying(buffer);
      checkDVRPlaying(buffer);
      checkPaused(buffer);
      // checkForwarding must run before getPlayRate, which negates the rate based on
      // m_bForwarding.
      checkForwarding(buffer);
      checkGifIsPic( buffer);
      checkDiskFull( buffer);
      getPlayRate( buffer);
      setJPEGHeader( buffer);
      getTextInsertion( buffer );
      getTextInsertionIndex( buffer );
      getTextInsertionException( buffer );
      
			return true;
		} // public bool SetData()

    protected virtual bool checkValid(byte[] buffer)
    {
      // Accepts a JPEG start-of-image marker FF D8, or failing that the ASCII "GIF" signature; any
      // other first bytes return false.
      if( ( buffer[0] != 0xFF ) || ( buffer[1] != 0xD8 ) )
      {
        // 判斷是否為GIF的檔頭
        if( buffer[0] != 0x47 || buffer[1] != 0x49 || buffer[2] != 0x46 )	
        {
          return false;
        }
      }
      
      bImageValid = true;
      return true;
    }

    protected virtual void getImageLength( byte[] buffer )
    {   //  Image Size  
      // Little-endian 32-bit size from bytes 8 to 11: 10 27 00 00 gives 0x2710 = 10000.
      u32ImageSize = (uint)buffer[8];					// 4 bytes Size
      u32ImageSize += ((uint)buffer[9] << 8);
      u32ImageSize += ((uint)buffer[10] << 16);
      u32ImageSize += ((uint)buffer[11] << 24);
    }

    protected virtual void getDateTime(byte[] buffer)
    { //  Record Time: year (2 bytes), day, month, minute, hour, spare, second
      try
      {
        // Bytes 15 and 14 are passed as month then day, and 17 and 16 as hour then minute. A
        // component out of range, such as month 13 or day 0, makes the constructor throw, and the
        // result falls back to MinValue.
        m_DateTime = new DateTime(buffer[12] + (buffer[13] << 8), buffer[15], buffer[14],
          buffer[17], buffer[16], buffer[19]);
      }
      catch (ArgumentOutOfRangeException)
      {
        m_DateTime = DateTime.MinValue;
      }
    }

    protected virtual void getSerialNumber(byte[] buffer)
    { //  Serial Number   
      // Little-endian, bytes 20 to 23.
      m_u32SerialNumber = (uint)buffer[20];					// 4 bytes Size
      m_u32SerialNumber += ((uint)buffer[21] << 8);
      m_u32SerialNumber += ((uint)buffer[22] << 16);
      m_u32SerialNumber += ((uint)buffer[23] << 24);
    }

    protected virtual void getMachineCode(byte[] buffer)
    { //  Machine Code    
      // Builds a 16-bit value from bytes 28 and 29, prints it in hex left-aligned in four places,
      // then trims the padding: 0x16, 0x30 gives 0x3016, printed "3016", while 0x0A, 0x00 gives
      // "A".
      m_strMachineCode = string.Format("{0,-4:X}", (UInt16)(buffer[28] + ((UInt16)buffer[29] << 8) )).Trim();

    }

    protected virtual void getQuality( byte[] buffer)
    { //  Image Quality   
      // Ascending scale: 0 is Basic up to 3 Best; any other value is Invalid.
      switch( buffer[30] )
      {
        case 0 :
          m_Quality = ImageQuality.Basic;
          break;
        case 1 :
          m_Quality = ImageQuality.Standard;
          break;
        case 2 :
          m_Quality = ImageQuality.High;
          break;
        case 3 :
          m_Quality = ImageQuality.Best;
          break;
        default :
          m_Quality = ImageQuality.Invalid;
          break;
      }
    }

    protected virtual void checkSensorAlarm(byte[] buffer)
    { //  Sensor Alarm    
      // Byte 35 is a bit set: 0x01 sensor, 0x02 motion, 0x08 video loss; bit 0x04 is not read
      // here.
      m_bSensorAlarm = ((buffer[35] & 0x01) > 0);
    }

    protected virtual void checkMotionAlarm(byte[] buffer)
    { //  Motion Alarm    
      m_bMotionAlarm = ((buffer[35] & 0x02) > 0);
    }

    protected virtual void checkVideoLossAlarm(byte[] buffer)
    { //  Video Loss Alarm
      m_bVideolossAlarm = ((buffer[35] & 0x08) > 0);
    }

    protected virtual void getImageWidth(byte[] buffer)
    { //  Image Width 
      // Width comes from bytes 36 and 37 and height from 38 and 39, both little-endian.
      m_u16ImageWidth = (ushort)( buffer[36] + 
        ((ushort)buffer[37] << 8) );
    }

    protected virtual void getImageHeight(byte[] buffer)
    { //  Image Height    
      m_u16ImageHeight = (ushort)( buffer[38] + 
        ((ushort)buffer[39] << 8) );
    }

    protected virtual void getImageStatus(byte[] buffer)
    { //  Image Status    
      // Values 0 to 5 map in order from Normal to Denied; 6 and above give Invalid.
      switch( buffer[52] )
      {
        case 0 :
          m_ImageStatus = ImageStatus.Normal;
          break;
        case 1 :
          m_ImageStatus = ImageStatus.None;
          break;
        case 2 :
          m_ImageStatus = ImageStatus.Bad;
          break;
        case 3 :
          m_ImageStatus = ImageStatus.EOF;
          break;
        case 4 :
          m_ImageStatus = ImageStatus.TOP;
          break;
        case 5 :
          m_ImageStatus = ImageStatus.Denied;
          break;
        default :
          m_ImageStatus = ImageStatus.Invalid;
          break;
      }
    }

    protected virtual void checkRecording(byte[] buffer)
    { //  Recording ?  
      // Byte 53 bits: 0x01 recording, 0x02 playing, 0x04 paused, 0x08 set means not forwarding,
      // 0x10 disk full.
      m_bRecording = ((buffer[53] & 0x01) > 0);
    }

    protected virtual void checkDVRPlaying(byte[] buffer)
    { //  dvr Playing ?    
      m_bDVRPlaying = ((buffer[53] & 0x02) > 0);
    }

    protected virtual void checkPlaying(byte[] buffer)
    { //  Playing ?    
      // Uses the same 0x02 bit as checkDVRPlaying, so with these steps Playing and DVRPlaying
      // always match.
      m_bPlaying = ((buffer[53] & 0x02) > 0);
    }

    protected virtual void checkPaused(byte[] buffer)
    { //  Paused ?   
      m_bPaused = ((buffer[53] & 0x04) > 0);	
    }

    protected virtual void checkForwarding(byte[] buffer)
    { //  Forwarding ?    
      // Inverted test: forwarding is true when bit 0x08 is clear.
      m_bForwarding = ((buffer[53] & 0x08) == 0);		
    }

    protected virtual void getPlayRate(byte[] buffer)
    { //  Play Rate    
      // Bytes 54 and 55 are read little-endian and wrapped into a signed short, so a high byte of
      // 0x80 or more is already negative. Example: 02 00, with bit 0x08 of byte 53 set, gives
      // forwarding false and a rate of -2.
      m_s16PlayRate = (short)( buffer[54] + 
        ((short)buffer[55] << 8) );
      if( !m_bForwarding )
      {
        m_s16PlayRate = (short)-m_s16PlayRate;
      }
    }

    protected virtual void setJPEGHeader(byte[] buffer)
    { //  JPEG Header Array  
      // Copies the first 64 bytes into the existing array rather than replacing it.
      System.Array.Copy( buffer, m_JPEGHeaderArray, m_JPEGHeaderArray.Length);
    }

    protected virtual void checkGifIsPic(byte[] buffer)
    {// check Gif Is Pic    
      // Uses the same signature test as the GIF branch of checkValid, so a JPEG gives false.
      if( buffer[0] == 0x47 && buffer[1] == 0x49 && buffer[2] == 0x46 )	// 判斷是否為GIF的檔頭
      {
        m_bGifIsPic = true;
      }
      else
      {
        m_bGifIsPic = false;
      }
    }

    protected virtual void checkDiskFull(byte[] buffer)
    {  //  Disk Full?   
      m_bDiskFull = ((buffer[53] & 0x10) > 0);
    }

    protected virtual void getTextInsertion(byte[] buffer)
    {// text insertion
      // This layout carries no text insertion, so each parse resets these values to empty and
      // zero.
      m_TextInsertion = "";      
    }

    protected virtual void getTextInsertionIndex(byte[] buffer)
    { //  Text Insertion Index    
      m_TextInsertionIndex = 0;
    }

    protected virtual void getTextInsertionException(byte[] buffer)
    { //  Text Insertion Exception    
      m_TextInsertionException = 0;
      m_TextInsertionExceptionIndex = 0;
    }

    public bool Valid
    {
      get{ return bImageValid; }
    }

    public uint Length
    {
      get{ return u32ImageSize; }
    }

    public DateTime DateAndTime
    {
      get{ return m_DateTime; }
    }

    public uint SerialNumber
    {
      get{ return m_u32SerialNumber; }
    }

    public string MachineCode
    {
      get{ return m_strMachineCode; }
    }

    public ImageQuality Quality
    {
      get{ return m_Quality; }
    }

    public bool SensorAlarm
    {
      get{ return m_bSensorAlarm; }
    }

    public bool MotionAlarm
    {
      get{ return m_bMotionAlarm; }
    }

    public bool VideolossAlarm
    {
      get{ return m_bVideolossAlarm; }
    }

    public ushort ImageWidth
    {
      get{ return m_u16ImageWidth; }
    }

    public ushort ImageHeight
    {
      get{ return m_u16ImageHeight; }
    }

    public ImageStatus Status
    {
      get{ return m_ImageStatus; }
    }

    public bool Recording
    {
      get{ return m_bRecording; }
    }

    public bool Playing
    {
      get{ return m_bPlaying; }
    }

    public bool DVRPlaying
    {
      get{ return m_bDVRPlaying; }
    }

    public bool Paused
    {
      get{ return m_bPaused; }
    }

    public bool Forwarding
    {
      get{ return m_bForwarding; }
    }

    public short PlayRate
    {
      get{ return m_s16PlayRate; }
    }

    public byte[] JPEGHeader
    {
      // Returns the shared array itself, not a copy.
      get{ return m_JPEGHeaderArray; }
    }

    public bool GifIsPic
    {
      get{ return m_bGifIsPic; }
    }

    public bool IsDiskFull
    {
      get{ return m_bDiskFull; }
    }

    public string TxtInsertion
    {
      get{ return m_TextInsertion; }
    }

    public int TxtInsertionIndex
    {
      get{ return m_TextInsertionIndex; }
    }

    public byte TextInsertionException
    {
      get{ return m_TextInsertionException; }
    }

    public byte TextInsertionExceptionIndex
    {
      get{ return m_TextInsertionExceptionIndex; }
    }

  }//public class JpegHeader3016 

}
