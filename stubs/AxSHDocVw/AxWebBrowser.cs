// Stand-in for the browser control AxSHDocVw.AxWebBrowser (an ActiveX wrapper this machine
// lacks): a plain control that takes the address it is sent to and opens no connection.
using System.Windows.Forms;

namespace AxSHDocVw
{
    public class AxWebBrowser : Control
    {
        private string location = "";

        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            location = URL;
        }
    }
}
