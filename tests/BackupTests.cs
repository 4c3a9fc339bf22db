using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AviFile;
using lordaTor;
using VALDATO;
using VALDATO.Class;
using Xunit;

namespace Tests
{
    /// <summary>
    /// frmBackup as the toolbar opens it: a DvrWork3016 logged in to the stand-in, month-first
    /// dates, no proxy and the recorder's channel titles.
    /// </summary>
    public sealed class BackupTests : IDisposable
    {
        private readonly StandIn dvr = StandIn.Start("2234");
        /// <summary>
        /// A GUID-named folder, so files from another test or an earlier run don't show up in
        /// Files().
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "backup" + Guid.NewGuid().ToString("N"));
        private readonly frmBackup form;

        public BackupTests()
        {
            Directory.CreateDirectory(folder);
            DvrWork3016 work = new DvrWork3016();
            work.StartWork(StandIn.Host, dvr.Port, null, "");
            Assert.True(work.DoLogin("admin", "admin"));
            // DoGetInfo reports through its callback; waiting on it keeps the form from being
            // built before ChannelTitles is filled.
            ManualResetEvent info = new ManualResetEvent(false);
            work.DoGetInfo(r => info.Set());
            Assert.True(info.WaitOne(10000));
            form = new frmBackup(work, 0, null, work.ChannelTitles);
            form.Show();
            // One pump lets messages queued by Show run before the test starts clicking.
            Application.DoEvents();
        }

        public void Dispose()
        {
            // Answer is given Yes so that any confirmation Close raises doesn't block the test;
            // the form closes before the recorder stops and the folder is deleted, since it may
            // still be using both.
            Answer(form.Close, DialogResult.Yes);
            dvr.Dispose();
            Directory.Delete(folder, true);
        }

