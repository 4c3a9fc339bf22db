// The viewer's jobs (V1-V8) through its forms, as the program joins them, against the recorder
// stand-in; then the rules they rest on.
using System;
using System.Diagnostics;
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
    /// Runs the viewer's forms on the test thread and reaches their private fields and handlers
    /// through reflection.
    /// </summary>
    public class ViewerTests
    {
        /// <summary>
        /// These flags reach both private and public instance members, so designer fields and
        /// private event handlers can be used.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt field fails with a
        /// NullReferenceException.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, Members).GetValue(o);
        }

        private static void Call(object o, string method, params object[] args)
        {
            o.GetType().GetMethod(method, Members).Invoke(o, args);
        }

        /// <summary>
        /// Calls frmMain's private toolbar handler with a null sender, passing the button held in
        /// the named field, as a click on that button would.
        /// </summary>
        private static void ClickToolbar(frmMain main, string button)
        {
            Call(main, "tbMain_ButtonClick", null, new ToolBarButtonClickEventArgs(Field<ToolBarButton>(main, button)));
        }

        /// <summary>
        /// Single throws unless exactly one open form of type T has this owner, so a missing or
        /// duplicate window fails the test.
        /// </summary>
        private static T Opened<T>(Form owner) where T : Form
        {
            return Application.OpenForms.OfType<T>().Single(f => f.Owner == owner);
        }

        /// <summary>
        /// Polls for up to 20 seconds, pumping messages every 20 ms so that form events and work
        /// marshalled from background threads can run. It checks once more at the end, so a
        /// condition met on the last pass still counts.
        /// </summary>
        private static bool Until(Func<bool> done)
        {
            for (Stopwatch sw = Stopwatch.StartNew(); !done() && sw.ElapsedMilliseconds < 20000; Thread.Sleep(20))
            {
                Application.DoEvents();
            }
            return done();
        }

        [Fact]
        public void ViewerJobsThroughTheForms()
        {
            // The settings file name is static; a unique temp path keeps each run apart and is
            // deleted at the end.
            dsSetting.FileName = Path.Combine(Path.GetTempPath(), "viewer-" + Guid.NewGuid() + ".xml");
            dsSetting users = new dsSetting();
            users.USERS.Rows.Add("admin", "admin");
            // The login form's check must find admin/admin in the file written here.
            users.WriteSettings();

            using (StandIn dvr = StandIn.Start("2234"))
            {
                // V1: sign in, frmMain opens for the user
                frmLogin login = new frmLogin();
                login.Show();
                Field<TextBox>(login, "txtUserID").Text = "admin";
                Field<TextBox>(login, "txtPassword").Text = "admin";
                Field<Button>(login, "btnOK").PerformClick();
                // frmMain is identified by its private frmParent field pointing back at this login
                // form.
                frmMain main = Application.OpenForms.OfType<frmMain>().Single(f => Field<frmLogin>(f, "frmParent") == login);
                Assert.False(login.Visible);

                // V2: the recorder is listed and kept in the settings file
                TreeNode tnDvr = main.AddNewDvr(StandIn.Host, dvr.Port.ToString(), "admin", "admin");
                // The settings file is read again, so the port must have been saved.
                Assert.Equal(dvr.Port, dsSetting.ReadSettings().DVR.Rows[0]["DVR_PORT"]);

                // V3: log in; the channels are listed and run live
                main.LoginDvr(tnDvr);
                DivisionMonitor dm1 = Field<DivisionMonitor>(main, "dm1");
                // Waits until all 16 channel nodes exist and the last tile has received an image.
                Assert.True(Until(() => tnDvr.Nodes.Count == 16 && dm1.Channels[16].GetLastImageClone() != null));
                Assert.StartsWith("3:", tnDvr.Nodes[2].Text);
                Assert.Equal(new Uri(dvr.Url("/image.jpg?ch=3")), tnDvr.Nodes[2].Tag);
                // the channel-state thread pauses the tile of a closed channel, and runs it again
                dvr.Control("channel=3,0");
                Assert.True(Until(() => dm1.Channels[3].ChannelState == DivisionMonitor.ChannelStatus.Pause));
                dvr.Control("channel=3,1");
                Assert.True(Until(() => dm1.Channels[3].ChannelState == DivisionMonitor.ChannelStatus.Run));

                // V4: split, then a channel dragged onto a tile
                ClickToolbar(main, "tbtmDivision4");
                Assert.Equal(DivisionMode.Division4, dm1.DivisionMode);
                Assert.Equal(4, dm1.Channels.Count);
                // The drag carries tree node 12 (index 11) and allows Copy or Move.
                DragEventArgs drag = new DragEventArgs(new DataObject(tnDvr.Nodes[11]), 1, 0, 0, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
                // DragOver comes before DragDrop, as Windows sends them, so tile 2 accepts the
                // drop and then takes channel 12.
                Call(dm1.Channels[2].TextControl, "OnDragOver", drag);
                Call(dm1.Channels[2].TextControl, "OnDragDrop", drag);
                Assert.Equal(12, dm1.Channels[2].RealChannelID);
                Assert.Equal(tnDvr.Nodes[11].Tag, dm1.Channels[2].Uri);
                Assert.Equal(DivisionMonitor.ChannelStatus.Run, dm1.Channels[2].ChannelState);

                // V5: full screen of the layout; a double-click closes it
                ClickToolbar(main, "tbtmFullScreen");
                frmFullScreen full = Opened<frmFullScreen>(main);
                // Full screen copies the split layout: four tiles, with tile 2 still on channel
                // 12.
                Assert.True(Until(() => full.dm2.Channels.Count == 4 && full.dm2.Channels[2].RealChannelID == 12));
                Call(full, "TextControl_DoubleClick", null, EventArgs.Empty);
                Assert.True(full.IsDisposed);

                // V6: a tile's capture
                Assert.True(Until(() => dm1.Channels[1].GetLastImageClone() != null));
                main.CaptureChannel(dm1.Channels[1]);
                Opened<frmCaptureViewer>(main).Close();

                // V7: an alarm in the images pops up a message
                int popups = Application.OpenForms.OfType<PopupInfo>().Count();
                dvr.Control("motion=1,1");
                Assert.True(Until(() => Application.OpenForms.OfType<PopupInfo>().Count() > popups));

                // V8 and V9's button: text setup, a dialog that its Exit button ends, and backup
                using (System.Windows.Forms.Timer exit = new System.Windows.Forms.Timer { Interval = 200 })
                {
                    exit.Tick += (s, e) => Application.OpenForms.OfType<frmTISetting>().ToList().ForEach(f => Field<Button>(f, "butCancel").PerformClick());
                    exit.Start();
                    ClickToolbar(main, "tbtmTextSetup");
                }
                Assert.Empty(Application.OpenForms.OfType<frmTISetting>());
                ClickToolbar(main, "tbtmBackup");
                Opened<frmBackup>(main).Close();

                // V1: closing frmMain ends the program
                main.Close();
                // Closing frmMain disposes the hidden login form, which ends the program.
                Assert.True(Until(() => login.IsDisposed));
            }
            File.Delete(dsSetting.FileName);
        }

        [Fact]
        public void LoginNeedsAKnownUserAndItsPassword()
        {
            dsSetting ds = new dsSetting();
            ds.USERS.Rows.Add("admin", "secret");
            ds.USERS.Rows.Add("guest", DBNull.Value);
            // The password must match exactly, so "Secret" fails. An unknown or empty user fails,
            // and a DBNull password matches an empty one.
            Assert.True(frmLogin.CheckUser(ds, "admin", "secret"));
            Assert.False(frmLogin.CheckUser(ds, "admin", "Secret"));
            Assert.False(frmLogin.CheckUser(ds, "nobody", "secret"));
            Assert.False(frmLogin.CheckUser(ds, "", ""));
            Assert.True(frmLogin.CheckUser(ds, "guest", ""));
        }

        [Fact]
        public void ReportedMachineCodePicksTheWorkObject()
        {
            // Each reported machine code selects a work class; an unknown code such as "1340"
            // gives null.
            Assert.IsType<DvrWork3016>(frmMain.CreateDvrWork("2234"));
            Assert.IsType<DvrWork3009>(frmMain.CreateDvrWork("2235"));
            Assert.IsType<DvrWork3004>(frmMain.CreateDvrWork("2236"));
            Assert.Null(frmMain.CreateDvrWork("1340"));
            using (StandIn dvr = StandIn.Start("2235"))
            {
                Assert.Equal("2235", frmMain.GetMachineCode(StandIn.Host, dvr.Port, null));
            }
            // a wrong address: nothing listens there
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Assert.Null(frmMain.GetMachineCode(StandIn.Host, port, null));
        }
    }
}
