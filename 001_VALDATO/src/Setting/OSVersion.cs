// An empty class of the viewer: frmBackup creates one and calls none of its members.
namespace VALDATO.Setting
{
    public class OSVersion
    {
    }
}
