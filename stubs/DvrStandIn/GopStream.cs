// Part of the recorder stand-in: the /dms GOP stream of the MPEG-4 models (1345-1348) that
// lordaTor's DVRVideoReceiver reads. The frames are cut from quad.m4v beside this file, a short
// clip made with ffmpeg (README): 352x240, ten frames a GOP, its four quarters four channels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DvrStandIn
{
    public class GopStream
    {
        public const int HeaderSize = 256, Width = 352, Height = 240;

        /// <summary>The stand-in's recording: this many GOPs of one second from RecordStart.</summary>
        public const int RecordedGops = 600;
        public static readonly DateTime RecordStart = DateTime.Today.AddHours(8);

        private readonly byte[] clip;
        // Each GOP of the clip: the start of its VOL, the start of each frame, and its end.
        private readonly List<List<int>> gops = new List<List<int>>();
        private readonly int divBlock;
        private int cursor;
        private uint gopId;

        public GopStream(byte[] clip, int divBlock)
        {
            this.clip = clip;
            this.divBlock = divBlock;
            List<int> gop = null;
            for (int i = 0; i + 3 < clip.Length; i++)
            {
                if (clip[i] != 0 || clip[i + 1] != 0 || clip[i + 2] != 1)
                    continue;
                if (clip[i + 3] == 0xB0)            // a VOL begins the next GOP
                {
                    gop = new List<int> { i };
                    gops.Add(gop);
                }
                else if (clip[i + 3] == 0xB6)       // a frame
                {
                    gop.Add(i);
                }
            }
            foreach (List<int> g in gops)
                g.Add(g == gop ? clip.Length : gops[gops.IndexOf(g) + 1][0]);
        }

        /// <summary>
        /// Answers one /dms request: live, ?timesearch=time, or ?playback=[entry]:skip, each
        /// with ifrmonly for I-frames alone. mp4Status is the x-mp4-status header.
        /// </summary>
        public byte[] Next(string query, out string mp4Status)
        {
            Dictionary<string, string> q = new Dictionary<string, string>();
            foreach (string part in (query ?? "").TrimStart('?').Split('&'))
            {
                string[] kv = part.Split(new[] { '=' }, 2);
                q[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }

            DateTime time = DateTime.Now;
            int index = (int)gopId;
            mp4Status = "LIVE-OK";
            string arg;
            if (q.TryGetValue("timesearch", out arg) || q.TryGetValue("playback", out arg))
            {
                if (q.ContainsKey("timesearch"))
                {
                    DateTime at;
                    if (!DateTime.TryParseExact(arg, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out at)
                        && !DateTime.TryParse(arg, CultureInfo.InvariantCulture, DateTimeStyles.None, out at))
                        at = RecordStart;
                    cursor = (int)Math.Floor((at - RecordStart).TotalSeconds);
                }
                else
                {
                    string[] es = arg.Split(':');
                    int skip;
                    cursor = es[0].Length > 0 ? int.Parse(es[0])
                        : cursor + (es.Length > 1 && int.TryParse(es[1], out skip) ? skip : 1);
                }
                mp4Status = "PLAY-OK";
                if (cursor >= RecordedGops)
                {
                    cursor = RecordedGops - 1;
                    mp4Status = "PLAY-END";
                }
                else if (cursor < 0)
                {
                    cursor = 0;
                    mp4Status = "PLAY-TOP";
                }
                time = RecordStart.AddSeconds(cursor);
                index = cursor;
            }
            gopId++;
            return Build(gops[index % gops.Count], q.ContainsKey("ifrmonly"), time, mp4Status.StartsWith("LIVE"));
        }

        /// <summary>The 256-byte header as DvrGopHeaderOperator reads it, then the VOL and frames.</summary>
        private byte[] Build(List<int> gop, bool iFrameOnly, DateTime time, bool live)
        {
            int frames = iFrameOnly ? 1 : gop.Count - 2;
            int end = gop[frames + 1];
            byte[] b = new byte[HeaderSize + end - gop[0]];
            Encoding.ASCII.GetBytes(live ? "LIVS" : "LIVR").CopyTo(b, 0);
            BitConverter.GetBytes(b.Length).CopyTo(b, 8);
            BitConverter.GetBytes((short)time.Year).CopyTo(b, 12);
            b[14] = (byte)time.Day; b[15] = (byte)time.Month; b[16] = (byte)time.Minute;
            b[17] = (byte)time.Hour; b[19] = (byte)time.Second;
            b[20] = 2;                                            // quality
            b[21] = (byte)(gop.Count - 2);                        // frames a second
            BitConverter.GetBytes((short)frames).CopyTo(b, 22);
            BitConverter.GetBytes(gopId).CopyTo(b, 24);
            for (int i = 0; i <= frames + 1; i++)                 // offsets of the VOL, the frames, the end
                BitConverter.GetBytes(HeaderSize + gop[i] - gop[0]).CopyTo(b, 32 + 4 * i);
            BitConverter.GetBytes((short)0x0F).CopyTo(b, 162);    // all four channels have video
            BitConverter.GetBytes((short)Width).CopyTo(b, 180);
            BitConverter.GetBytes((short)Height).CopyTo(b, 182);
            b[184] = (byte)divBlock;
            Array.Copy(clip, gop[0], b, HeaderSize, end - gop[0]);
            return b;
        }
    }
}
