// Replacement for the AviFile wrapper of the Windows AVI library, which this machine lacks. It
// writes and reads plain RIFF AVI files itself: one video stream of JPEG (MJPG) or 24-bit (DIB)
// frames, with the index that other players use. Only the members that frmBackup calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AviFile
{
    /// <summary>An AVI file: a new one to write (open = false) or an existing one to read.</summary>
    public class AviManager
    {
        private FileStream file;
        private VideoStream stream;
        private readonly bool writing;

        public AviManager(string fileName, bool open)
        {
            writing = !open;
            if (open)
            {
                file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                try
                {
                    stream = VideoStream.Read(file);
                }
                catch
                {
                    file.Close();
                    throw;
                }
            }
            else
            {
                file = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            }
        }

        /// <summary>Starts the file's video stream; its frame size is that of firstFrame, its first frame.</summary>
        public VideoStream AddVideoStream(bool isCompressed, double frameRate, Bitmap firstFrame)
        {
            if (!writing || stream != null)
            {
                throw new InvalidOperationException("The file already has its video stream.");
            }
            // With isCompressed, the stub always writes MJPG frames and shows no dialog. AviFile,
            // by contrast, asks for the codec and its options in the Windows compression dialog.
            stream = new VideoStream(file, isCompressed ? VideoStream.MJPG : 0, frameRate, firstFrame.Width, firstFrame.Height);
            stream.AddFrame(firstFrame);
            return stream;
        }

        public VideoStream GetVideoStream()
        {
            if (stream == null)
            {
                throw new InvalidOperationException("The file has no video stream.");
            }
            return stream;
        }

        /// <summary>A written file gets its index and final headers here.</summary>
        public void Close()
        {
            if (file == null)
            {
                return;
            }
            if (writing && stream != null)
            {
                stream.Finish();
            }
            file.Close();
            file = null;
        }

        /// <summary>Writes a new file holding the stream's frames, unchanged, at the stream's frame rate.</summary>
        public static void MakeFileFromStream(string fileName, EditableVideoStream source)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
            {
                VideoStream copy = new VideoStream(fs, source.compression, source.FrameRate, source.Width, source.Height);
                for (int i = 0; i < source.CountFrames; i++)
                {
                    copy.AddChunk(source.ReadChunk(i));
                }
                copy.Finish();
            }
        }
    }

    /// <summary>The video stream of an AVI file.</summary>
    public class VideoStream
    {
        internal const uint MJPG = 0x47504A4D;
        // RIFF, hdrl (avih, strl with strh and strf) and the movi list header: the bytes before the frames.
        private const int HeaderSize = 224;

        internal FileStream file;
        internal uint compression;
        protected double frameRate;
        private int width;
        private int height;
        private List<long> offsets = new List<long>();
        private List<int> sizes = new List<int>();
        private int largest;

        internal VideoStream(FileStream file, uint compression, double frameRate, int width, int height)
        {
            this.file = file;
            this.compression = compression;
            this.frameRate = frameRate;
            this.width = width;
            this.height = height;
            if (file.CanWrite)
            {
                file.SetLength(0);
                WriteHeaders();
            }
        }

        protected VideoStream(VideoStream source)
            : this(source.file, source.compression, source.frameRate, source.width, source.height)
        {
            offsets = source.offsets;
            sizes = source.sizes;
        }

        public int CountFrames { get { return offsets.Count; } }

        public double FrameRate { get { return frameRate; } }

        public int Width { get { return width; } }

        public int Height { get { return height; } }

        /// <summary>Appends a frame, scaled to the stream's frame size when it differs.</summary>
        public void AddFrame(Bitmap frame)
        {
            Bitmap sized = frame;
            if (frame.Width != width || frame.Height != height || frame.PixelFormat != PixelFormat.Format24bppRgb)
            {
                sized = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(sized))
                {
                    g.DrawImage(frame, 0, 0, width, height);
                }
            }
            try
            {
                AddChunk(compression == MJPG ? EncodeJpeg(sized) : EncodeDib(sized));
            }
            finally
            {
                if (sized != frame)
                {
                    sized.Dispose();
                }
            }
        }

        /// <summary>The frame at the position, decoded.</summary>
        public Bitmap GetBitmap(int position)
        {
            // The stub decodes only DIB frames and frames that GDI+ can open as an image, such as
            // the JPEG chunks it writes itself. AviFile, by contrast, decompresses frames through
            // the codecs installed in Windows.
            byte[] data = ReadChunk(position);
            if (compression == 0)
            {
                return DecodeDib(data);
            }
            using (MemoryStream ms = new MemoryStream(data))
            using (Image img = Image.FromStream(ms))
            {
                return new Bitmap(img);
            }
        }

        internal void AddChunk(byte[] data)
        {
            lock (file)
            {
                file.Seek(0, SeekOrigin.End);
                BinaryWriter w = new BinaryWriter(file);
                w.Write(Encoding.ASCII.GetBytes(compression == MJPG ? "00dc" : "00db"));
                w.Write(data.Length);
                offsets.Add(file.Position);
                sizes.Add(data.Length);
                w.Write(data);
                if (data.Length % 2 == 1)
                {
                    w.Write((byte)0);
                }
                w.Flush();
                largest = Math.Max(largest, data.Length);
            }
        }

        internal byte[] ReadChunk(int position)
        {
            lock (file)
            {
                byte[] data = new byte[sizes[position]];
                file.Seek(offsets[position], SeekOrigin.Begin);
                int read = 0;
                while (read < data.Length)
                {
                    int n = file.Read(data, read, data.Length - read);
                    if (n <= 0)
                    {
                        throw new EndOfStreamException();
                    }
                    read += n;
                }
                return data;
            }
        }

        /// <summary>Writes the index after the frames, then the headers again with the totals.</summary>
        internal void Finish()
        {
            lock (file)
            {
                file.Seek(0, SeekOrigin.End);
                long moviEnd = file.Position;
                BinaryWriter w = new BinaryWriter(file);
                w.Write(Encoding.ASCII.GetBytes("idx1"));
                w.Write(offsets.Count * 16);
                for (int i = 0; i < offsets.Count; i++)
                {
                    w.Write(Encoding.ASCII.GetBytes(compression == MJPG ? "00dc" : "00db"));
                    w.Write(0x10);
                    // Offsets count from the "movi" list type, as players expect.
                    w.Write((int)(offsets[i] - 8 - (HeaderSize - 4)));
                    w.Write(sizes[i]);
                }
                w.Flush();
                WriteHeaders();
                BinaryWriter h = new BinaryWriter(file);
                file.Seek(4, SeekOrigin.Begin);
                h.Write((int)(file.Length - 8));
                file.Seek(HeaderSize - 8, SeekOrigin.Begin);
                h.Write((int)(moviEnd - HeaderSize + 4));
                h.Flush();
            }
        }

        private void WriteHeaders()
        {
            int scale = frameRate == Math.Floor(frameRate) ? 1 : 1000;
            int rate = (int)Math.Round(frameRate * scale);
            int frames = offsets.Count;
            file.Seek(0, SeekOrigin.Begin);
            BinaryWriter w = new BinaryWriter(file);
            Action<string> id = s => w.Write(Encoding.ASCII.GetBytes(s));
            id("RIFF"); w.Write(HeaderSize - 8); id("AVI ");
            id("LIST"); w.Write(192); id("hdrl");
            id("avih"); w.Write(56);
            w.Write((int)Math.Round(1000000 / frameRate)); w.Write(0); w.Write(0); w.Write(0x10);
            w.Write(frames); w.Write(0); w.Write(1); w.Write(largest);
            w.Write(width); w.Write(height); w.Write(new byte[16]);
            id("LIST"); w.Write(116); id("strl");
            id("strh"); w.Write(56);
            id("vids"); w.Write(compression == MJPG ? compression : 0); w.Write(0); w.Write(0); w.Write(0);
            w.Write(scale); w.Write(rate); w.Write(0); w.Write(frames); w.Write(largest); w.Write(-1); w.Write(0);
            w.Write((short)0); w.Write((short)0); w.Write((short)width); w.Write((short)height);
            id("strf"); w.Write(40);
            w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)24);
            w.Write(compression); w.Write(Stride(width) * height); w.Write(new byte[16]);
            id("LIST"); w.Write(4); id("movi");
            w.Flush();
        }

        private static int Stride(int width)
        {
            return (width * 3 + 3) & ~3;
        }

        private static byte[] EncodeJpeg(Bitmap frame)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                frame.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        // A DIB is stored bottom-up, each row padded to four bytes.
        private static byte[] EncodeDib(Bitmap frame)
        {
            int stride = Stride(frame.Width);
            byte[] data = new byte[stride * frame.Height];
            BitmapData bd = frame.LockBits(new Rectangle(0, 0, frame.Width, frame.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                for (int y = 0; y < frame.Height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride),
                        data, (frame.Height - 1 - y) * stride, frame.Width * 3);
                }
            }
            finally
            {
                frame.UnlockBits(bd);
            }
            return data;
        }

        private Bitmap DecodeDib(byte[] data)
        {
            int stride = Stride(width);
            Bitmap frame = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData bd = frame.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data, (height - 1 - y) * stride,
                        new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), width * 3);
                }
            }
            finally
            {
                frame.UnlockBits(bd);
            }
            return frame;
        }

        /// <summary>Reads the first video stream's format and frames of an AVI file.</summary>
        internal static VideoStream Read(FileStream file)
        {
            BinaryReader r = new BinaryReader(file);
            if (ReadId(r) != "RIFF" | r.ReadInt32() < 4 | ReadId(r) != "AVI ")
            {
                throw new InvalidDataException("Not an AVI file.");
            }
            VideoStream vs = null;
            bool video = false;
            while (file.Position + 8 <= file.Length)
            {
                string ckid = ReadId(r);
                long size = r.ReadUInt32();
                long next = file.Position + size + (size % 2);
                if (ckid == "LIST")
                {
                    string type = ReadId(r);
                    if (type != "movi")
                    {
                        continue;
                    }
                    if (vs == null)
                    {
                        break;
                    }
                    ReadFrames(r, vs, file.Position + size - 4);
                }
                else if (ckid == "strh")
                {
                    video = vs == null && ReadId(r) == "vids";
                    if (video)
                    {
                        r.ReadBytes(16);
                        int scale = r.ReadInt32();
                        int rate = r.ReadInt32();
                        vs = new VideoStream(file, 0, scale == 0 ? 0 : (double)rate / scale, 0, 0);
                    }
                }
                else if (ckid == "strf" && video)
                {
                    r.ReadInt32();
                    vs.width = r.ReadInt32();
                    vs.height = Math.Abs(r.ReadInt32());
                    r.ReadInt16();
                    r.ReadInt16();
                    vs.compression = r.ReadUInt32();
                    video = false;
                }
                file.Seek(next, SeekOrigin.Begin);
            }
            if (vs == null || vs.width == 0 || vs.frameRate <= 0)
            {
                throw new InvalidDataException("The file has no video stream.");
            }
            return vs;
        }

        private static void ReadFrames(BinaryReader r, VideoStream vs, long end)
        {
            while (r.BaseStream.Position + 8 <= end)
            {
                string ckid = ReadId(r);
                long size = r.ReadUInt32();
                if (ckid == "LIST")
                {
                    r.ReadBytes(4);
                    continue;
                }
                if (ckid.StartsWith("00") && (ckid.EndsWith("dc") || ckid.EndsWith("db")) && size > 0)
                {
                    vs.offsets.Add(r.BaseStream.Position);
                    vs.sizes.Add((int)size);
                }
                r.BaseStream.Seek(size + (size % 2), SeekOrigin.Current);
            }
        }

        private static string ReadId(BinaryReader r)
        {
            return Encoding.ASCII.GetString(r.ReadBytes(4));
        }
    }

    /// <summary>A read stream whose frame rate may be changed before it is written to a new file.</summary>
    public class EditableVideoStream : VideoStream
    {
        public EditableVideoStream(VideoStream source)
            : base(source)
        {
        }

        public new double FrameRate
        {
            get { return frameRate; }
            set { frameRate = value; }
        }
    }

    /// <summary>Shows a stream's frames in a picture box at the stream's frame rate, on its own thread,
    /// and writes each frame's index into the feedback control.</summary>
    public class AviPlayer
    {
        private readonly VideoStream stream;
        private readonly PictureBox picture;
        private readonly Control feedback;
        private Thread thread;
        private volatile bool stop;

        public AviPlayer(VideoStream stream, PictureBox picture, Control frameIndexFeedback)
        {
            this.stream = stream;
            this.picture = picture;
            this.feedback = frameIndexFeedback;
        }

        public bool IsRunning
        {
            get { return thread != null && thread.IsAlive; }
        }

        public void Play()
        {
            if (IsRunning)
            {
                return;
            }
            stop = false;
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            stop = true;
            if (thread != null)
            {
                thread.Join();
            }
        }

        private void Run()
        {
            int delay = (int)(1000 / stream.FrameRate);
            for (int i = 0; i < stream.CountFrames && !stop; i++)
            {
                Bitmap frame = stream.GetBitmap(i);
                int index = i;
                picture.BeginInvoke((MethodInvoker)delegate
                {
                    Image old = picture.Image;
                    picture.Image = frame;
                    if (old != null)
                    {
                        old.Dispose();
                    }
                    feedback.Text = index.ToString();
                });
                Thread.Sleep(delay);
            }
        }
    }
}
