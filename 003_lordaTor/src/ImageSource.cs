/*
 * Carries one frame's bytes together with the optional GOP header, video status and machine status
 * that header parsers read; all four start null.
 */
using System.IO;

namespace lordaTor
{
  /// <summary>
  /// ImageSource 的摘要描述。
  /// </summary>
  public class ImageSource
  {
    public MemoryStream memStream = null;
    public DvrGopHeader dvrHeader = null;
    public VideoStatus videoStatus = null;
    public MachineStatus machineStatus = null;


    public ImageSource()
    {
    }
  }
}
