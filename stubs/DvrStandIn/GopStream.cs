// Part of the recorder stand-in: the GOPs of the MPEG-4 models (1345-1348) that lordaTor's
// DVRVideoReceiver reads from /dms. The frames are cut from quad.m4v (embedded), a short clip
// made with ffmpeg (README): 352x240, ten frames a GOP, its four quarters four channels.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DvrStandIn
{
    public class GopStream
    {
        public const int HeaderSize = 256, Width = 352, Height = 240;

        private readonly byte[] clip;
        // Each GOP of the clip: the start of its VOL, the start of each frame, and its end.
        private readonly List<List<int>> gops = new List<List<int>>();

        public GopStream()
        {
            using (Stream s = typeof(GopStream).Assembly.GetManifestResourceStream("quad.m4v"))
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                clip = ms.ToArray();
            }
            for (int i = 0; i + 3 < clip.Length; i++)
            {
                if (clip[i] != 0 || clip[i + 1] != 0 || clip[i + 2] != 1) continue;
                if (clip[i + 3] == 0xB0)                            // a VOL begins a GOP
                {
                    if (gops.Count > 0) gops[gops.Count - 1].Add(i);
                    gops.Add(new List<int> { i });
                }
                else if (clip[i + 3] == 0xB6)                       // a frame
                {
                    gops[gops.Count - 1].Add(i);
                }
            }
            gops[gops.Count - 1].Add(clip.Length);
        }

        public int Count
        {
            get { return gops.Count; }
        }

        /// <summary>
        /// GOP index % Count of the clip: the 256-byte header as DvrGopHeaderOperator reads it,
        /// then the VOL and the frames (the I-frame alone with iFrameOnly). The flags hold a bit a
        /// channel: video present, sensor and motion alarms.
        /// </summary>
        public byte[] Build(int index, bool iFrameOnly, DateTime time, bool live, uint gopId, int divBlock,
            int channelFlags, int sensorFlags, int motionFlags)
        {
            List<int> gop = gops[(index % gops.Count + gops.Count) % gops.Count];
            int frames = iFrameOnly ? 1 : gop.Count - 2;
            int end = gop[frames + 1];
            byte[] b = new byte[HeaderSize + end - gop[0]];
            Encoding.ASCII.GetBytes(live ? "LIVS" : "LIVR").CopyTo(b, 0);
            BitConverter.GetBytes(b.Length).CopyTo(b, 8);
            BitConverter.GetBytes((short)time.Year).CopyTo(b, 12);
            b[14] = (byte)time.Day; b[15] = (byte)time.Month; b[16] = (byte)time.Minute;
            b[17] = (byte)time.Hour; b[19] = (byte)time.Second;
            b[20] = 2;                                              // quality
            b[21] = (byte)(gop.Count - 2);                          // frames a second
            BitConverter.GetBytes((short)frames).CopyTo(b, 22);
            BitConverter.GetBytes(gopId).CopyTo(b, 24);
            for (int i = 0; i <= frames + 1; i++)                   // offsets of the VOL, each frame, the end
                BitConverter.GetBytes(HeaderSize + gop[i] - gop[0]).CopyTo(b, 32 + 4 * i);
            BitConverter.GetBytes((short)channelFlags).CopyTo(b, 162);
            BitConverter.GetBytes((short)sensorFlags).CopyTo(b, 176);
            BitConverter.GetBytes((short)motionFlags).CopyTo(b, 178);
            BitConverter.GetBytes((short)Width).CopyTo(b, 180);
            BitConverter.GetBytes((short)Height).CopyTo(b, 182);
            b[184] = (byte)divBlock;
            Array.Copy(clip, gop[0], b, HeaderSize, end - gop[0]);
            return b;
        }
    }
}
