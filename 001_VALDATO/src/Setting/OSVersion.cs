// Replacement for the viewer's Windows version helper, which this machine lacks. frmBackup
// creates one and calls none of its members.
namespace VALDATO.Setting
{
    public class OSVersion
    {
    }
}
