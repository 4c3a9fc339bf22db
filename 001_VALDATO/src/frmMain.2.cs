using System.Management;
using System.Timers;
using System.Media;
using System.Windows.Forms;
using MelralinSoftwareLibrary;
using TELLALIXControls;

namespace VALDATO
{
    public partial class frmMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Signature for callbacks that put a device's returned value on screen, marshalled onto
        /// the UI thread.
        /// </summary>
        public delegate void UpdateUIInvoker(string strReturnValue);
        /// <summary>
        /// Signature for callbacks run when the device at the given address stops answering.
        /// </summary>
        public delegate void UpdateTimedOutUIInvoker(string strSourceIP);
    }
}
