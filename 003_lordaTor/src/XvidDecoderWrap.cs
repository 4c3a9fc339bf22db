/*
 * Wraps one native Xvid decoder, identified by the id that GetXvidDecoder returns at construction
 * and passed to every DecodeMpeg4 call. The array overload of Decode pins both buffers for the
 * native call and frees the pins afterwards; the pointer overload leaves memory handling to the
 * caller. Close or the finalizer releases the decoder, and an id of -1 marks it as released.
 */
using System;
using System.Runtime.InteropServices;

#region  DLL XvidWrap.dll
namespace lordaTor
{
  /// <summary>
  /// 這是使用Xvid來解碼的
  /// 封裝了native library XvidWrap.dll
  /// 共有GetXvidDecoder DecodeMpeg4 DeleteXvidDecoder 三個method
  /// </summary>
  public class XvidDecoderWrap
  {
    //	遠端函數暴露
    [DllImport("XvidWrap.dll")]
    private static extern int GetXvidDecoder();

    [DllImport("XvidWrap.dll")]
    private static extern void DeleteXvidDecoder(int id);

    [DllImport("XvidWrap.dll")]
    private static extern int DecodeMpeg4(int id, IntPtr istream, IntPtr ostream, int istream_size, bool isOnlyDecode);    

    /// <summary>
    /// -1 means no native decoder is held.
    /// </summary>
    private int id = -1;

    #region public functions

    /// <summary>
    /// 建構函式
    /// </summary>
    public XvidDecoderWrap()
    {
      id = GetXvidDecoder();
    }

    /// <summary>
    /// 解碼方法
    /// instream 放入欲解碼的壓縮資料
    /// outstream  放入欲存放解碼後的資料空間；需在外部取得;size為width*height*4
    /// in_size 放入壓縮資料長度
    /// </summary>
    public int Decode(byte[] istream , byte[] ostream, int in_size)
    {
      return Decode( istream, ostream, in_size, 0, true);
    }

    /// <summary>
    /// 解碼方法
    /// offset 在istream上的offset
    /// isForceCopy 是否強迫將解碼資料寫入ostream才傳回,預設是true
    /// </summary>
    public int Decode(byte[] istream , byte[] ostream, int in_size, int offset, bool isForceCopy)
    {
      // Null or empty input returns 0 without calling the native library.
      if( istream == null || istream.Length == 0 )
        return 0;
      GCHandle istreamHandle = GCHandle.Alloc(istream, GCHandleType.Pinned);
      IntPtr istreamPtr = istreamHandle.AddrOfPinnedObject();
      // Moves the pointer forward by offset bytes, so in_size counts from there rather than from
      // the array start.
      istreamPtr = new IntPtr(istreamPtr.ToInt64() + offset);

      GCHandle ostreamHandle = GCHandle.Alloc(ostream, GCHandleType.Pinned);
      IntPtr ostreamPtr = ostreamHandle.AddrOfPinnedObject();
      int returnSize = 0;
      try
      {
        // The native flag is the inverse of isForceCopy.
        returnSize = DecodeMpeg4(id, istreamPtr, ostreamPtr, in_size, !isForceCopy);
      }
      catch( Exception ) 
      {
        // After a failure the decoder is replaced with a new one, and the result stays 0.
        Close();
        id = GetXvidDecoder();
      }
      if( isForceCopy && returnSize > 0 )
        Marshal.Copy(ostreamPtr, ostream, 0, ostream.Length);
      istreamHandle.Free();
      ostreamHandle.Free();

      return returnSize;
    }

    /// <summary>
    /// 解碼方法
    /// instream 放入欲解碼的壓縮資料
    /// outstream  放入欲存放解碼後的資料空間；需在外部取得;size為width*height*4
    /// in_size 放入壓縮資料長度
    /// </summary>
    public int Decode(IntPtr istream , IntPtr ostream, int in_size)
    {
      // Sends the same flag that the array overload sends when isForceCopy is false, and copies
      // nothing back; the caller must keep both buffers valid.
      return DecodeMpeg4(id, istream, ostream, in_size, true);
    }

    /// <summary>
    /// 結構解構函式
    /// </summary>
    ~XvidDecoderWrap()
    {
      // The finalizer releases the handle unless Close already did.
      if( id != -1 )
        DeleteXvidDecoder(id);
    }

    public void Close()
    {
      DeleteXvidDecoder(id);
      // Resetting the id keeps the finalizer from releasing the same decoder again.
      id = -1;
    }
    #endregion public functions
  }
}
#endregion  DLL XvidWrap.dll
