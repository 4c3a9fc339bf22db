/*
 * Parses the 256-byte GOP header from the stream's current position. Multi-byte fields go through
 * IO.ReadNumber and single-byte fields through ReadByte. The header is then validated. It returns
 * null when the stream is too short, when reading throws, or when the check fails.
 */
using System;
using System.IO;
using System.Text;
using Melralin.BlackBox;

namespace lordaTor
{
	/// <summary>
	/// Summary description for DvrGopHeaderOperator.
	/// </summary>
	public class DvrGopHeaderOperator
	{
		public DvrGopHeaderOperator()
		{}

		//创建Gop header  如果失败 返回null
		public static DvrGopHeader CreateDvrGopHeader(Stream stream)
		{
			DvrGopHeader dvrGopHeader = null;

			// This compares the stream's whole length rather than the bytes left after the current
			// position.
			if (stream.Length >= DvrGopHeader.GOPHeaderSize)
			{
				try
				{
					dvrGopHeader = new DvrGopHeader();

					byte[] buffer = new byte[4];

					stream.Read(buffer, 0, 4);

					dvrGopHeader.tag = Encoding.ASCII.GetString(buffer, 0, 4);

					dvrGopHeader.resv1		= IO.ReadNumber(stream, 4);
					dvrGopHeader.size		= IO.ReadNumber(stream, 4);
					dvrGopHeader.year		= IO.ReadNumber(stream, 2);
					// The stream order is day, month, minute, hour, a reserved byte, then second,
					// which is why these lines do not follow the usual date order.
					dvrGopHeader.day		= stream.ReadByte();
					dvrGopHeader.month		= stream.ReadByte();
					dvrGopHeader.minute		= stream.ReadByte();
					dvrGopHeader.hour		= stream.ReadByte();
					dvrGopHeader.resv2		= stream.ReadByte();
					dvrGopHeader.second		= stream.ReadByte();

					dvrGopHeader.quality		= stream.ReadByte();
					dvrGopHeader.rate			= stream.ReadByte();
					dvrGopHeader.frameCount		= IO.ReadNumber(stream, 2);

					// The int result is widened to long before masking, so its 32 bits are read as
					// unsigned: a field of -1 becomes 4294967295.
					dvrGopHeader.gopID			= IO.ReadNumber(stream, 4) & 0xffffffff;

					dvrGopHeader.flags			= IO.ReadNumber(stream, 2);
					dvrGopHeader.checkSum		= IO.ReadNumber(stream, 2);
					for (int i = 0; i < 32; ++i)
					{
						dvrGopHeader.frameOffset[i] = IO.ReadNumber(stream, 4);
					}

					dvrGopHeader.checkSumIFrame = IO.ReadNumber(stream, 2);
					dvrGopHeader.channelFlags	= IO.ReadNumber(stream, 2);
					dvrGopHeader.audioOffset	= IO.ReadNumber(stream, 4);
					dvrGopHeader.audioSize		= IO.ReadNumber(stream, 4);
					dvrGopHeader.audioSampleRate= IO.ReadNumber(stream, 4);
					dvrGopHeader.sensorAlarmFlag= IO.ReadNumber(stream, 2);
					dvrGopHeader.motionAlarmFlag= IO.ReadNumber(stream, 2);
					dvrGopHeader.imageWidth		= IO.ReadNumber(stream, 2);
					dvrGopHeader.imageHeight	= IO.ReadNumber(stream, 2);
					dvrGopHeader.imageDivBlock	= stream.ReadByte();
					dvrGopHeader.tvSystem	    = stream.ReadByte();

					stream.Read(dvrGopHeader.resv, 0, 70);

					if (!CheckDvrGopHeader(dvrGopHeader))
					{
						dvrGopHeader = null;
					}
				}
				catch (Exception)
				{
					dvrGopHeader = null;
				}
			}

			return dvrGopHeader;
		}

		public static bool CheckDvrGopHeader(DvrGopHeader header)
		{
			bool valid = true;

			// A header is valid only with 1 to 30 frames, a non-negative GOP id and a positive
			// width and height.
			if ((header.frameCount <= 0) || (header.frameCount > 30) || (header.gopID < 0) ||
					(header.imageWidth <= 0) || (header.imageHeight <= 0) )
			{
				valid = false;
			}

			return valid;
		}

		/// <summary>
		/// Fields are not zero-padded, so a minute of 5 prints as "5"; a null header gives an empty
		/// string.
		/// </summary>
		public static string GetDateStr(DvrGopHeader header)
		{
			if(header != null)
			{
				return header.year + "-" + header.month + "-" +
					header.day + " " + header.hour + ":" +
					header.minute + ":" + header.second;
			}
			else
			{
				return "";
			}
		}
	}
}
