// Stand-in for the VB6 compatibility DirListBox (Microsoft.VisualBasic.Compatibility.VB6),
// which no registry serves for Mono: lists the current folder's parents and its subfolders;
// a double-click on a folder enters it before the DoubleClick event is raised, or reads the
// list again when the folder is gone. A drive letter such as "c:" stands for the file-system
// root.
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.Compatibility.VB6
{
    public class DirListBox : ListBox
    {
        private string path = Directory.GetCurrentDirectory();

        private class Entry
        {
            public string FullPath, Text;
            public override string ToString() { return Text; }
        }

        public DirListBox()
        {
            Fill();
        }

        /// <summary>The current folder; a bare drive letter means the file-system root.</summary>
        public string Path
        {
            get { return path; }
            set
            {
                string p = ToLocal(value);
                if (!Directory.Exists(p))
                    throw new DirectoryNotFoundException("Path not found: " + value);
                path = System.IO.Path.GetFullPath(p);
                Fill();
            }
        }

        internal static string ToLocal(string value)
        {
            if (value.Length >= 2 && value[1] == ':' && char.IsLetter(value[0]))
                value = System.IO.Path.DirectorySeparatorChar + value.Substring(2).TrimStart('\\', '/');
            return value;
        }

        public override void Refresh()
        {
            Fill();
            base.Refresh();
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            Entry entry = SelectedItem as Entry;
            if (entry != null && entry.FullPath != path)
            {
                // a folder deleted since the list was read: the list is read again, the folder stays
                if (Directory.Exists(entry.FullPath))
                    Path = entry.FullPath;
                else
                    Fill();
            }
            base.OnDoubleClick(e);
        }

        private void Fill()
        {
            BeginUpdate();
            Items.Clear();
            string root = System.IO.Path.GetPathRoot(path);
            string[] parts = path.Substring(root.Length).Split(new char[] { System.IO.Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            string current = root;
            Items.Add(new Entry { FullPath = root, Text = root });
            for (int i = 0; i < parts.Length; i++)
            {
                current = System.IO.Path.Combine(current, parts[i]);
                Items.Add(new Entry { FullPath = current, Text = new string(' ', 2 * (i + 1)) + parts[i] });
            }
            SelectedIndex = Items.Count - 1;
            try
            {
                string[] dirs = Directory.GetDirectories(path);
                Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
                foreach (string dir in dirs)
                    Items.Add(new Entry { FullPath = dir, Text = new string(' ', 2 * (parts.Length + 1)) + System.IO.Path.GetFileName(dir) });
            }
            catch (UnauthorizedAccessException)
            {
            }
            EndUpdate();
        }
    }
}
