// Stand-in for the maker's TellalixWaveLib sound library and the sound device, which this
// machine lacks: it keeps the sound and "plays" it for its length on a background thread.
using System;
using System.Threading;

namespace TellalixWaveLib
{
    public enum TellalixWaveFormat
    {
        WAVE_FORMAT_1M08
    }

    public class TellalixWaveWapper
    {
        public TellalixWaveWapper(byte[] buffer, TellalixWaveFormat format)
        {
            Buffer = buffer;
            Format = format;
        }

        public byte[] Buffer { get; private set; }

        public TellalixWaveFormat Format { get; private set; }
    }

    public class TellalixWavePlayer
    {
        private bool opened;

        public void InitialPlayer()
        {
            opened = true;
        }

        /// <summary>Returns at once; the sound (11 kHz, 8-bit mono) lasts on its own thread.</summary>
        public void PlayWave(TellalixWaveWapper wave)
        {
            if (!opened)
            {
                throw new InvalidOperationException("player not initialised");
            }
            int milliseconds = wave.Buffer.Length / 11;
            ThreadPool.QueueUserWorkItem(delegate { Thread.Sleep(milliseconds); });
        }

        public void DestoryPlayer()
        {
            opened = false;
        }
    }
}
