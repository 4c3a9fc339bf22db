// Stand-in for the VB6 compatibility DriveListBox (Microsoft.VisualBasic.Compatibility.VB6),
// which no registry serves for Mono: a combo box of drives. On this machine the only drive
// is "c:", which stands for the file-system root.
using System;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.Compatibility.VB6
{
    public class DriveListBox : ComboBox
    {
        public DriveListBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Items.Add("c:");
        }

        /// <summary>The selected drive; setting it selects the drive and raises SelectedIndexChanged.</summary>
        public string Drive
        {
            get { return SelectedIndex < 0 ? "c:" : (string)SelectedItem; }
            set
            {
                string drive = value.Substring(0, 2).ToLowerInvariant();
                if (!Items.Contains(drive))
                    Items.Add(drive);
                SelectedItem = drive;
            }
        }
    }
}
