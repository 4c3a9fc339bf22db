/*
 * Declares one call that fetches a sequence of images from a URI within a timeout, through the
 * given proxy.
 */
using System;
using System.Net;

namespace lordaTor
{
  /// <summary>
  /// 管理下載圖片 interface
  /// </summary>
  public interface IDVRImages
	{
    bool GetImages(Uri SequencePlayUri, int millisecondTimeOutInterval, out SequenceImageData[] ImageDataArray, out string ErrorResponseMessage,WebProxy wp);
  } 
}