        private T Get<T>(string field)
        {
            // Controls are private fields of frmBackup, read by name; a renamed field makes
            // GetField return null, and this line then throws NullReferenceException.
            return (T)typeof(frmBackup).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Types into the box's text, as a user does; its Value is left as it was.
        /// </summary>
        private void Type(string box, string text)
        {
            // The editable text of a NumericUpDown lives in a child TextBox; setting it leaves
            // Value alone until the control validates the text, which lets a test hand the form an
            // out-of-range number as a user would.
            foreach (Control edit in Get<NumericUpDown>(box).Controls)
            {
                if (edit is TextBox)
                {
                    edit.Text = text;
                }
            }
        }

        private void Click(string button)
        {
            // PerformClick does nothing when the button can't be selected, for example when it is
            // disabled, so a wrong enable state shows up as a later assert failing rather than
            // here.
            Get<Button>(button).PerformClick();
        }

        private static void WaitFor(Func<bool> done)
        {
            // The 30-second ceiling turns a hung wait into a failed assert; DoEvents each round
            // lets the form update the texts that done() reads, and the 20 ms sleep keeps the loop
            // from spinning.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Runs the action and answers the message box it shows; returns the box's text.
        /// </summary>
        private static string Answer(Action action, DialogResult answer = DialogResult.OK)
        {
            string text = null;
            // A WinForms timer ticks on this thread's message loop, which the message box's modal
            // loop keeps pumping while action() is blocked, so the tick can find and close the
            // box.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms)
                {
                    // MessageBoxForm and msgbox_text are private names of the Windows Forms
                    // implementation these tests run on; setting DialogResult closes the box with
                    // that answer.
                    if (box.GetType().Name == "MessageBoxForm")
                    {
                        text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                        box.DialogResult = answer;
                        break;
                    }
                }
            };
            timer.Start();
            action();
            // If action() shows no box, text stays null; a box shown after this point is not
            // answered.
            timer.Dispose();
            return text;
        }

        /// <summary>
        /// The tab's channel plays back from two minutes ago.
        /// </summary>
        private void Play(int tab, string channels, string time, string startPlay)
        {
            // Tab 0 is the AVI page and tab 2 the JPEG page; channel index 1 is the one whose
            // files the tests later find named CH02_.
            Get<TabControl>("tabBackup").SelectedIndex = tab;
            Get<ComboBox>(channels).SelectedIndex = 1;
            // Two minutes back gives the recorder footage after the chosen start.
            Get<DateTimePicker>(time).Value = DateTime.Now.AddMinutes(-2);
            Click(startPlay);
            // Each page has its own status bar, so the AVI page reports in statusBarPanel1 and the
            // JPEG page in statusBarPanel5.
            Assert.Equal("Playing", (tab == 0 ? Get<StatusBarPanel>("statusBarPanel1") : Get<StatusBarPanel>("statusBarPanel5")).Text);
        }

        private string[] Files(string pattern)
        {
            string[] files = Directory.GetFiles(folder, pattern);
            // Directory.GetFiles gives no set order, so sorting makes index 0 the alphabetically
            // first name.
            Array.Sort(files);
            return files;
        }

        [Fact]
        public void AviBackupWritesTheFramesAtTheRateAndGoesOnInANewFile()
        {
            Get<TextBox>("txtAviPath").Text = folder;
            // At 5 fps with a 10-frame limit, the tenth frame closes the first file and the status
            // bar names the next one, which the test then stops soon after.
            Get<NumericUpDown>("numFrameRate").Value = 5;
            Get<NumericUpDown>("numMaxFrame").Value = 10;
            // Frame size index 2 is the one the asserts read back as 320×240.
            Get<ComboBox>("cboFrameSize").SelectedIndex = 2;
            Play(0, "cboSelChannel", "dtPicker2", "butStartPlay");
            Click("butStartBackup");
            WaitFor(() => Get<StatusBar>("statusBar1").Panels[0].Text.StartsWith("Frame limit reached, new file CH02_"));
            Click("butStopBackup");
            Application.DoEvents();

            // The first file holds exactly the frame limit, and the second holds whatever arrived
            // before the stop; panel 2 totals both, so 10 plus 3 frames reads "Total frames: 13".
            AviManager avi = new AviManager(Files("*.avi")[0], true);
            VideoStream stream = avi.GetVideoStream();
            Assert.Equal(10, stream.CountFrames);
            Assert.Equal(5.0, stream.FrameRate);
            Assert.Equal(new Size(320, 240), stream.GetBitmap(9).Size);
            avi.Close();
            Assert.Equal("Stopped", Get<StatusBar>("statusBar1").Panels[0].Text);
            Assert.Equal("Total frames: " + (10 + new AviManager(Files("*.avi")[1], true).GetVideoStream().CountFrames), Get<StatusBar>("statusBar1").Panels[2].Text);
        }

        [Fact]
        public void AviBackupStartsANewFileAtTheSizeLimit()
        {
            Get<TextBox>("txtAviPath").Text = folder;
            Get<NumericUpDown>("numFrameRate").Value = 10;
            // Frame size 4 at 10 fps is meant to reach the size limit within the 30-second wait;
            // the first file is expected to end between 1 MiB and 1 MiB plus 100 KiB.
            Get<ComboBox>("cboFrameSize").SelectedIndex = 4;
            Play(0, "cboSelChannel", "dtPicker2", "butStartPlay");
            Click("butStartBackup");
            WaitFor(() => Get<StatusBar>("statusBar1").Panels[0].Text.StartsWith("Size limit reached, new file"));
            Click("butStopBackup");
            long size = new FileInfo(Files("*.avi")[0]).Length;
            Assert.InRange(size, 1024 * 1024, 1024 * 1024 + 100 * 1024);
            // Reaching the limit opens a second file rather than stopping the backup.
            Assert.Equal(2, Files("*.avi").Length);
        }

        [Fact]
        public void EditWritesTheFramesAtTheNewRate()
        {
            string source = Path.Combine(folder, "clip.avi");
            AviManager avi = new AviManager(source, false);
            using (Bitmap frame = new Bitmap(32, 24))
            {
                // AddVideoStream writes the first frame itself, so with two AddFrame calls the
                // clip holds three frames at 5 fps.
                VideoStream written = avi.AddVideoStream(true, 5, frame);
                written.AddFrame(frame);
                written.AddFrame(frame);
            }
            avi.Close();

            Get<TabControl>("tabBackup").SelectedIndex = 1;
            Get<TextBox>("txtEditAviFile").Text = source;
            Click("btnOpenEditFile");
            Assert.Equal("3", Get<Label>("lblTotalFrames").Text);
            Assert.Equal(5, Get<NumericUpDown>("numEditFrameRate").Value);
            Click("butPlayPreview");
            // The preview is done when the current-frame label reaches the last frame, 3.
            WaitFor(() => Get<Label>("lblCurFrame").Text == "3");
            Get<NumericUpDown>("numEditFrameRate").Value = 12;
            // The copy is saved next to the source with the new rate as a suffix, so clip.avi at
            // 12 fps becomes clip_12fps.avi.
            string saved = Path.Combine(folder, "clip_12fps.avi");
            Assert.Equal("The AVI file was saved as " + saved, Answer(() => Click("butSaveEditFile")));

            AviManager copy = new AviManager(saved, true);
            Assert.Equal(3, copy.GetVideoStream().CountFrames);
            Assert.Equal(12.0, copy.GetVideoStream().FrameRate);
            copy.Close();
            Click("butCancelEdit");
            // Cancelling the edit clears the loaded file, and the frame count goes back to 0.
            Assert.Equal("0", Get<Label>("lblTotalFrames").Text);
        }

        [Fact]
        public void JpgBackupSavesTheFramesUpToItsLimit()
        {
            Get<TextBox>("txtJpgPath").Text = folder;
            // With a limit of 4, the backup ends on its own after four JPEGs, and that re-enables
            // the start button that WaitFor watches.
            Get<NumericUpDown>("numJpgMaxFrame").Value = 4;
            Play(2, "cboJpgSelChannel", "JpgdtPicker2", "butJpgStartPlay");
            Click("butStartBackupJpg");
            WaitFor(() => Get<Button>("butStartBackupJpg").Enabled);
            Assert.Equal("Frame limit reached: 4 files saved.", Get<StatusBar>("statusBar2").Panels[0].Text);
            string[] files = Files("CH02_*.jpg");
            Assert.Equal(4, files.Length);
            using (Image image = Image.FromFile(files[3]))
            {
                // The JPEG page has no frame-size choice, and its files are expected at 720×480.
                Assert.Equal(new Size(720, 480), image.Size);
            }
        }

        [Fact]
        public void ChecksItsInputs()
        {
            Get<TextBox>("txtAviPath").Text = Path.Combine(folder, "missing");
            // The checks come in order: first an existing folder, then a playing channel, then the
            // frame rate.
            Assert.Equal("Please choose an existing folder for the backup.", Answer(() => Click("butStartBackup")));
            Get<TextBox>("txtAviPath").Text = folder;
            Assert.Equal("Please play a channel before you start the backup.", Answer(() => Click("butStartBackup")));

            Play(0, "cboSelChannel", "dtPicker2", "butStartPlay");
            // the rate's ceiling is the configured backup rate
            Type("numFrameRate", "20");
            // The click makes the control validate the typed 20; the form refuses it with a
            // message naming the ceiling, Value then holds the ceiling, and the start button stays
            // enabled for another try.
            Assert.Equal("Please enter a number from 1 to " + AppConstant.MaxBackupFramePerSecond + ".", Answer(() => Click("butStartBackup")));
            Assert.Equal(AppConstant.MaxBackupFramePerSecond, Get<NumericUpDown>("numFrameRate").Value);
            Assert.True(Get<Button>("butStartBackup").Enabled);
            // a number typed after the refusal is the one the backup takes
            Type("numFrameRate", "4");
            Click("butStartBackup");
            // The backup started, so the typed 4 was validated into Value before the form read it.
            Assert.Equal(4, Get<NumericUpDown>("numFrameRate").Value);
            Click("butStopBackup");

            Get<TabControl>("tabBackup").SelectedIndex = 1;
            Get<TextBox>("txtEditAviFile").Text = "";
            // An empty path fails the existence check before any attempt to open the file.
            Assert.Equal("Please choose an existing AVI file.", Answer(() => Click("btnOpenEditFile")));
            // A file with the .avi extension but text content passes the existence check and fails
            // when opened, and the form appends the reason to its message.
            File.WriteAllText(Path.Combine(folder, "text.avi"), "not a video");
            Get<TextBox>("txtEditAviFile").Text = Path.Combine(folder, "text.avi");
            Assert.StartsWith("This file cannot be edited: ", Answer(() => Click("btnOpenEditFile")));
            Assert.Equal("0", Get<Label>("lblTotalFrames").Text);
        }
    }
}
