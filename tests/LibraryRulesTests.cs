using System;
using System.IO;
using lordaTor;
using Xunit;

namespace Tests
{
    public class LibraryRulesTests
    {
        internal static byte[] Header3016(int length, DateTime time, byte status, byte flags, short rate)
        {
            byte[] b = new byte[64];
            b[0] = 0xFF; b[1] = 0xD8; b[2] = 0xFF; b[3] = 0xE0; b[4] = 0x00; b[5] = 0x3C;
            BitConverter.GetBytes(length).CopyTo(b, 8);
            BitConverter.GetBytes((short)time.Year).CopyTo(b, 12);
            b[14] = (byte)time.Day; b[15] = (byte)time.Month; b[16] = (byte)time.Minute;
            b[17] = (byte)time.Hour; b[19] = (byte)time.Second;
            b[28] = 0x34; b[29] = 0x22;
            b[52] = status; b[53] = flags;
            BitConverter.GetBytes(rate).CopyTo(b, 54);
            return b;
        }

        private static JpegHeader3016 Parse(JpegHeader3016 parser, byte[] data)
        {
            ImageSource source = new ImageSource();
            source.memStream = new MemoryStream(data);
            Assert.True(parser.SetData(source));
            return parser;
        }

        [Fact]
        public void Header3016ReadsTimeStatusAndPlayBits()
        {
            DateTime t = new DateTime(2026, 3, 7, 9, 5, 2);
            JpegHeader3016 h = Parse(new JpegHeader3016(), Header3016(64, t, 3, 0x01 | 0x02 | 0x08 | 0x10, 4));
            Assert.Equal(t, h.DateAndTime);
            Assert.Equal(64u, h.Length);
            Assert.Equal("2234", h.MachineCode);
            Assert.Equal(ImageStatus.EOF, h.Status);
            Assert.True(h.Recording && h.Playing && h.IsDiskFull);
            Assert.False(h.Forwarding);
            Assert.Equal((short)-4, h.PlayRate);
        }
    }
}
