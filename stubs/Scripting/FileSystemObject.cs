// Replacement for the Windows Scripting runtime's FileSystemObject, which this machine lacks:
// the drive of a path (here the mount point that holds it) and that drive's free space.
// Only the members that frmBackup calls.
using System;
using System.IO;

namespace Scripting
{
    public interface FileSystemObject
    {
        string GetDriveName(string Path);

        Drive GetDrive(string DriveSpec);
    }

    public interface Drive
    {
        /// <summary>Free bytes for the current user, as a double in an object, like the COM variant.</summary>
        object AvailableSpace { get; }
    }

    public class FileSystemObjectClass : FileSystemObject
    {
        public string GetDriveName(string Path)
        {
            string full = System.IO.Path.GetFullPath(Path);
            string name = "";
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                string root = d.RootDirectory.FullName;
                bool holds = full.StartsWith(root, StringComparison.Ordinal) &&
                    (full.Length == root.Length || root.EndsWith("/") || root.EndsWith("\\") ||
                     full[root.Length] == System.IO.Path.DirectorySeparatorChar);
                if (holds && root.Length > name.Length)
                {
                    name = root;
                }
            }
            return name;
        }

        public Drive GetDrive(string DriveSpec)
        {
            return new DriveClass(new DriveInfo(DriveSpec));
        }

        private class DriveClass : Drive
        {
            private readonly DriveInfo info;

            public DriveClass(DriveInfo info)
            {
                this.info = info;
            }

            public object AvailableSpace
            {
                get { return (double)info.AvailableFreeSpace; }
            }
        }
    }
}
