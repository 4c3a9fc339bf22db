namespace ImageViewer
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows one image at its own size, scrolling when it is larger than the screen, under the
    /// title it is given.
    /// </summary>
    public class frmImageShow : System.Windows.Forms.Form
    {
        private System.Windows.Forms.PictureBox picImage;

        public frmImageShow(Image image, string title)
        {
            picImage = new PictureBox();
            picImage.SizeMode = PictureBoxSizeMode.AutoSize;
            picImage.Image = image;

            this.AutoScroll = true;
            this.Controls.Add(picImage);
            this.Text = title;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            Size area = Screen.PrimaryScreen.WorkingArea.Size;
            this.ClientSize = image == null ? new Size(320, 240)
                : new Size(Math.Min(image.Width, area.Width - 40), Math.Min(image.Height, area.Height - 60));
        }
    }
}
