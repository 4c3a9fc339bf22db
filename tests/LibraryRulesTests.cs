/*
 * Builds recorder image headers and small local servers, then checks how the header parsers, GOP
 * header reader, machine-code rules, connection test, request waits, sequence splitting and
 * bounded queue respond to them. Header3016 writes a 64-byte header at fixed offsets, and
 * Image3016 joins it to a real JPEG body so that the image parsers see a decodable picture. Serve
 * and Listen each run a reply on a background thread and return the port to aim at. The other test
 * files reuse Header3016 and Listen.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using lordaTor;
using Xunit;

namespace Tests
{
    public class LibraryRulesTests
    {
        /// <summary>
        /// Writes a 64-byte header, zero except for the bytes set here, with multi-byte numbers in
        /// BitConverter order (little-endian on the usual platforms). The time is spread over
        /// single bytes in the order day, month, minute, hour, then second at 19, so byte 18 stays
        /// zero. Callers pass any length, since nothing here checks it against the buffer.
        /// </summary>
        internal static byte[] Header3016(int length, DateTime time, byte status, byte flags, short rate)
        {
            byte[] b = new byte[64];
            // The buffer opens with the JPEG start-of-image and APP0 markers, so a JPEG reader
            // treats the header as a segment in front of the picture.
            b[0] = 0xFF; b[1] = 0xD8; b[2] = 0xFF; b[3] = 0xE0; b[4] = 0x00; b[5] = 0x3C;
            BitConverter.GetBytes(length).CopyTo(b, 8);
            BitConverter.GetBytes((short)time.Year).CopyTo(b, 12);
            b[14] = (byte)time.Day; b[15] = (byte)time.Month; b[16] = (byte)time.Minute;
            b[17] = (byte)time.Hour; b[19] = (byte)time.Second;
            // The header parser test expects these two bytes to read back as machine code "2234".
            b[28] = 0x34; b[29] = 0x22;
            b[52] = status; b[53] = flags;
            BitConverter.GetBytes(rate).CopyTo(b, 54);
            return b;
        }

        /// <summary>A real JPEG whose first 64 bytes are the recorder header.</summary>
        internal static byte[] Image3016(DateTime time, byte flags)
        {
            // The bitmap is blank, but its width (32) is what the sequence test later reads back
            // from the decoded channel image.
            MemoryStream jpeg = new MemoryStream();
            using (Bitmap bmp = new Bitmap(32, 24))
            {
                bmp.Save(jpeg, ImageFormat.Jpeg);
            }
            byte[] body = jpeg.ToArray();
            // The body's own 2-byte start marker is dropped because the header already begins with
            // one, so the total is 64 + body - 2. For a 700-byte body that is 762, the value
            // written into the length field at offset 8.
            byte[] image = new byte[62 + body.Length];
            Header3016(image.Length, time, 0, flags, 1).CopyTo(image, 0);
            Array.Copy(body, 2, image, 64, body.Length - 2);
            return image;
        }

        /// <summary>
        /// Wraps the bytes in an ImageSource, which is what every SetData overload reads from, and
        /// returns the parser's verdict.
        /// </summary>
        private static bool Parse(JpegHeader3016 parser, byte[] data)
        {
            ImageSource source = new ImageSource();
            source.memStream = new MemoryStream(data);
            return parser.SetData(source);
        }

        /// <summary>Serves one reply to each request on a free port of 127.0.0.1.</summary>
        private static string Serve(Action<Socket> reply)
        {
            // Port 0 makes the system pick a free port, which the caller learns from the returned
            // "host:port" string.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                // Accepts one connection only, reads at most 4096 bytes of the request in one
                // Receive, replies, and then stops listening. Each Serve call therefore answers a
                // single request.
                using (Socket s = listener.AcceptSocket())
                {
                    s.Receive(new byte[4096]);
                    reply(s);
                }
                listener.Stop();
            }) { IsBackground = true }.Start();
            return "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>An HTTP server on a free port of 127.0.0.1 that answers each request through reply.</summary>
        internal static HttpListener Listen(Action<HttpListenerContext> reply, out int port)
        {
            // Opens a listener on port 0 only to learn a free port number, then releases it so
            // that HttpListener can bind the same number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    // The loop ends only when GetContext or reply throws, for example once the
                    // caller closes the listener. The catch keeps that exception from ending the
                    // test process.
                    while (true)
                    {
                        HttpListenerContext c = listener.GetContext();
                        reply(c);
                        // Closing the response sends it, so reply only needs to write the body.
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static Action<Socket> Ok(byte[] body)
        {
            return s =>
            {
                // HTTP/1.0 with a Content-Length lets the client read exactly the body and then
                // see the connection close.
                s.Send(System.Text.Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: " + body.Length + "\r\n\r\n"));
                s.Send(body);
            };
        }

        [Fact]
        public void Header3016ReadsTimeStatusAndPlayBits()
        {
            DateTime t = new DateTime(2026, 3, 7, 9, 5, 2);
            JpegHeader3016 h = new JpegHeader3016();
            // Status byte 3 should read as EOF. Flag bits 0x01, 0x02, 0x08 and 0x10 should give
            // recording, playing and disk full but not forwarding, and the rate of 4 is expected
            // back as -4.
            Assert.True(Parse(h, Header3016(64, t, 3, 0x01 | 0x02 | 0x08 | 0x10, 4)));
            Assert.Equal(t, h.DateAndTime);
            Assert.Equal(64u, h.Length);
            Assert.Equal("2234", h.MachineCode);
            Assert.Equal(ImageStatus.EOF, h.Status);
            Assert.True(h.Recording && h.Playing && h.IsDiskFull);
            Assert.False(h.Forwarding);
            Assert.Equal((short)-4, h.PlayRate);

            // Both buffers are refused: 63 bytes is one short of a header, and 64 zero bytes lack
            // the header's leading marker bytes.
            Assert.False(Parse(new JpegHeader3016(), new byte[63]));
            Assert.False(Parse(new JpegHeader3016(), new byte[64]));
        }

        [Fact]
        public void Header3014ReadsItsOwnAlarmAndModeBytes()
        {
            // Starts from the 3016 layout but sets bytes 31, 35 and 46, which the 3014 parser
            // reads for rate, alarms and mode. Status 9 is expected to read as Normal.
            byte[] b = Header3016(64, DateTime.Now, 9, 0x04, 0);
            b[35] = 0x11; b[46] = 0x17; b[31] = 200;
            JpegHeader3014 h = new JpegHeader3014();
            Assert.True(Parse(h, b));
            Assert.True(h.SensorAlarm && h.MotionAlarm && h.Playing);
            Assert.False(h.Paused || h.Recording || h.DVRPlaying || h.VideolossAlarm);
            Assert.Equal(ImageStatus.Normal, h.Status);
            Assert.Equal((short)200, h.PlayRate);
        }

        [Fact]
        public void GopHeaderIsReadInOrderAndChecked()
        {
            // The stream is GOPHeaderSize zero bytes long, so the fields that are not written stay
            // zero.
            MemoryStream s = new MemoryStream(new byte[DvrGopHeader.GOPHeaderSize]);
            BinaryWriter w = new BinaryWriter(s);
            w.Write(System.Text.Encoding.ASCII.GetBytes("LIVS"));
            w.Write(0); w.Write(1000); w.Write((short)2005);
            // The date bytes follow the same order as Header3016: day 7, month 3, minute 5, hour
            // 9, a skipped byte, second 2. This is why GetDateStr gives "2005-3-7 9:5:2", with no
            // zero padding.
            w.Write(new byte[] { 7, 3, 5, 9, 0, 2, 1, 30 });
            w.Write((short)15); w.Write(42);
            // Width and height are read from offset 180 onward, past the fields written in
            // sequence above.
            s.Position = 180; w.Write((short)352); w.Write((short)240);
            s.Position = 0;
            DvrGopHeader h = DvrGopHeaderOperator.CreateDvrGopHeader(s);
            Assert.NotNull(h);
            Assert.Equal("LIVS", h.tag);
            Assert.Equal(42, h.gopID);
            Assert.Equal(352, h.imageWidth);
            Assert.Equal("2005-3-7 9:5:2", DvrGopHeaderOperator.GetDateStr(h));

            // Changing frameCount on a header that was read successfully makes the check fail. A
            // stream of 255 zero bytes yields null instead of a header.
            h.frameCount = 31;
            Assert.False(DvrGopHeaderOperator.CheckDvrGopHeader(h));
            Assert.Null(DvrGopHeaderOperator.CreateDvrGopHeader(new MemoryStream(new byte[255])));
        }

        [Fact]
        public void MachineCodeRules()
        {
            Assert.True(DVRUtil.IsSupportMpeg4("1348"));
            Assert.False(DVRUtil.IsSupportMpeg4("1340"));
            Assert.True(DVRUtil.IsNeedDivideImage("1346"));
            Assert.False(DVRUtil.IsNeedDivideImage("1347"));
            string code = "1346";
            // The code is passed by ref and rewritten in place: "1346" becomes "1345".
            DVRUtil.MergeMachineCode(ref code);
            Assert.Equal("1345", code);
            // FixTimeFormat keeps the part before the '/' and returns null when there is no '/'.
            Assert.Equal("12:30:45", DVRUtil.FixTimeFormat("12:30:45/3"));
            Assert.Null(DVRUtil.FixTimeFormat("12:30:45"));
        }

        [Fact]
        public void TestConnectAnswersOkNeedProxyOrTimeout()
        {
            string[] host = Serve(Ok(System.Text.Encoding.ASCII.GetBytes("OK 2234"))).Split(':');
            // A reply with 200 and a body that contains "OK" counts as a recorder.
            Assert.Equal(HttpStatus.OK, DVRUtil.TestConnect(host[0], int.Parse(host[1]), null, 3000));

            host = Serve(s => s.Send(System.Text.Encoding.ASCII.GetBytes(
                "HTTP/1.0 407 Proxy Authentication Required\r\nContent-Length: 0\r\n\r\n"))).Split(':');
            Assert.Equal(HttpStatus.NeedProxy, DVRUtil.TestConnect(host[0], int.Parse(host[1]), null, 3000));

            // a host that is no recorder: its reply lacks the OK, or is an error page
            host = Serve(Ok(System.Text.Encoding.ASCII.GetBytes("hello"))).Split(':');
            // Timeout is the answer for every case other than OK and proxy authentication: a body
            // without OK, an error status, a reply slower than the timeout, or a refused
            // connection.
            Assert.Equal(HttpStatus.Timeout, DVRUtil.TestConnect(host[0], int.Parse(host[1]), null, 3000));
            host = Serve(s => s.Send(System.Text.Encoding.ASCII.GetBytes(
                "HTTP/1.0 404 Not Found\r\nContent-Length: 0\r\n\r\n"))).Split(':');
            Assert.Equal(HttpStatus.Timeout, DVRUtil.TestConnect(host[0], int.Parse(host[1]), null, 3000));

            // The server sleeps 1500 ms, five times the 300 ms timeout, before closing without a
            // reply.
            host = Serve(s => Thread.Sleep(1500)).Split(':');
            Assert.Equal(HttpStatus.Timeout, DVRUtil.TestConnect(host[0], int.Parse(host[1]), null, 300));

            // a closed port: nothing listens there
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Assert.Equal(HttpStatus.Timeout, DVRUtil.TestConnect("127.0.0.1", port, null, 3000));
        }

        [Fact]
        public void NetRequestWaitsForItsOwnReply()
        {
            int port;
            HttpListener listener = Listen(c =>
            {
                byte[] body = System.Text.Encoding.ASCII.GetBytes("OK getmachinecode=2234");
                c.Response.ContentType = "text/html; charset=utf-8";
                c.Response.OutputStream.Write(body, 0, body.Length);
            }, out port);

            DVRNetRequest req = new DVRNetRequest("127.0.0.1", port, null);
            req.Timeout = 3000;
            try
            {
                // a text reply whose type names its charset
                Assert.Equal("OK getmachinecode=2234", req.WaitRequest("/vb.htm", "?getmachinecode"));
                // a DoRequest that has finished, and left the signal set
                req.DoRequest("/vb.htm", "?getmachinecode");
                // WaitOne can consume the signal, so Set restores it. The next WaitRequest then
                // starts with a signal already set and must still return its own reply, not the
                // earlier one.
                Assert.True(req.CompleteSignal.WaitOne(5000));
                req.CompleteSignal.Set();
                Assert.Equal("OK getmachinecode=2234", req.WaitRequest("/vb.htm", "?getmachinecode"));
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void SequenceReplySplitsIntoChannels()
        {
            DateTime t = new DateTime(2026, 12, 1, 8, 0, 0);
            byte[] one = Image3016(t, 0), two = Image3016(t.AddSeconds(1), 0);
            // The expected channel 2 and the motion state of the second image are expected to come
            // from this single byte.
            two[35] = 0x10;
            byte[] reply = new byte[one.Length + two.Length];
            one.CopyTo(reply, 0);
            two.CopyTo(reply, one.Length);

            SequenceImageData[] images;
            string message;
            // Both images arrive in one reply body and are split by the length field in each
            // header.
            Assert.True(new DVRImages3014().GetImages(new Uri("http://" + Serve(Ok(reply)) + "/seq"), 3000, out images, out message, null));
            Assert.Equal(2, images.Length);
            Assert.Equal(2, images[1].RealChannelID);
            Assert.Equal("12/01/2026 08:00:01", images[1].ImageRecordTime);
            Assert.Equal(ImgMotionAlarmState.Motioning, images[1].ImageMotionAlarmState);
            Assert.Equal(32, images[0].BitmapData.Width);

            // The first image now claims one byte more than the whole reply, so the split fails
            // and a non-empty message explains why.
            BitConverter.GetBytes(reply.Length + 1).CopyTo(reply, 8);
            Assert.False(new DVRImages3014().GetImages(new Uri("http://" + Serve(Ok(reply)) + "/seq"), 3000, out images, out message, null));
            Assert.NotEqual("", message);
        }

        [Fact]
        public void BlockingQueueIsBoundedAndTimesOut()
        {
            // Capacity 1: a second TryEnqueue returns false instead of blocking. Dequeue on an
            // empty queue throws QueueTimeoutException once its timeout in milliseconds passes.
            BlockingQueue q = new BlockingQueue(1);
            Assert.True(q.TryEnqueue("a"));
            Assert.False(q.TryEnqueue("b"));
            Assert.Equal("a", q.Dequeue(10));
            Assert.Throws<QueueTimeoutException>(() => q.Dequeue(10));
        }
    }
}
