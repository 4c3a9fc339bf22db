/*
 * Fetches one HTTP reply from a recorder and cuts it into per-channel images, each a 64-byte
 * header followed by its data. It reads each piece's full length from the header (an Int32 in the
 * machine's byte order) and hands the piece to JpegHeader3014 for parsing. It then decodes the
 * same bytes into a Bitmap and turns the header flags into the states that SequenceImageData
 * holds. Any exception, including a bad length or header, makes it return false with the
 * exception's message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using Melralin.BlackBox.Socket;

namespace lordaTor
{
	/// <summary>
	/// Summary description for DVRImages3014.
	/// </summary>
	public class DVRImages3014:IDVRImages
	{
		public DVRImages3014()
		{
		}

		/// <summary>
		/// One reply holds the channels' images one after another, the first for channel 1; each
		/// starts with the 64-byte header whose bytes 8-11 give that image's whole length.
		/// </summary>
		public bool GetImages(Uri SequencePlayUri, int millisecondTimeOutInterval, out SequenceImageData[] ImageDataArray, out string ErrorResponseMessage, WebProxy wp)
		{
			// Set first so that a failure still leaves a non-null, empty array for the caller.
			ImageDataArray = new SequenceImageData[0];
			ErrorResponseMessage = "";
			try
			{
				byte[] reply = new DotNetHttpWrapper().Connect(SequencePlayUri.ToString(), wp, millisecondTimeOutInterval).GetStreamData().ToArray();
				System.Collections.ArrayList list = new System.Collections.ArrayList();
				// Stops once fewer than 64 bytes remain, so trailing bytes too short for a header
				// are ignored.
				for (int offset = 0; offset + 64 <= reply.Length; )
				{
					int length = BitConverter.ToInt32(reply, offset + 8);
					// A length under 64 is rejected, which also keeps a zero length from looping
					// forever at one offset. For a 200-byte reply whose first length is 120, the
					// next piece starts at 120 and may be at most 80 bytes.
					if (length < 64 || offset + length > reply.Length)
					{
						throw new InvalidDataException("bad image length " + length);
					}
					byte[] image = new byte[length];
					Array.Copy(reply, offset, image, 0, length);
					offset += length;

					ImageSource source = new ImageSource();
					source.memStream = new MemoryStream(image);
					JpegHeader3014 header = new JpegHeader3014();
					if (!header.SetData(source))
					{
						throw new InvalidDataException("bad image header");
					}
					// Paused wins over Playing, Playing over DVRPlaying, and Live is used only
					// when none of the three flags is set.
					ImgWorkStatus work = header.Paused ? ImgWorkStatus.Pause : header.Playing ? ImgWorkStatus.Play
						: header.DVRPlaying ? ImgWorkStatus.DVRPlay : ImgWorkStatus.Live;
					// The channel number is the piece's position in the reply, so the third image
					// becomes channel 3.
					list.Add(new SequenceImageData(new Bitmap(new MemoryStream(image)), list.Count + 1,
						header.DateAndTime.ToString("MM/dd/yyyy HH:mm:ss"), work, header.Status, header.PlayRate,
						header.JPEGHeader,
						header.Recording ? ImgRecordState.Recording : ImgRecordState.NoRecord,
						header.MotionAlarm ? ImgMotionAlarmState.Motioning : ImgMotionAlarmState.NoMotion,
						header.SensorAlarm ? ImgSensorAlarmState.SensorAlarming : ImgSensorAlarmState.NoSensorAlarm,
						header.VideolossAlarm ? (byte)1 : (byte)0));
				}
				ImageDataArray = (SequenceImageData[])list.ToArray(typeof(SequenceImageData));
				return true;
			}
			catch (Exception e)
			{
				ErrorResponseMessage = e.Message;
				return false;
			}
		}
	}
}
