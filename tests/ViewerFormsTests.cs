/*
 * Opens the capture viewer, the text-insertion setting form and the popup handler against a
 * recorder from StandIn.Start, and checks what they save, upload, validate and show. Modal message
 * boxes and the Save As dialog are answered by Dialogs, a Windows Forms timer that runs inside the
 * modal loop a click starts. Private controls, grids and threads are reached through Field by
 * their field names. PumpUntil keeps the message loop running while background downloads and
 * popups finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using lordaTor;
using VALDATO;
using VALDATO.Class;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The forms that frmMain opens: capture, text insertion, popups, against the stand-in.
    /// </summary>
    public partial class ViewerFormsTests
    {
        /// <summary>
        /// Answers the modal dialogs that a click opens: a file dialog gets SavePath, a message
        /// box is read into Messages and closed.
        /// </summary>
        private sealed class Dialogs : IDisposable
        {
            /// <summary>
            /// Receives the text of each message box, in the order the boxes were closed.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            private readonly string savePath;
            /// <summary>
            /// A Windows Forms timer ticks on the UI thread while any message loop pumps, including
            /// the modal loop that PerformClick enters. This is what lets it close dialogs that the
            /// test thread itself opened.
            /// </summary>
            private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

            public Dialogs(string savePath)
            {
                this.savePath = savePath;
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    // Iterates over a copy, since closing a form changes Application.OpenForms.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // A message form is recognised by its private msgbox_text field, not by
                        // its type or title.
                        FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null && f.Visible)
                        {
                            Messages.Add((string)text.GetValue(f));
                            f.Close();
                        }
                        else if (f.Text == "Save As" && savePath != null && f.Visible)
                        {
                            // The path goes into the last control whose exact type is ComboBox,
                            // skipping subclasses, and Save is then clicked.
                            f.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = savePath;
                            f.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
                        }
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }

        private static T Field<T>(object o, string name)
        {
            // Reads public or private instance fields by name. A wrong name makes GetField return
            // null, so the call throws instead of returning a default.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Polls every 20 ms while pumping messages and returns false after ms milliseconds, so
        /// callers choose whether to Assert.
        /// </summary>
        private static bool PumpUntil(Func<bool> done, int ms = 15000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        private static DvrWork3016 LoggedIn(StandIn dvr)
        {
            DvrWork3016 work = new DvrWork3016();
            // The session starts before DoLogin, and the test stops at once if the login is
            // refused.
            work.StartWork(StandIn.Host, dvr.Port, null, "");
            Assert.True(work.DoLogin("admin", "admin"));
            return work;
        }

        private static DataView Loaded(frmTISetting form, string grid, int rows)
        {
            DataGrid dataGrid = Field<DataGrid>(form, grid);
            // The form loads its grid in the background, so the wait lasts until a DataView with
            // exactly the expected row count is bound.
            Assert.True(PumpUntil(() => dataGrid.DataSource is DataView && ((DataView)dataGrid.DataSource).Count == rows));
            return (DataView)dataGrid.DataSource;
        }

        [Fact]
        public void CaptureSavesStillWithHeaderChecksums()
        {
            using (StandIn dvr = StandIn.Start("2234"))
            {
                DvrWork3016 work = LoggedIn(dvr);
                byte[] jpeg = StandIn.Get(work.GetImageString(1));
                ImageSource source = new ImageSource();
                source.memStream = new MemoryStream(jpeg);
                JpegHeader3016 header = new JpegHeader3016();
                Assert.True(header.SetData(source));
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");

                using (Image image = Image.FromStream(new MemoryStream(jpeg)))
                using (frmCaptureViewer form = new frmCaptureViewer(image, header.DateAndTime.ToString("MM/dd/yyyy HH:mm:ss"), "Camera 1", header.JPEGHeader, 0, work.NPterm))
                using (Dialogs dialogs = new Dialogs(path))
                {
                    form.Show();
                    // Ticking the record-time box before saving is the path under test.
                    Field<CheckBox>(form, "chkMarkRecTime").Checked = true;
                    Field<Button>(form, "butSave").PerformClick();
                    Assert.Equal(new[] { "The image was saved." }, dialogs.Messages);

                    byte[] saved = File.ReadAllBytes(path);
                    File.Delete(path);
                    // The saved file keeps bytes 12 through 35 of the recorder's header unchanged,
                    // while the length at offset 8 is rewritten to the file's own size.
                    Assert.Equal(jpeg.Skip(12).Take(24), saved.Skip(12).Take(24));
                    Assert.Equal(saved.Length, BitConverter.ToInt32(saved, 8));
                    // Byte 6 must be the XOR of bytes 12 to 19 and byte 7 the XOR of every byte
                    // from 64 to the end. For example, bytes 0x01, 0x02 and 0x03 XOR to 0x00.
                    byte x6 = 0, x7 = 0;
                    for (int i = 12; i <= 19; i++) x6 ^= saved[i];
                    for (int i = 64; i < saved.Length; i++) x7 ^= saved[i];
                    Assert.Equal(x6, saved[6]);
                    Assert.Equal(x7, saved[7]);
                    // The picture after the 64-byte header must still decode. Its size is 720 wide
                    // and 480 or 576 high depending on NPterm, and the same values appear as
                    // 16-bit numbers at offsets 36 and 38.
                    using (Image still = Image.FromStream(new MemoryStream(saved, 64, saved.Length - 64)))
                    {
                        Assert.Equal(new Size(720, work.NPterm ? 480 : 576), still.Size);
                        Assert.Equal(still.Size, new Size(BitConverter.ToUInt16(saved, 36), BitConverter.ToUInt16(saved, 38)));
                    }

                    // This machine has no printer: the print tab and the print button say so.
                    if (!new System.Drawing.Printing.PrinterSettings().IsValid)
                    {
                        // Selecting the print tab should raise one message box and send the
                        // selection back to tab 0.
                        Field<TabControl>(form, "tabPreview").SelectedIndex = 1;
                        Assert.True(PumpUntil(() => dialogs.Messages.Count == 2));
                        Assert.Equal(0, Field<TabControl>(form, "tabPreview").SelectedIndex);
                        // The print button's handler is invoked directly through reflection with a
                        // null sender.
                        typeof(frmCaptureViewer).GetMethod("butPrint_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                        Assert.Equal(new[] { "No printer is installed, so the print preview cannot be shown.", "No printer is installed." }, dialogs.Messages.Skip(1));
                    }
                }
            }
        }

        [Fact]
        public void TextInsertionDownloadEditUpload()
        {
            using (StandIn dvr = StandIn.Start("2234"))
            {
                DvrWork3016 work = LoggedIn(dvr);
                using (frmTISetting form = new frmTISetting(work))
                using (Dialogs dialogs = new Dialogs(null))
                {
                    form.Show();
                    DataView phrases = Loaded(form, "dataGrid1", 100);
                    // The '&' makes the row invalid, so the upload is refused with a message
                    // before anything is sent.
                    phrases[2]["PhraseText"] = "Gate & door";
                    Field<Button>(form, "butConfirm").PerformClick();
                    Assert.Equal("Please revise error.", dialogs.Messages.Last());
                    phrases[2]["PhraseText"] = "Gate door";
                    phrases[99]["PhraseText"] = "Last one";
                    // a click on a column header sorts the grid; each phrase still goes to its number
                    phrases.Sort = "PhraseText DESC";
                    Field<Button>(form, "butConfirm").PerformClick();
                    Assert.Equal("Update Finsihed.", dialogs.Messages.Last());
                    // the recorder refuses the batches (here: the session logged out)
                    Assert.True(work.DoLogout());
                    Field<Button>(form, "butConfirm").PerformClick();
                    Assert.Equal("Update Fail.", dialogs.Messages.Last());
                    Assert.True(work.DoLogin("admin", "admin"));

                    Field<TabControl>(form, "tabControl1").SelectedIndex = 1;
                    DataView exceptions = Loaded(form, "dataGrid2", 26);
                    exceptions[0]["ExceptionText"] = "Cash drawer";
                    exceptions[0]["Count"] = 3;
                    exceptions[0]["FTP"] = true;
                    // Row 24 holds a number and is stored with two decimals, as "12.50" in the
                    // check at the end.
                    exceptions[24]["ExceptionText"] = "12.5";
                    exceptions.Sort = "ExceptionText DESC";
                    Field<Button>(form, "butConfirm1").PerformClick();
                    Assert.Equal("Update Finsihed.", dialogs.Messages.Last());
                    Assert.True(work.DoLogout());
                    Field<Button>(form, "butConfirm1").PerformClick();
                    Assert.Equal("Update Fail.", dialogs.Messages.Last());
                    Assert.True(work.DoLogin("admin", "admin"));
                }

                // closed while the phrases still download from a recorder that does not answer:
                // the download ends with the form, before it could call back into it
                TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
                silent.Start();
                DvrWork3016 mute = new DvrWork3016();
                mute.StartWork(StandIn.Host, ((IPEndPoint)silent.LocalEndpoint).Port, null, "");
                frmTISetting closed = new frmTISetting(mute);
                closed.Show();
                // The form connects at once to download phrases. The connection is accepted but
                // never answered, so the download blocks.
                Assert.True(PumpUntil(() => silent.Pending()));
                using (TcpClient held = silent.AcceptTcpClient())
                {
                    closed.Close();
                    // Closing the form must end the download thread while the connection is still
                    // held open.
                    Assert.False(Field<Thread>(closed, "tdPhraseList").IsAlive);
                }
                silent.Stop();

                // Downloading both lists again and selecting by Index verifies what the recorder
                // stored, whatever order the grids showed.
                Assert.True(work.GetTiPhraseList());
                DataRow[] p = work.PhraseList.Tables[0].Select("", "Index");
                Assert.Equal(new object[] { "Gate door", "Last one" }, new[] { p[2]["PhraseText"], p[99]["PhraseText"] });
                Assert.True(work.GetTiExceptionList());
                DataRow[] x = work.ExceptionList.Tables[0].Select("", "Index");
                Assert.Equal(new object[] { "Cash drawer", 3, true, "12.50" }, new[] { x[0]["ExceptionText"], x[0]["Count"], x[0]["FTP"], x[24]["ExceptionText"] });
            }
        }

        [Fact]
        public void TextInsertionChecksMarkBadValues()
        {
            using (StandIn dvr = StandIn.Start("2234"))
            using (frmTISetting form = new frmTISetting(LoggedIn(dvr)))
            {
                form.Show();
                Field<TabControl>(form, "tabControl1").SelectedIndex = 1;
                DataView rows = Loaded(form, "dataGrid2", 26);
                // Row 25's text is kept to check that edits to that row are undone.
                string tag = (string)rows[25]["ExceptionText"];
                Func<int, string, object, string> error = (i, column, value) =>
                {
                    // Setting the value runs the form's column checks. An empty column error means
                    // the value was accepted.
                    rows[i][column] = value;
                    return rows[i].Row.GetColumnError(column);
                };
                // '%' is refused as an illegal character, while the same text without it passes.
                Assert.Equal("Illegal chars.", error(0, "ExceptionText", "50% off"));
                Assert.Equal("", error(0, "ExceptionText", "50 off"));
                // Row 24 accepts only a number in range and stores it with two decimals: 0.5
                // becomes "0.50".
                Assert.NotEqual("", error(24, "ExceptionText", "1000000"));
                Assert.NotEqual("", error(24, "ExceptionText", "abc"));
                Assert.Equal("", error(24, "ExceptionText", "0.5"));
                Assert.Equal("0.50", rows[24]["ExceptionText"]);
                error(25, "ExceptionText", "changed");
                Assert.Equal(tag, rows[25]["ExceptionText"]);
                // Count allows 99 but not 100, DWELL allows 30 but not 31, and ResetTime refuses
                // 25.
                Assert.NotEqual("", error(1, "Count", 100));
                Assert.Equal("", error(1, "Count", 99));
                Assert.NotEqual("", error(1, "ResetTime", 25));
                Assert.NotEqual("", error(1, "DWELL", 31));
                Assert.Equal("", error(1, "DWELL", 30));
            }
        }

        [Theory]
        [InlineData("Front door 2", true)]
        [InlineData("", true)]
        [InlineData("a&value=b", false)]
        [InlineData("x=y", false)]
        [InlineData("why?", false)]
        [InlineData("#1", false)]
        [InlineData("a+b", false)]
        [InlineData("tab\there", false)]
        [InlineData("caf\u00e9", false)]
        [InlineData(null, false)]
        public void TextInsertionRegexRejectsRequestBreakers(string text, bool ok)
        {
            // Letters, digits, spaces and the empty string pass. '&', '=', '?', '#', '+', a tab, a
            // non-ASCII letter and null all fail.
            Assert.Equal(ok, TELLALIXRegularExpression.CheckTextInsertionRegex(text));
        }

        [Fact]
        public void PopupShowsCallsBackAndGoes()
        {
            using (Form receiver = new Form())
            {
                receiver.Show();
                PopupMessageHandler handler = new PopupMessageHandler();
                object called = null;
                // The receiver form and delegate are kept with the message, and the value 3 is
                // what a double-click passes back to the delegate.
                handler.AddMessage("Motion on channel 3", receiver, new PIDelegate(data => called = data), 3, 1);
                PopupInfo popup = null;
                Assert.True(PumpUntil(() => (popup = Application.OpenForms.OfType<PopupInfo>().FirstOrDefault()) != null && popup.Visible));
                Assert.Equal("Motion on channel 3", popup.Controls[0].Text);

                // OnDoubleClick is protected, so reflection raises the label's double-click as a
                // user would.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(popup.Controls[0], new object[] { EventArgs.Empty });
                Assert.True(PumpUntil(() => 3.Equals(called)));
                // After the callback runs, the popup is expected to be disposed within 5 s.
                Assert.True(PumpUntil(() => popup.IsDisposed, 5000));

                // a burst, each message taking the place of the one before, while the loop runs
                for (int i = 0; i < 50; i++)
                {
                    // Each new message replaces the popup showing the previous one. Pumping
                    // between calls lets those replacements run on the UI thread during the burst.
                    handler.AddMessage("Sensor " + i, 60);
                    Application.DoEvents();
                }
                handler.AddMessage("Disk full", 60);
                Assert.True(PumpUntil(() => (popup = Application.OpenForms.OfType<PopupInfo>().LastOrDefault()) != null && popup.Controls[0].Text == "Disk full"));
                popup.Close();
                // Close disables the popup at once, even though it leaves the open forms only
                // later.
                Assert.False(popup.Enabled);
                Assert.True(PumpUntil(() => !Application.OpenForms.OfType<PopupInfo>().Any()));
                // Closed popups wait in deadBoxes until they are cleaned up, which must happen
                // within 2 s. The message thread keeps running afterwards.
                Assert.True(PumpUntil(() => Field<ArrayList>(handler, "deadBoxes").Count == 0, 2000));
                Assert.True(Field<Thread>(handler, "messageThread").IsAlive);
            }
        }
    }
}
