using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using lordaTor;
using VALDATO;
using VALDATO.Class;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Full screen as frmMain opens it (Owner = frmMain, SetDataSource, Display). This file joins
    /// the build with frmMain and frmFullScreen.
    /// </summary>
    public partial class ViewerFormsTests
    {
        [Fact]
        public void FullScreenSwitchesLayoutsRestoresAndCloses()
        {
            using (StandIn dvr = StandIn.Start("2234"))
            using (frmMain main = new frmMain(new frmLogin(), "admin"))
            {
                DvrWork3016 work = LoggedIn(dvr);
                Assert.True(work.GetInfo());
                Uri[] uris = Enumerable.Range(1, 16).Select(i => new Uri(work.GetImageString(i))).ToArray();
                dsSetting ds = new dsSetting();
                // Each row maps screen n to channel 5 - n, so screens 1 to 4 show channels 4, 3,
                // 2, 1; the check after the 4-tile click relies on this reversed order.
                for (int screen = 1; screen <= 4; screen++) ds.DIVISION_SET.Rows.Add("admin", "D4", screen, 5 - screen);
                DataView layouts = new DataView(ds.DIVISION_SET);
                // SetDataSource receives only admin's layout rows.
                layouts.RowFilter = "USER_ID = 'admin'";
                frmFullScreen full = new frmFullScreen(work);
                full.Owner = main;
                full.SetDataSource(uris, work.ChannelTitles, layouts, "admin", "admin");
                // The array is zero-based, so uris[5] is channel 6's image address.
                full.Display(uris[5], 6, 6);
                full.Show();
                // Tiles are indexed from 1 up to Count, so this yields the real channel ids in
                // tile order.
                Func<int[]> shown = () => Enumerable.Range(1, full.dm2.Channels.Count).Select(i => full.dm2.Channels[i].RealChannelID).ToArray();

                Field<MenuItem>(full, "menuItemDiv4").PerformClick();
                Assert.Equal(new[] { 4, 3, 2, 1 }, shown());
                // Tile 1 shows channel 4, whose title sits at zero-based index 3.
                Assert.Equal(work.ChannelTitles[3], full.dm2.Channels[1].ChannelTitle);
                Assert.False(Field<MenuItem>(full, "menuCurrectItem").Checked);
                Field<MenuItem>(full, "menuItemDiv16").PerformClick();
                Assert.Equal(Enumerable.Range(1, 16), shown());
                Assert.Equal(uris[15], full.dm2.Channels[16].Uri);
                Field<MenuItem>(full, "menuCurrectItem").PerformClick();
                Assert.Equal(DivisionMode.Division1, full.dm2.DivisionMode);
                Assert.Equal(new[] { 6 }, shown());
                Assert.Equal(uris[5], full.dm2.Channels[1].Uri);

                // the scan thread pauses the tile of a closed channel
                dvr.Control("channel=6,0");
                Assert.True(PumpUntil(() => full.dm2.Channels[1].ChannelState == DivisionMonitor.ChannelStatus.Pause));

                // OnDoubleClick is protected on Control, so reflection raises the tile's
                // DoubleClick as a user's double-click would.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(full.dm2.Channels[1].TextControl, new object[] { EventArgs.Empty });
                Assert.True(full.IsDisposed);
            }
            // layouts with more tiles than the recorder has channels are disabled
            using (frmFullScreen nine = new frmFullScreen(new DvrWork3009()))
            {
                Assert.True(Field<MenuItem>(nine, "menuItemDiv9").Enabled);
                Assert.False(Field<MenuItem>(nine, "menuItemDiv10").Enabled);
            }
        }
    }
}
