// Stand-in for the maker's Melralin.BlackBox library, which can't be had: only the members
// that lordaTor calls, written from its callers.
using System;
using System.Diagnostics;
using System.IO;

namespace Melralin.BlackBox
{
    public static class Util
    {
        public static int ParseInt32(string value, int defaultValue)
        {
            int result;
            return int.TryParse(value, out result) ? result : defaultValue;
        }

        public static bool IsStrNull(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// One flag a frame of a GOP: true marks a frame to skip so that only frameRate frames,
        /// spread evenly, are shown; with keepFirst the first frame is always shown.
        /// </summary>
        public static bool[] GetFixFrameRateFlags(int frameCount, int frameRate, bool keepFirst)
        {
            bool[] skip = new bool[Math.Max(frameCount, 0)];
            int shown = Math.Max(Math.Min(frameRate, frameCount), keepFirst && frameCount > 0 ? 1 : 0);
            for (int i = 0; i < skip.Length; i++)
            {
                skip[i] = true;
            }
            for (int k = 0; k < shown; k++)
            {
                skip[(int)((long)k * frameCount / shown)] = false;
            }
            return skip;
        }
    }

    public static class IO
    {
        /// <summary>Reads a little-endian number of 2 or 4 bytes.</summary>
        public static int ReadNumber(Stream stream, int size)
        {
            int result = 0;
            for (int i = 0; i < size; i++)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    throw new EndOfStreamException();
                }
                result |= b << (8 * i);
            }
            return result;
        }
    }

    public static class BitConverterEx
    {
        public static void PutNumToArray(byte[] buffer, int offset, int value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 4);
        }

        public static void PutNumToArray(byte[] buffer, int offset, short value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 2);
        }
    }

    public class HiPerfTimer
    {
        private readonly Stopwatch watch = new Stopwatch();

        public void Start()
        {
            watch.Reset();
            watch.Start();
        }

        public void Stop()
        {
            watch.Stop();
        }

        /// <summary>Milliseconds between Start and Stop.</summary>
        public double Duration
        {
            get { return watch.Elapsed.TotalMilliseconds; }
        }
    }
}
