using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using lordaTor;
using Xunit;

namespace Tests
{
    public class Mpeg4Tests
    {
        [Fact]
        public void Header3024ReadsStatusBytesAndInsertedText()
        {
            byte[] head = LibraryRulesTests.Header3016(0, new DateTime(2026, 3, 7, 9, 5, 2), 0, 0, 0);
            head[20] = 0x05; head[21] = 0x01; head[34] = 0x02; head[35] = 0x11; head[47] = 3; head[49] = 1; head[50] = 4;
            byte[] text = { 0xFF, 0xE1, 0x00, 0x17, (byte)'J', (byte)'H', 0, 0, 17, 0, 3, 0, 0, 0, 0, 0,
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
            Assert.Equal("3 Gate €", h.TxtInsertion);
            Assert.Equal(0x0105, h.TxtInsertionIndex);
            Assert.Equal(1, h.TextInsertionException);
            Assert.Equal(4, h.TextInsertionExceptionIndex);

            image[40] = 1; image[47] = 2; image[35] = 0;
            Assert.True(h.SetData(source));
            Assert.True(h.Playing && h.DVRPlaying);
            Assert.False(h.Paused || h.VideolossAlarm || h.SensorAlarm || h.MotionAlarm);
        }

        [Fact]
        public void ReceiverAsksForLiveTimeSearchAndPlaybackGops()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            BlockingCollection<string> urls = new BlockingCollection<string>();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = listener.GetContext();
                        urls.Add(c.Request.RawUrl);
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();

            DVRVideoReceiver receiver = new DVRVideoReceiver("127.0.0.1", port, null, true);
            receiver.SetNetID("7");
            receiver.AddViewerPosAndChannel(0, 0);
            try
            {
                Assert.Equal("/dms?net_id=7", Next(urls));
                receiver.Play("20260307090502");
                receiver.PlayEntry = 5;
                Assert.Equal("/dms?timesearch=20260307090502&net_id=7", Next(urls));
                Assert.Equal("/dms?playback=5:1&net_id=7", Next(urls));
                receiver.Forward();
                receiver.Forward();
                Assert.Equal("/dms?playback=:1&ifrmonly&net_id=7", Next(urls));
                receiver.Review();
                Assert.Equal("/dms?playback=:-1&ifrmonly&net_id=7", Next(urls));
            }
            finally
            {
                receiver.Stop();
                listener.Close();
            }
        }

        private static string Next(BlockingCollection<string> urls)
        {
            string url;
            Assert.True(urls.TryTake(out url, 5000));
            return url;
        }
    }
}
