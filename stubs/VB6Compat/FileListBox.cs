// Stand-in for the VB6 compatibility FileListBox (Microsoft.VisualBasic.Compatibility.VB6),
// which no registry serves for Mono: lists the bare names of the files in Path that match
// Pattern, a list of masks separated by ';'.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.Compatibility.VB6
{
    public class FileListBox : ListBox
    {
        private string path = Directory.GetCurrentDirectory();
        private string pattern = "*.*";

        public string Path
        {
            get { return path; }
            set
            {
                string p = DirListBox.ToLocal(value);
                if (!Directory.Exists(p))
                    throw new DirectoryNotFoundException("Path not found: " + value);
                path = System.IO.Path.GetFullPath(p);
                Fill();
            }
        }

        public string Pattern
        {
            get { return pattern; }
            set { pattern = value; Fill(); }
        }

        public override void Refresh()
        {
            Fill();
            base.Refresh();
        }

        private void Fill()
        {
            List<string> names = new List<string>();
            try
            {
                // Masks match without regard to case, as on the system the masks were written for.
                List<Regex> masks = new List<Regex>();
                foreach (string mask in pattern.Split(';'))
                    if (mask.Trim().Length > 0)
                        masks.Add(new Regex("^" + Regex.Escape(mask.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase));
                foreach (string file in Directory.GetFiles(path))
                {
                    string name = System.IO.Path.GetFileName(file);
                    if (masks.Exists(m => m.IsMatch(name)))
                        names.Add(name);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            names.Sort(StringComparer.OrdinalIgnoreCase);
            BeginUpdate();
            Items.Clear();
            Items.AddRange(names.ToArray());
            EndUpdate();
        }
    }
}
