/*
 * Drives DivisionMonitor, DVRVideoReceiver, the 3024 header parsers and the Xvid decoder wrapper
 * against servers started by StandIn.Start for several machine codes. Monitor builds a shown form
 * with a four-channel monitor configured from the code, and Until pumps the Windows Forms message
 * loop until a condition holds. Frames reach the tiles only while messages are pumped, so every
 * wait goes through Until. The receiver test records the exact request URLs that each playback
 * command sends, in order.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using lordaTor;
using Xunit;

namespace Tests
{
    public class Mpeg4Tests
    {
        /// <summary>A shown form with a 4-way DivisionMonitor for the stand-in's model, its channels at path(n).</summary>
        private static DivisionMonitor Monitor(Form form, StandIn dvr, string code, Func<int, string> path)
        {
            // The monitor must be on a shown form before it runs, so the form is shown before the
            // code, layout and channels are set.
            DivisionMonitor dm = new DivisionMonitor();
            dm.Dock = DockStyle.Fill;
            form.ClientSize = new Size(700, 500);
            form.Controls.Add(dm);
            form.Show();
            dm.TargetMachineCode = code;
            dm.DivisionMode = DivisionMode.Division4;
            // Only codes that support MPEG-4 get a shared video receiver, and it divides frames
            // into channels when the code requires it. The other models load each channel's image
            // from its URI.
            if (DVRUtil.IsSupportMpeg4(code))
                dm.VideoReceiver = new DVRVideoReceiver(StandIn.Host, dvr.Port, null, DVRUtil.IsNeedDivideImage(code));
            dm.SupportMultiPlay = code != "1240";
            dm.AllowDispTextInsertion = code == "1340";
            // Channels are indexed 1 to 4. Each gets its own URI and real channel number before
            // AllRun starts them all.
            for (int i = 1; i <= 4; i++)
            {
                dm.Channels[i].Uri = new Uri(dvr.Url(path(i)));
                dm.Channels[i].RealChannelID = i;
            }
            dm.AllRun();
            return dm;
        }

        private static void Until(Func<bool> done)
        {
            // Up to 200 rounds of 100 ms, about 20 seconds, with DoEvents so that UI-thread
            // updates run. The final Assert reports a timeout as a failure.
            for (int i = 0; i < 200 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Assert.True(done());
        }

        private static bool Near(Image image, int x, int y, int rgb)
        {
            Color c = ((Bitmap)image).GetPixel(x, y);
            // Compares each colour channel of a 0xRRGGBB value within 23 levels, leaving room for
            // JPEG and MPEG-4 losses. For 0x203080, R is 0x20, G is 0x30 and B is 0x80.
            return Math.Abs(c.R - (rgb >> 16)) < 24 && Math.Abs(c.G - (rgb >> 8 & 0xFF)) < 24 && Math.Abs(c.B - (rgb & 0xFF)) < 24;
        }

        [Fact]
        public void Mpeg4QuartersAreDecodedIntoTheirChannels()
        {
            using (StandIn dvr = StandIn.Start("1345"))
            using (Form form = new Form())
            {
                DivisionMonitor dm = Monitor(form, dvr, "1345", n => "/dms");
                // the clip's quarters: blue, brown, green, grey (its moving boxes never reach 150,110)
                int[] ground = { 0x203080, 0x803020, 0x206030, 0x505050 };
                // The pixel at 150,110 of each channel must match the background colour of its own
                // quarter. A frame split into the wrong tiles would fail this check.
                Func<int, bool> shown = n => { Image i = dm.Channels[n].GetLastImageClone(); return i != null && Near(i, 150, 110, ground[n - 1]); };
                Until(() => shown(1) && shown(2) && shown(3) && shown(4));

                DateTime from = DateTime.Now.AddMinutes(-30);
                dm.VideoReceiver.Play(from.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
                // After Play from 30 minutes earlier, channel 2's record time must fall before
                // that start time plus one minute. This shows playback frames, not live frames,
                // reached the tile.
                Until(() => DateTime.ParseExact(dm.Channels[2].ImageRecordTime, "MM/dd/yyyy HH:mm:ss", null) < from.AddMinutes(1));
                // The monitor is stopped before the receiver that feeds it.
                dm.AllStop();
                dm.VideoReceiver.Stop();
            }
        }

        [Fact]
        public void SequenceReplyFillsEveryChannel()
        {
            using (StandIn dvr = StandIn.Start("1240"))
            using (Form form = new Form())
            {
                DivisionMonitor dm = Monitor(form, dvr, "1240", n => "/sequence.jpg");
                Func<int, bool> own = n =>
                {
                    Image shown = dm.Channels[n].ScreenControl.Image;
                    // The reference colour is taken from the single-channel image of the same
                    // channel. ToArgb carries alpha in its top byte, so it is masked off to fit
                    // Near's 0xRRGGBB form.
                    Color c = new Bitmap(new MemoryStream(StandIn.Get(dvr.Url("/image.jpg?ch=" + n)))).GetPixel(2, 2);
                    return shown != null && Near(shown, 2, 2, c.ToArgb() & 0xFFFFFF);
                };
                // The test also waits for channel 4's record time, which shows the headers were
                // parsed, not just the pixels drawn.
                Until(() => own(1) && own(2) && own(3) && own(4) && dm.Channels[4].ImageRecordTime != "");
                dm.AllStop();
            }
        }

        [Fact]
        public void InsertedTextReachesItsTile()
        {
            using (StandIn dvr = StandIn.Start("1340"))
            using (Form form = new Form())
            {
                DivisionMonitor dm = Monitor(form, dvr, "1340", n => "/image.jpg?ch=" + n);
                // the model's own alarm events reach a caller that listens to nothing else
                bool motion = false, sensor = false;
                dm.WorkStateMotionAlarmChanged += (s, e) => motion |= e.NewMotionAlarmWorkState == ImgMotionAlarmState.Motioning;
                dm.WorkStateSensorAlarmChanged += (s, e) => sensor |= e.NewSensorAlarmWorkState == ImgSensorAlarmState.SensorAlarming;
                Until(() => dm.Channels[3].ImageRecordTime != "");
                // Channel numbers follow the '=' signs. The handlers set their flags only when the
                // new state is the alarming state.
                dvr.Control("motion=2,1&sensor=4,1");
                Until(() => motion && sensor);
                // EscapeDataString encodes the space so the text survives as a query value.
                dvr.Control("text=3," + Uri.EscapeDataString("VOID 0.00"));
                Until(() => dm.Channels[3].TextControl.Text.Contains("VOID 0.00"));
                // Channel 1 must keep an empty text box: the inserted text goes to tile 3 only.
                Assert.Equal("", dm.Channels[1].TextControl.Text);
                dm.AllStop();
            }
        }

        [Fact]
        public void EachAlarmEventNeedsOnlyItsOwnSubscriber()
        {
            using (StandIn dvr = StandIn.Start("2234"))
            using (Form form = new Form())
            {
                DivisionMonitor dm = Monitor(form, dvr, "2234", n => "/image.jpg?ch=" + n);
                bool disk = false, sensor = false, motion = false;
                // Each event has its own handler and flag, so every one of the three must be
                // raised for the wait to end.
                dm.WorkStateDiskFullChanged += (s, e) => disk |= e.NewDiskFullWorkState == ImgDiskFullState.DiskFulled;
                dm.WorkStateNotifyIconSensorAlarmChanged += (s, e) => sensor |= e.NewSensorAlarmWorkState == ImgSensorAlarmState.SensorAlarming;
                dm.WorkStateNotifyIconMotionAlarmChanged += (s, e) => motion |= e.NewMotionAlarmWorkState == ImgMotionAlarmState.Motioning;
                Until(() => dm.Channels[2].ImageRecordTime != "");
                dvr.Control("diskfull=1&sensor=2,1&motion=3,1");
                Until(() => disk && sensor && motion);
                dm.AllStop();
            }
        }

        [Fact]
        public void Header3024MReadsTheReceiversFrame()
        {
            byte[] bmp = new byte[64];
            // The buffer starts with the BMP signature "BM", and the width 168 sits at offset 18.
            // A 64-byte buffer is enough for the header fields the parser reads.
            bmp[0] = 0x42; bmp[1] = 0x4D;
            BitConverter.GetBytes(168).CopyTo(bmp, 18);
            ImageSource f = new ImageSource();
            f.memStream = new MemoryStream(bmp);
            JpegHeader3024M h = new JpegHeader3024M();
            // Pixels alone are not enough: SetData fails until the GOP header, video status and
            // machine status are attached to the source.
            Assert.False(h.SetData(f));
            f.dvrHeader = new DvrGopHeader { year = 2026, month = 3, day = 7, hour = 9, minute = 5, second = 2, channelFlags = 0x0D, sensorAlarmFlag = 0x04 };
            f.videoStatus = new VideoStatus { VideoMode = VideoMode.playback, VideoFrameStatus = VideoFrameStatus.end };
            f.machineStatus = new MachineStatus { channelIndex = 1, isPlaying = true, playRate = -2 };
            // The time comes from the GOP header. A playback frame marked end should read as EOF,
            // and the rate of -2 comes from the machine status.
            Assert.True(h.SetData(f));
            Assert.Equal(new DateTime(2026, 3, 7, 9, 5, 2), h.DateAndTime);
            Assert.Equal("1345", h.MachineCode);
            Assert.Equal(64u, h.Length);
            Assert.Equal(168, h.ImageWidth);
            Assert.Equal(ImageStatus.EOF, h.Status);
            // channelFlags 0x0D should raise video loss for channel 1 and not for channel 2.
            // sensorAlarmFlag 0x04 should raise the sensor alarm for channel 2 and not for channel
            // 1.
            Assert.True(h.VideolossAlarm && h.Playing && h.DVRPlaying);
            Assert.False(h.SensorAlarm || h.Forwarding);
            Assert.Equal((short)-2, h.PlayRate);

            f.machineStatus.channelIndex = 2;
            Assert.True(h.SetData(f));
            Assert.True(h.SensorAlarm);
            Assert.False(h.VideolossAlarm);
            // The MemoryStream wraps the bmp array itself, so this change reaches SetData. Without
            // the signature the frame is refused.
            bmp[0] = 0xFF;
            Assert.False(h.SetData(f));
        }

        [Fact]
        public void Header3024ReadsStatusBytesAndInsertedText()
        {
            byte[] head = LibraryRulesTests.Header3016(0, new DateTime(2026, 3, 7, 9, 5, 2), 0, 0, 0);
            // Bytes 20 and 21 give the insertion index little-endian: 0x05 + 0x01 × 256 = 0x0105.
            // Bytes 49 and 50 give the exception value 1 and its index 4.
            head[20] = 0x05; head[21] = 0x01; head[34] = 0x02; head[35] = 0x11; head[47] = 3; head[49] = 1; head[50] = 4;
            // An APP1 segment follows the header. Its length 0x15 (21) counts everything after the
            // 2 marker bytes of this 23-byte block, and the text ends with the 0x80 byte and a
            // zero.
            byte[] text = { 0xFF, 0xE1, 0x00, 0x15, (byte)'J', (byte)'H', 0, 0, 17, 0, 3, 0, 0, 0, 0, 0,
                (byte)'G', (byte)'a', (byte)'t', (byte)'e', (byte)' ', 0x80, 0 };
            byte[] image = new byte[head.Length + text.Length];
            head.CopyTo(image, 0);
            text.CopyTo(image, head.Length);

            JpegHeader3024 h = new JpegHeader3024();
            ImageSource source = new ImageSource();
            source.memStream = new MemoryStream(image);
            Assert.True(h.SetData(source));
            Assert.True(h.Recording && h.SensorAlarm && h.MotionAlarm && h.VideolossAlarm && h.Paused);
            Assert.False(h.Playing || h.IsDiskFull);
            Assert.Equal((short)1, h.PlayRate);
            // The expected text shows that the 0x80 byte is read as the euro sign.
            Assert.Equal("3 Gate €", h.TxtInsertion);
            Assert.Equal(0x0105, h.TxtInsertionIndex);
            Assert.Equal(1, h.TextInsertionException);
            Assert.Equal(4, h.TextInsertionExceptionIndex);

            // image is also the array behind the source's stream, so the edits to bytes 40, 47 and
            // 35 change the next parse: it should read as playing, not paused, with no alarms.
            image[40] = 1; image[47] = 2; image[35] = 0;
            Assert.True(h.SetData(source));
            Assert.True(h.Playing && h.DVRPlaying);
            Assert.False(h.Paused || h.VideolossAlarm || h.SensorAlarm || h.MotionAlarm);
        }

        [Fact]
        public void ReceiverAsksForLiveTimeSearchAndPlaybackGops()
        {
            BlockingCollection<string> urls = new BlockingCollection<string>();
            int port;
            // Every request's raw URL is queued in arrival order, so Next can check the exact
            // sequence of commands.
            HttpListener listener = LibraryRulesTests.Listen(c => urls.Add(c.Request.RawUrl), out port);

            DVRVideoReceiver receiver = new DVRVideoReceiver("127.0.0.1", port, null, true);
            receiver.SetNetID("7");
            receiver.AddViewerPosAndChannel(0, 0);
            try
            {
                // Adding the first viewer starts the live stream request, which carries the net
                // id.
                Assert.Equal("/dms?net_id=7", Next(urls));
                receiver.Play("20260307090502");
                receiver.PlayEntry = 5;
                // Play sends a time search first. The entry number set afterwards is then
                // requested as playback from entry 5 at rate 1.
                Assert.Equal("/dms?timesearch=20260307090502&net_id=7", Next(urls));
                Assert.Equal("/dms?playback=5:1&net_id=7", Next(urls));
                receiver.Forward();
                receiver.Forward();
                // After the two Forward calls, the next request is expected to be rate 1
                // restricted to I-frames. Review is expected to send rate -1 in the same mode.
                Assert.Equal("/dms?playback=:1&ifrmonly&net_id=7", Next(urls));
                receiver.Review();
                Assert.Equal("/dms?playback=:-1&ifrmonly&net_id=7", Next(urls));
            }
            finally
            {
                // Stopping the receiver before closing the listener ends the receive thread's
                // requests while the server is still up.
                receiver.Stop();
                listener.Close();
            }
        }

        [Fact]
        public void ReceiverStepsAndStopsWithoutHanging()
        {
            StandIn dvr = StandIn.Start("1347");
            DVRVideoReceiver receiver = new DVRVideoReceiver(StandIn.Host, dvr.Port, null, false);
            receiver.AddViewerPosAndChannel(0, 0);
            // Waits up to 10 s for the first frame of channel 0, which shows the stream is running
            // before the recorder goes away.
            Assert.NotNull(receiver.GetVideoDataFromQueue(0, 10000));

            // paused, and the recorder gone: the steps take the frames left, then one gets none
            receiver.Pause(true);
            dvr.Dispose();
            // Each step is followed by a non-waiting take from the queue, and the loop ends at the
            // first empty take. It must finish within 70 s even though the recorder is gone.
            Thread step = new Thread(() => { do receiver.SetForwardStep(); while (receiver.GetVideoDataFromQueue(0, 0) != null); }) { IsBackground = true };
            step.Start();
            Assert.True(step.Join(70000));

            // the last viewer leaves while the receive thread clears the queues for the new mode
            Thread leave = new Thread(() => { lock (receiver) { receiver.Live(); Thread.Sleep(1500); receiver.RemoveViewerPosAndChannel(0, 0); } }) { IsBackground = true };
            leave.Start();
            Assert.True(leave.Join(10000));
            // With no viewer left, the receiver is expected to have stopped running.
            Assert.False(receiver.IsRunning());
        }

        [Fact]
        public void PointerDecodeReturnsTheBytesItUsed()
        {
            MemoryStream clip = new MemoryStream();
            typeof(DvrStandIn.Recorder).Assembly.GetManifestResourceStream("quad.m4v").CopyTo(clip);
            IntPtr input = System.Runtime.InteropServices.Marshal.AllocHGlobal((int)clip.Length);
            // The output buffer holds one 352 × 240 frame at 3 bytes per pixel: 253,440 bytes.
            IntPtr output = System.Runtime.InteropServices.Marshal.AllocHGlobal(352 * 240 * 3);
            System.Runtime.InteropServices.Marshal.Copy(clip.ToArray(), 0, input, (int)clip.Length);
            XvidDecoderWrap decoder = new XvidDecoderWrap();
            // the clip's VOL, then its first picture
            Assert.True(decoder.Decode(input, output, (int)clip.Length) > 0);
            // The decoder is closed before the unmanaged buffers it used are freed.
            decoder.Close();
            System.Runtime.InteropServices.Marshal.FreeHGlobal(input);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(output);
        }

        private static string Next(BlockingCollection<string> urls)
        {
            string url;
            // Waits up to 5 s for the next recorded URL and fails the test if none arrives.
            Assert.True(urls.TryTake(out url, 5000));
            return url;
        }
    }
}
