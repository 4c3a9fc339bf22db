/*
 * Wraps a single shared wave player behind static methods. InitProxy must run first: it loads the
 * embedded alarm sound and creates and starts the player. PlayWave and PlayAlarm throw until that
 * has happened. DestoryProxy releases the player and clears it, so later play calls throw again
 * until InitProxy is called.
 */
using System;
using System.IO;
using System.Reflection;

using TellalixWaveLib;

namespace lordaTor.AudioPlayer
{
	public class AudioPlayerProxy
	{
        static private TellalixWaveWapper m_AlarmSoundWapper = null;
        static private TellalixWavePlayer wavePlayer = null;

        #region Member functions

        public static void InitProxy()
        {
            // The alarm sound is wrapped once here and the same wrapper is reused by every
            // PlayAlarm call.
            m_AlarmSoundWapper = new TellalixWaveWapper(TransferRscToArray(@"lordaTor.AudioPlayer.alarmring.wav"),
                                                                                    TellalixWaveFormat.WAVE_FORMAT_1M08);

            wavePlayer = new TellalixWavePlayer();
            wavePlayer.InitialPlayer();
        }

        public static void DestoryProxy()
        {
            // Calling this before InitProxy, or a second time, does nothing because the player is
            // already null.
            if (wavePlayer != null)
            {
                wavePlayer.DestoryPlayer();
                wavePlayer = null;
            }
        }

        public static void PlayWave(byte[] audioBuffer, TellalixWaveFormat format)
        {
            if( wavePlayer != null)
            {
                wavePlayer.PlayWave(new TellalixWaveWapper(audioBuffer, format));
            }
            else
            {
                throw new Exception("[AudioPlayerProxy] not be initialed!");
            }
        }


        public static void PlayAlarm()
        {
            if( wavePlayer != null)
            {
                wavePlayer.PlayWave(m_AlarmSoundWapper);
            }
            else
            {
                throw new Exception("[AudioPlayerProxy] not be initialed!");
            }
        }

        /// <summary>
        /// Reads a whole embedded resource into a byte array. The name must be the full manifest
        /// name, including its namespace prefix. An unknown name throws.
        /// </summary>
        public static byte[] TransferRscToArray(string WaveResourceName)
		{
			Stream WaveStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(WaveResourceName);
			if (WaveStream == null) 
			{
				throw new Exception("Unable to find specified Resource");
			}

			byte[] WaveArray = new byte[(int)WaveStream.Length];
			WaveStream.Position = 0;
			WaveStream.Read(WaveArray, 0, (int)WaveStream.Length);
			WaveStream.Close();

            return WaveArray;
		}

        #endregion
    }
}
