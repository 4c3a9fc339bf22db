/*
 * Drives the image viewer form through its private fields and handlers by reflection, over a
 * temporary folder holding a recorder capture, a plain JPEG, a three-byte file that is no image
 * and a text file. Capture builds what a saved capture looks like: a 64-byte recorder header from
 * LibraryRulesTests.Header3016, the JPEG after it, and two check bytes at offsets 6 and 7.
 * OpenFolder points the directory box at the folder and fires its double-click; Pump then waits
 * while the form's Running property is true, so the thumbnail load has finished before any assert.
 * Answer closes message boxes from a timer while the modal loop keeps pumping.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ImageViewer;
using Xunit;

namespace Tests
{
    public class ImageViewerTests : IDisposable
    {
        /// <summary>
        /// Whole seconds, so the record time read back can be compared exactly.
        /// </summary>
        private static readonly DateTime RecordTime = new DateTime(2026, 3, 7, 9, 5, 2);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "iv" + Guid.NewGuid().ToString("N"));

        public ImageViewerTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "capture.jpg"), Capture(Jpeg(Color.Blue), RecordTime));
            File.WriteAllBytes(Path.Combine(dir, "plain.jpg"), Jpeg(Color.Red));
            File.WriteAllBytes(Path.Combine(dir, "broken.jpg"), new byte[] { 1, 2, 3 });
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "not listed: the file box shows images only");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static byte[] Jpeg(Color color)
        {
            using (Bitmap bmp = new Bitmap(40, 30))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(color);
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        /// <summary>A file as frmCaptureViewer saves it: the recorder header, then the JPEG.</summary>
        private static byte[] Capture(byte[] jpeg, DateTime time)
        {
            // The header's length field is given the whole file length, header plus JPEG.
            byte[] file = new byte[64 + jpeg.Length];
            LibraryRulesTests.Header3016(file.Length, time, 0, 0, 0).CopyTo(file, 0);
            jpeg.CopyTo(file, 64);
            // Byte 6 has the XOR of header bytes 12 to 19 folded into what Header3016 put there,
            // and byte 7 the XOR of every JPEG byte; for example, bytes 0x01 and 0x03 fold to
            // 0x02. The tampered test flips one bit of byte 6 so this check fails.
            for (int i = 12; i <= 19; i++)
                file[6] ^= file[i];
            for (int i = 64; i < file.Length; i++)
                file[7] ^= file[i];
            return file;
        }

        private static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        private static void Pump(frmImageViewer form)
        {
            PropertyInfo running = typeof(frmImageViewer).GetProperty("Running", BindingFlags.NonPublic | BindingFlags.Instance);
            // The first loop gives the background load up to about 10 seconds (1000 × 10 ms), and
            // the 20 extra passes run messages queued as it finished.
            for (int i = 0; i < 1000 && (bool)running.GetValue(form); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            for (int i = 0; i < 20; i++)
                Application.DoEvents();
        }

        /// <summary>Clicks the button of the next message box, and returns the box's caption.</summary>
        private static string Answer(string button, Action action)
        {
            string text = null;
            // The timer stops before clicking, so a second box later in the same action isn't
            // answered.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms)
                    foreach (Control c in box.Controls)
                        if (!(box is frmImageViewer) && c is Button && c.Text == button)
                        {
                            text = box.Text;
                            timer.Stop();
                            ((Button)c).PerformClick();
                            return;
                        }
            };
            timer.Start();
            action();
            timer.Stop();
            // If no box appears, text stays null.
            return text;
        }

        private frmImageViewer OpenFolder(frmImageViewer form)
        {
            form.Show();
            Get<Microsoft.VisualBasic.Compatibility.VB6.DirListBox>(form, "dirBox").Path = dir;
            // The double-click handler is called directly, as a user's double-click would fire it,
            // to load the folder.
            Call(form, "dirBox_DoubleClick", form, EventArgs.Empty);
            Pump(form);
            return form;
        }

        private static ListViewItem Select(frmImageViewer form, string name)
        {
            ListView list = Get<ListView>(form, "lstImgViewer");
            foreach (ListViewItem item in list.Items)
                item.Selected = item.Text == name;
            Application.DoEvents();
            return list.SelectedItems[0];
        }

        [Fact]
        public void StartShowsTheDiskAndAFolderLoadsThumbnails()
        {
            using (frmImageViewer form = new frmImageViewer())
            {
                // I1: the boxes start at drive "c:", the file-system root here.
                form.Show();
                Assert.Equal("c:", Get<Microsoft.VisualBasic.Compatibility.VB6.DriveListBox>(form, "drvBox").Drive);
                Assert.Equal("/", Get<Microsoft.VisualBasic.Compatibility.VB6.DirListBox>(form, "dirBox").Path);
                Assert.Equal("/", Get<Microsoft.VisualBasic.Compatibility.VB6.FileListBox>(form, "fileBox").Path);
                OpenFolder(form);

                // I2: a load started while one is running leaves each file once.
                Call(form, "BeginAddImageToListView");
                Call(form, "BeginAddImageToListView");
                Pump(form);
                ListView list = Get<ListView>(form, "lstImgViewer");
                ImageList thumbs = Get<ImageList>(form, "imgList");
                Assert.Equal(new[] { "broken.jpg", "capture.jpg", "plain.jpg" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                // Thumbnails are sampled at pixel 47,47: near white for the broken file, blue for
                // the capture (so its JPEG is drawn past the header), and red for the plain file.
                Color Middle(int index) => ((Bitmap)thumbs.Images[list.Items[index].ImageIndex]).GetPixel(47, 47);
                Assert.True(Middle(0).R > 200 && Middle(0).G > 200 && Middle(0).B > 200, "broken: error image");
                Assert.True(Middle(1).B > 200 && Middle(1).R < 60, "capture: its JPEG");
                Assert.True(Middle(2).R > 200 && Middle(2).B < 60, "plain");

                // The handler is called directly rather than through the button.
                Call(form, "btnClear_Click", form, EventArgs.Empty);
                Assert.Empty(list.Items);
            }
        }

        [Fact]
        public void OnlyAnIntactCaptureReadsWithItsRecordTime()
        {
            using (frmImageViewer form = new frmImageViewer())
            {
                byte[] tampered = Capture(Jpeg(Color.Blue), RecordTime);
                // Flipping one bit of byte 6 breaks the check, so the file must give no image at
                // all rather than read as a plain JPEG.
                tampered[6] ^= 1;
                File.WriteAllBytes(Path.Combine(dir, "tampered.jpg"), tampered);
                foreach (var c in new[] {
                    new { File = "capture.jpg", Read = true, Capture = true },
                    new { File = "plain.jpg", Read = true, Capture = false },
                    new { File = "tampered.jpg", Read = false, Capture = false },
                    new { File = "broken.jpg", Read = false, Capture = false },
                    new { File = "missing.jpg", Read = false, Capture = false } })
                {
                    // GetImageFromFile fills two out parameters that are read back from args after
                    // Invoke: whether the file is a capture, and its record time, which is
                    // DateTime.MinValue otherwise.
                    object[] args = { Path.Combine(dir, c.File), null, null };
                    Image image = (Image)Call(form, "GetImageFromFile", args);
                    Assert.True(c.Read == (image != null), c.File);
                    Assert.True(c.Capture == (bool)args[1], c.File);
                    Assert.Equal(c.Capture ? RecordTime : DateTime.MinValue, (DateTime)args[2]);
                    if (c.Read)
                        Assert.Equal(new Size(40, 30), image.Size);
                }
            }
        }

        [Fact]
        public void PrintWithoutAPrinterReportsAndThePageShowsTheCapture()
        {
            using (frmImageViewer form = OpenFolder(new frmImageViewer()))
            {
                Select(form, "capture.jpg");
                // No printer, even where the machine has a default one: Print() then throws.
                Get<PrintDocument>(form, "printDoc").PrinterSettings.PrinterName = "";
                string text = Answer("OK", () => Call(form, "btnPrint_Click", form, EventArgs.Empty));
                // The error box's caption is the ErrorWord resource.
                Assert.Equal(new ResReader().ErrorWord, text);

                // The page the printer would get: two lines of text, then the capture.
                using (Bitmap page = new Bitmap(300, 300))
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    // Drawing starts at the 10,10 margin on a 300×300 page.
                    PrintPageEventArgs e = new PrintPageEventArgs(g, new Rectangle(10, 10, 280, 280), new Rectangle(0, 0, 300, 300), null);
                    Call(form, "printDoc_PrintPage", form, e);
                    // The image is expected to start three Arial 10 line heights below the top
                    // margin, so the pixel 15 px into it must be the capture's blue and the pixel
                    // 3 px above it still white.
                    int top = 10 + (int)(3 * new Font("Arial", 10).GetHeight(g));
                    Color c = page.GetPixel(30, top + 15);
                    Assert.True(c.B > 200 && c.R < 60, c.ToString());
                    Assert.Equal(Color.White.ToArgb(), page.GetPixel(30, top - 3).ToArgb());
                }
            }
        }

        [Fact]
        public void DeleteRemovesTheSelectedFileAfterConfirmation()
        {
            using (frmImageViewer form = OpenFolder(new frmImageViewer()))
            {
                Select(form, "plain.jpg");
                // Cancel on the confirmation leaves the file in place.
                Answer("Cancel", () => Call(form, "btnDelete_Click", form, EventArgs.Empty));
                Assert.True(File.Exists(Path.Combine(dir, "plain.jpg")));

                // OK deletes the file; the box asked has the AlarmWord caption, and both the list
                // view and the file box drop to two files.
                Assert.Equal(new ResReader().AlarmWord, Answer("OK", () => Call(form, "btnDelete_Click", form, EventArgs.Empty)));
                Assert.False(File.Exists(Path.Combine(dir, "plain.jpg")));
                Assert.Equal(2, Get<ListView>(form, "lstImgViewer").Items.Count);
                Assert.Equal(2, Get<Microsoft.VisualBasic.Compatibility.VB6.FileListBox>(form, "fileBox").Items.Count);
            }
        }
    }
}
