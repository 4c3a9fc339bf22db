// DvrStandIn: a plain stand-in for the network video recorder, a device this machine lacks.
// It keeps one recorder's state (channels, recording, alarms, disk, sessions, recordings and
// the text-insertion lists) and computes every reply from the request and that state.
//
//   mono DvrStandIn.exe <port> <machineCode> [user:password ...]      (default user admin:admin)
//   (with DVRSTANDIN_PARENT=<pid> in its environment it ends when that process ends)
//
// serves HTTP on 127.0.0.1:<port> (0: a free port; the first line written names it). Machine
// codes 2234, 2235, 2236: 16, 9, 4 channels. Query values are URL-escaped; times are
// yyyy/MM/dd HH:mm:ss; channels count from 1.
//
// /vb.htm?<command>[=<args>][&net_id=<id>]     text/html; "OK <command>[=<value>]", then a line
//     per list item; a refusal is "NG <command> <why>".
//   getmachinecode                  OK getmachinecode=2234
//   getnetid                        OK getnetid=<id>                  a new session
//   login=<user>,<password>         OK login=<right>                  ADMIN (first user) or USER
//   ... the rest need a logged-in net_id:
//   logout, destroynetid            OK logout, OK destroynetid
//   getchannelstate                 OK getchannelstate=<a 1 (open) or 0 (closed) a channel>
//   getinfo                         OK getinfo, then title=, firmware=, hardnumber=,
//                                   npterm=1 (NTSC) or 0 (PAL), channels=, support=<list>, ch<n>=<title>
//   getplaylist=<hdd>,<from>,<count>  OK getplaylist, then <index>=<id>,<hdd>,<type>,<channel>,
//                                   <start>,<end>; type REC, MOTION or SENSOR; end empty while it goes on
//   play=<hdd>,<id>, search=<time>  OK play=<time>, OK search=<time>: the session plays from there
//   pause=1|0, forward, reward      OK pause=1|0, OK forward=<rate> (1,2,4,8,16), OK reward=<rate> (-1..-16)
//   stop                            OK stop: back to live
//   record=1|0                      OK record=<entry id>, OK record=0
//   gettiphrase                     OK gettiphrase, then <n>=<text>, n = 1..100
//   settiphrase=<k>&value=<text>... OK settiphrase=<k>: phrases k, k+1, ... take the values
//   gettiexception                  OK gettiexception, then <n>=<count>,<reset>,<buzzer>,<flag>,
//                                   <notify>,<ftp>,<dwell>,<text>, n = 1..26
//   settiexception=<k>&value=<text>...   texts of rows k, k+1, ...
//   settiexceptionopt=<k>&value=<count>,<reset>,<buzzer>,<flag>,<notify>,<ftp>,<dwell>...
// /image.jpg?ch=<n>                 the channel's live image (status None while it is closed)
//   &net_id=<id>&play=f|r           the session's playback frame (r: played backwards)
//   &net_id=<id>&step=f|r           pauses and steps one frame (a second) first
//   &text=1                         text mode: the picture also shows phrase <n>
//   image/jpeg: FF D8, then APP0 FF E0 00 3C holding the rest of the 64-byte recorder header
//   (JpegHeader3016: length 8-11, record time 12-19, serial 20-23, machine code 28-29, quality
//   30, alarm bits 35, size 36-39, status 52 (EOF/TOP at the ends of the recording), record/
//   play/pause/reverse/disk-full bits 53, play rate 54-55), then the JPEG without its SOI.
// /standin?<key>=<value>[&...]      control for a run or a test, not a recorder command:
//   motion=<ch>,1|0  sensor=<ch>,1|0  diskfull=1|0  record=1|0  channel=<ch>,1|0 (open, closed)
//                                   OK standin
// /, /blank.htm                     small pages for the viewer's browser
//
// Another model adds its channel count (ChannelsOf), capabilities (Support), its paths (Serve)
// and its image (ModelImage: its header, with the picture).
//
// 1345, 1346 (4 channels in one picture) and 1347, 1348 (1 channel): MPEG-4 models.
// /dms[?ifrmonly]                   live: the next GOP (a second of video)
// /dms?timesearch=<time>            plays from that time: its GOP
// /dms?playback=[<entry id>]:<skip>[&ifrmonly]   the GOP <skip> seconds on (below 0: back), or
//                                   the first of that play-list entry; &net_id=<id> may follow
//   the 256-byte GOP header (DvrGopHeader: tag, size, time, frame count, GOP id, frame offsets
//   from the VOL on, video/sensor/motion bits a channel, size, division), the VOL, the frames;
//   headers x-mp4-status: LIVE-OK, PLAY-OK, PLAY-END, PLAY-TOP; x-machine-status: REC or STOP.
// 1240 (4 channels): /sequence.jpg[?net_id=<id>&play=f|r] every channel's image, channel 1
//   first, five a second; each with the JpegHeader3014 header (alarm bits 35, mode 46: 01
//   recording, 17 playing; rate 31). The alarm bits are the recorder's, in every channel's
//   image: bit ch-1 for each channel whose sensor is on, 0x10 while any channel has motion.
// 1340 (4 channels): /image.jpg with the JpegHeader3024 header (text index 20-21, record bit
//   34, alarm bits 35 as the 1240's, video 40, mode 47: 1 playing, 2 backwards, 3 paused, text exception 49
//   and its row 50), then an APP1 segment "JH" with the text inserted on that channel; the
//   index counts a channel's insertions.
//   /standin?text=<ch>,<text>       inserts a line of text (a cash register's, say) on a channel
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DvrStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: DvrStandIn <port> <machineCode> [user:password ...]");
                return 2;
            }
            string[] users = new string[Math.Max(1, args.Length - 2)];
            users[0] = "admin:admin";
            Array.Copy(args, 2, users, 0, args.Length - 2);
            Recorder recorder = new Recorder(args[1], users);
            using (Server server = new Server(recorder, int.Parse(args[0])))
            {
                Console.WriteLine("DvrStandIn " + args[1] + ", " + recorder.Channels + " channels, on http://127.0.0.1:" + server.Port + "/");
                // a test's stand-in ends with the test process named by DVRSTANDIN_PARENT
                string parent = Environment.GetEnvironmentVariable("DVRSTANDIN_PARENT");
                while (parent == null || File.Exists("/proc/" + parent + "/status"))
                {
                    Thread.Sleep(1000);
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// One HTTP reply.
    /// </summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "text/html";
        public byte[] Body;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static Reply Text(string text)
        {
            return new Reply { Body = Encoding.ASCII.GetBytes(text) };
        }
    }

    /// <summary>
    /// A request's query: its keys and unescaped values in order; the first key is the command.
    /// </summary>
    public class Query : List<KeyValuePair<string, string>>
    {
        public static Query Parse(string query)
        {
            Query q = new Query();
            foreach (string part in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int mark = part.IndexOf('=');
                string value = mark < 0 ? "" : Uri.UnescapeDataString(part.Substring(mark + 1).Replace('+', ' '));
                q.Add(new KeyValuePair<string, string>(mark < 0 ? part : part.Substring(0, mark), value));
            }
            return q;
        }

        public string this[string key]
        {
            get
            {
                foreach (KeyValuePair<string, string> kv in this)
                {
                    if (kv.Key == key) return kv.Value;
                }
                return null;
            }
        }

        public List<string> All(string key)
        {
            List<string> values = new List<string>();
            foreach (KeyValuePair<string, string> kv in this)
            {
                if (kv.Key == key) values.Add(kv.Value);
            }
            return values;
        }
    }

    /// <summary>
    /// HTTP/1.1 on 127.0.0.1, a connection a request; port 0 takes a free port.
    /// </summary>
    public class Server : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Recorder recorder;

        public int Port { get; private set; }

        public Server(Recorder recorder, int port)
        {
            this.recorder = recorder;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { Serve(client); });
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 10000;
                    string head = "";
                    byte[] buffer = new byte[4096];
                    while (!head.Contains("\r\n\r\n") && head.Length < 16384)
                    {
                        int n = stream.Read(buffer, 0, buffer.Length);
                        if (n <= 0) return;
                        head += Encoding.ASCII.GetString(buffer, 0, n);
                    }
                    string[] line = head.Substring(0, head.IndexOf('\r')).Split(' ');
                    string target = line.Length > 1 ? line[1] : "/";
                    int mark = target.IndexOf('?');
                    Reply reply = recorder.Serve(mark < 0 ? target : target.Substring(0, mark),
                        Query.Parse(mark < 0 ? "" : target.Substring(mark + 1)));
                    StringBuilder sb = new StringBuilder();
                    sb.Append("HTTP/1.1 ").Append(reply.Status).Append(reply.Status == 200 ? " OK" : " Not Found").Append("\r\n");
                    sb.Append("Content-Type: ").Append(reply.ContentType).Append("\r\n");
                    sb.Append("Content-Length: ").Append(reply.Body.Length).Append("\r\n");
                    foreach (KeyValuePair<string, string> h in reply.Headers)
                    {
                        sb.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
                    }
                    sb.Append("Cache-Control: no-cache\r\nConnection: close\r\n\r\n");
                    byte[] bytes = Encoding.ASCII.GetBytes(sb.ToString());
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Write(reply.Body, 0, reply.Body.Length);
                    stream.Flush();
                }
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// What one image shows; the model's header and picture are built from it.
    /// </summary>
    public class Frame
    {
        public int Channel;
        public DateTime Time;
        public byte Status;     // 0 normal, 1 none (closed), 3 EOF, 4 TOP
        public bool Recording, Playing, Paused, DiskFull, Motion, Sensor;
        public short Rate;      // signed: below 0 plays backwards
        public string Text = "";
        public int Width = 352, Height = 240;

        public string Key()
        {
            return string.Join("|", Channel, Time.Ticks, Status, Recording, Playing, Paused, DiskFull, Motion, Sensor, Rate, Text, Width, Height);
        }
    }

    /// <summary>
    /// The recorder's state and the replies computed from it.
    /// </summary>
    public class Recorder
    {
        public const string TimeFormat = "yyyy/MM/dd HH:mm:ss";

        private class Entry
        {
            public int Id, Hdd = 1, Channel;
            public string Type;
            public DateTime Start;
            public DateTime? End;
        }

        private class Session
        {
            public string User;
            public bool Playing, Paused;
            public short Rate = 1;
            public DateTime Pos, Stamp;
        }

        public readonly string MachineCode;
        public readonly int Channels;
        private readonly string[] users;
        private readonly DateTime started = Second(DateTime.Now);
        private bool recording, diskFull;
        private readonly bool[] open, motion, sensor;
        private readonly uint[] serial;
        private readonly List<Entry> entries = new List<Entry>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private int lastSession, lastEntry;
        private readonly string[] phrases = new string[100];
        private readonly string[] exceptionTexts = new string[26];
        private readonly string[] exceptionOptions = new string[26];
        private readonly string[] pictureKey;
        private readonly byte[][] picture;

        public Recorder(string machineCode, string[] users)
        {
            MachineCode = machineCode;
            Channels = ChannelsOf(machineCode);
            this.users = users;
            open = new bool[Channels];
            motion = new bool[Channels];
            sensor = new bool[Channels];
            serial = new uint[Channels];
            pictureKey = new string[Channels];
            picture = new byte[Channels][];
            for (int i = 0; i < Channels; i++) open[i] = true;
            inserted = new string[Channels];
            textIndex = new int[Channels];
            for (int i = 0; i < Channels; i++) inserted[i] = "";
            if (machineCode == "1345" || machineCode == "1346" || machineCode == "1347" || machineCode == "1348")
            {
                gops = new GopStream();
                m4Pos = started.AddHours(-1);
            }
            for (int i = 0; i < 100; i++) phrases[i] = "";
            for (int i = 0; i < 26; i++)
            {
                exceptionTexts[i] = i == 24 ? "0.00" : i == 25 ? "TAG" : "";
                exceptionOptions[i] = "0,0,0,0,0,0,0";
            }
            // the disk holds the hour recorded before the stand-in started
            entries.Add(new Entry { Id = ++lastEntry, Type = "REC", Start = started.AddHours(-1), End = started });
        }

        public static int ChannelsOf(string machineCode)
        {
            switch (machineCode)
            {
                case "2235": return 9;
                case "2236": return 4;
                case "1345":
                case "1346":
                case "1240":
                case "1340": return 4;
                case "1347":
                case "1348": return 1;
                default: return 16;
            }
        }

        private string Title
        {
            get { return "DVR " + MachineCode; }
        }

        private string Support
        {
            get { return "play,pause,forward,reward,forwardstep,rewardstep,record,multiplay,textinsertion"; }
        }

        private static DateTime Second(DateTime t)
        {
            return new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);
        }

        public Reply Serve(string path, Query q)
        {
            if (path == "/sequence.jpg") Thread.Sleep(200);
            lock (this)
            {
                try
                {
                    switch (path)
                    {
                        case "/vb.htm": return Reply.Text(Command(q));
                        case "/image.jpg": return Image(q);
                        case "/standin": return Reply.Text(Control(q));
                        case "/dms": if (gops != null) return Gops(q); break;
                        case "/sequence.jpg": if (MachineCode == "1240") return Sequence(q); break;
                        case "/":
                        case "/blank.htm": return Reply.Text("<html><head><title>" + Title + "</title></head><body></body></html>");
                    }
                    Reply missing = Reply.Text("not found");
                    missing.Status = 404;
                    return missing;
                }
                catch (Exception e)
                {
                    return Reply.Text("NG " + (q.Count > 0 ? q[0].Key : path) + " " + e.Message);
                }
            }
        }

        #region text commands
        private string Command(Query q)
        {
            string cmd = q.Count > 0 ? q[0].Key : "";
            string arg = q.Count > 0 ? q[0].Value : "";
            string id = q["net_id"] ?? "";
            Session s;
            switch (cmd)
            {
                case "getmachinecode":
                    return "OK getmachinecode=" + MachineCode;
                case "getnetid":
                    id = (++lastSession).ToString();
                    sessions[id] = new Session();
                    return "OK getnetid=" + id;
                case "login":
                    if (!sessions.TryGetValue(id, out s)) return "NG login net_id";
                    int user = Array.IndexOf(users, arg.Substring(0, arg.IndexOf(',')) + ":" + arg.Substring(arg.IndexOf(',') + 1));
                    s.User = user < 0 ? null : users[user];
                    if (user < 0) return "NG login refused";
                    return "OK login=" + (user == 0 ? "ADMIN" : "USER");
            }
            if (!sessions.TryGetValue(id, out s) || s.User == null) return "NG " + cmd + " not logged in";
            switch (cmd)
            {
                case "logout":
                    s.User = null;
                    s.Playing = false;
                    return "OK logout";
                case "destroynetid":
                    sessions.Remove(id);
                    return "OK destroynetid";
                case "getchannelstate":
                    StringBuilder state = new StringBuilder();
                    foreach (bool o in open) state.Append(o ? '1' : '0');
                    return "OK getchannelstate=" + state;
                case "getinfo":
                    return Info();
                case "getplaylist":
                    return PlayList(arg.Split(','));
                case "play":
                    string[] p = arg.Split(',');
                    Entry entry = entries.Find(e => e.Hdd.ToString() == p[0] && e.Id.ToString() == p[1]);
                    if (entry == null) return "NG play no entry";
                    return "OK play=" + Play(s, entry.Start);
                case "search":
                    return "OK search=" + Play(s, DateTime.Parse(arg, CultureInfo.InvariantCulture));
            }
            if (!s.Playing && (cmd == "pause" || cmd == "forward" || cmd == "reward"))
            {
                return "NG " + cmd + " not playing";
            }
            switch (cmd)
            {
                case "pause":
                    Settle(s);
                    s.Paused = arg == "1";
                    return "OK pause=" + arg;
                case "forward":
                    Settle(s);
                    s.Rate = s.Paused || s.Rate < 1 ? (short)1 : (short)Math.Min(16, s.Rate * 2);
                    s.Paused = false;
                    return "OK forward=" + s.Rate;
                case "reward":
                    Settle(s);
                    s.Rate = s.Paused || s.Rate > -1 ? (short)-1 : (short)Math.Max(-16, s.Rate * 2);
                    s.Paused = false;
                    return "OK reward=" + s.Rate;
                case "stop":
                    s.Playing = false;
                    return "OK stop";
                case "record":
                    return "OK record=" + Record(arg == "1");
                case "gettiphrase":
                    return Lines("OK gettiphrase", phrases, null);
                case "settiphrase":
                    Store(phrases, arg, q.All("value"));
                    return "OK settiphrase=" + arg;
                case "gettiexception":
                    return Lines("OK gettiexception", exceptionOptions, exceptionTexts);
                case "settiexception":
                    Store(exceptionTexts, arg, q.All("value"));
                    return "OK settiexception=" + arg;
                case "settiexceptionopt":
                    foreach (string v in q.All("value"))
                    {
                        if (v.Split(',').Length != 7) return "NG settiexceptionopt " + v;
                    }
                    Store(exceptionOptions, arg, q.All("value"));
                    return "OK settiexceptionopt=" + arg;
            }
            return "NG " + cmd + " unknown";
        }

        private string Info()
        {
            StringBuilder sb = new StringBuilder("OK getinfo");
            sb.Append("\r\ntitle=").Append(Title);
            sb.Append("\r\nfirmware=StandIn-").Append(MachineCode).Append("-1.0");
            sb.Append("\r\nhardnumber=").Append(MachineCode).Append(started.ToString("yyMMddHHmmss"));
            sb.Append("\r\nnpterm=1\r\nchannels=").Append(Channels);
            sb.Append("\r\nsupport=").Append(Support);
            for (int i = 1; i <= Channels; i++) sb.Append("\r\nch").Append(i).Append("=Camera ").Append(i);
            return sb.ToString();
        }

        private string PlayList(string[] a)
        {
            StringBuilder sb = new StringBuilder("OK getplaylist");
            List<Entry> disk = entries.FindAll(e => e.Hdd == int.Parse(a[0]));
            for (int i = int.Parse(a[1]); i < int.Parse(a[1]) + int.Parse(a[2]) && i <= disk.Count; i++)
            {
                Entry e = disk[i - 1];
                sb.Append("\r\n").Append(i).Append('=').Append(e.Id).Append(',').Append(e.Hdd).Append(',').Append(e.Type)
                    .Append(',').Append(e.Channel).Append(',').Append(e.Start.ToString(TimeFormat, CultureInfo.InvariantCulture))
                    .Append(',').Append(e.End.HasValue ? e.End.Value.ToString(TimeFormat, CultureInfo.InvariantCulture) : "");
            }
            return sb.ToString();
        }

        private static string Lines(string first, string[] values, string[] more)
        {
            StringBuilder sb = new StringBuilder(first);
            for (int i = 0; i < values.Length; i++)
            {
                sb.Append("\r\n").Append(i + 1).Append('=').Append(values[i]);
                if (more != null) sb.Append(',').Append(more[i]);
            }
            return sb.ToString();
        }

        private static void Store(string[] list, string first, List<string> values)
        {
            int k = int.Parse(first);
            if (k < 1 || k - 1 + values.Count > list.Length) throw new ArgumentOutOfRangeException(first);
            for (int i = 0; i < values.Count; i++) list[k - 1 + i] = values[i].Trim();
        }

        private string Record(bool on)
        {
            Entry current = entries.Find(e => e.Type == "REC" && !e.End.HasValue);
            if (on && current == null)
            {
                current = new Entry { Id = ++lastEntry, Type = "REC", Start = Second(DateTime.Now) };
                entries.Add(current);
            }
            else if (!on && current != null)
            {
                current.End = Second(DateTime.Now);
            }
            recording = on;
            return on ? current.Id.ToString() : "0";
        }
        #endregion

        #region playback
        private DateTime FirstRecorded
        {
            get
            {
                DateTime first = DateTime.MaxValue;
                foreach (Entry e in entries) if (e.Type == "REC" && e.Start < first) first = e.Start;
                return first;
            }
        }

        private DateTime LastRecorded
        {
            get
            {
                DateTime last = DateTime.MinValue;
                foreach (Entry e in entries) if (e.Type == "REC" && (e.End ?? Second(DateTime.Now)) > last) last = e.End ?? Second(DateTime.Now);
                return last;
            }
        }

        private string Play(Session s, DateTime from)
        {
            s.Playing = true;
            s.Paused = false;
            s.Rate = 1;
            s.Pos = from < FirstRecorded ? FirstRecorded : from > LastRecorded ? LastRecorded : from;
            s.Stamp = DateTime.Now;
            return s.Pos.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Where the session's playback is now, kept within the recording; status 3 (EOF) or
        /// 4 (TOP) at its ends.
        /// </summary>
        private byte Position(Session s, short rate, out DateTime pos)
        {
            pos = Second(s.Paused ? s.Pos : s.Pos.AddSeconds((DateTime.Now - s.Stamp).TotalSeconds * rate));
            if (pos >= LastRecorded && rate > 0 || pos > LastRecorded)
            {
                pos = LastRecorded;
                return 3;
            }
            if (pos <= FirstRecorded && rate < 0 || pos < FirstRecorded)
            {
                pos = FirstRecorded;
                return 4;
            }
            return 0;
        }

        private void Settle(Session s)
        {
            DateTime pos;
            Position(s, s.Rate, out pos);
            s.Pos = pos;
            s.Stamp = DateTime.Now;
        }
        #endregion

        #region images
        private Reply Image(Query q)
        {
            int ch = int.Parse(q["ch"]);
            if (ch < 1 || ch > Channels) return Reply.Text("NG image ch");
            Frame f = new Frame { Channel = ch, Time = Second(DateTime.Now), Recording = recording, DiskFull = diskFull };
            if (q["play"] != null || q["step"] != null)
            {
                Session s;
                if (!sessions.TryGetValue(q["net_id"] ?? "", out s) || s.User == null || !s.Playing) return Reply.Text("NG image not playing");
                if (q["step"] != null)
                {
                    Settle(s);
                    s.Paused = true;
                    s.Pos = s.Pos.AddSeconds(q["step"] == "r" ? -1 : 1);
                }
                f.Rate = q["play"] == "r" ? (short)-Math.Abs(s.Rate) : s.Rate;
                DateTime pos;
                f.Status = Position(s, f.Rate, out pos);
                if (q["step"] != null) s.Pos = pos;
                f.Time = pos;
                f.Playing = true;
                f.Paused = s.Paused;
            }
            else
            {
                f.Status = open[ch - 1] ? (byte)0 : (byte)1;
                f.Motion = motion[ch - 1];
                f.Sensor = sensor[ch - 1];
            }
            if (q["text"] == "1") f.Text = phrases[ch - 1];
            Reply reply = new Reply { ContentType = "image/jpeg" };
            reply.Body = ModelImage(f);
            return reply;
        }

        /// <summary>
        /// One channel's image as this model sends it.
        /// </summary>
        private byte[] ModelImage(Frame f)
        {
            switch (MachineCode)
            {
                case "1240":
                    return WithHeader(Header3014(f), Picture(f));
                case "1340":
                    return WithHeader(Header3024(f), Picture(f));
                default:
                    return WithHeader(Header3016(f), Picture(f));
            }
        }

        /// <summary>
        /// The 64-byte header of the 2234/2235/2236 models (JpegHeader3016); the length is set
        /// by WithHeader.
        /// </summary>
        private byte[] Header3016(Frame f)
        {
            byte[] h = new byte[64];
            h[0] = 0xFF; h[1] = 0xD8; h[2] = 0xFF; h[3] = 0xE0; h[4] = 0x00; h[5] = 0x3C;
            BitConverter.GetBytes((ushort)f.Time.Year).CopyTo(h, 12);
            h[14] = (byte)f.Time.Day; h[15] = (byte)f.Time.Month; h[16] = (byte)f.Time.Minute;
            h[17] = (byte)f.Time.Hour; h[19] = (byte)f.Time.Second;
            BitConverter.GetBytes(++serial[f.Channel - 1]).CopyTo(h, 20);
            BitConverter.GetBytes(Convert.ToUInt16(MachineCode, 16)).CopyTo(h, 28);
            h[30] = 2;
            h[35] = (byte)((f.Sensor ? 0x01 : 0) | (f.Motion ? 0x02 : 0));
            BitConverter.GetBytes((ushort)f.Width).CopyTo(h, 36);
            BitConverter.GetBytes((ushort)f.Height).CopyTo(h, 38);
            h[52] = f.Status;
            h[53] = (byte)((f.Recording ? 0x01 : 0) | (f.Playing ? 0x02 : 0) | (f.Paused ? 0x04 : 0)
                | (f.Rate < 0 ? 0x08 : 0) | (f.DiskFull ? 0x10 : 0));
            BitConverter.GetBytes((short)Math.Abs((int)f.Rate)).CopyTo(h, 54);
            return h;
        }

        /// <summary>
        /// The header's first 64 bytes, then the JPEG without its SOI; bytes 8-11 take the length.
        /// </summary>
        private static byte[] WithHeader(byte[] header, byte[] jpeg)
        {
            byte[] image = new byte[header.Length + jpeg.Length - 2];
            header.CopyTo(image, 0);
            Array.Copy(jpeg, 2, image, header.Length, jpeg.Length - 2);
            BitConverter.GetBytes(image.Length).CopyTo(image, 8);
            return image;
        }

        /// <summary>
        /// The camera picture: the channel number, the time, a bar that moves each second and
        /// the states, as a plain JPEG; kept while the frame stays the same.
        /// </summary>
        private byte[] Picture(Frame f)
        {
            string key = f.Key();
            if (pictureKey[f.Channel - 1] == key) return picture[f.Channel - 1];
            List<string> states = new List<string>();
            states.Add(f.Status == 1 ? "CLOSED" : !f.Playing ? "LIVE" : f.Paused ? "PAUSE" : (f.Rate < 0 ? "REWARD x" : "PLAY x") + Math.Abs((int)f.Rate));
            if (f.Status == 3) states.Add("EOF");
            if (f.Status == 4) states.Add("TOP");
            if (f.Motion) states.Add("MOTION");
            if (f.Sensor) states.Add("SENSOR");
            if (f.DiskFull) states.Add("DISK FULL");
            using (Bitmap bmp = new Bitmap(f.Width, f.Height))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font big = new Font(FontFamily.GenericSansSerif, 36, FontStyle.Bold, GraphicsUnit.Pixel))
            using (Font small = new Font(FontFamily.GenericSansSerif, 18, FontStyle.Bold, GraphicsUnit.Pixel))
            using (MemoryStream ms = new MemoryStream())
            {
                int hue = f.Channel * 47 % 160;
                g.Clear(Color.FromArgb(30 + hue / 2, 60 + (160 - hue) / 3, 90 + hue / 3));
                g.FillRectangle(Brushes.White, f.Time.Second % 10 * f.Width / 10, f.Height - 14, f.Width / 10, 10);
                g.DrawString("CH " + f.Channel, big, Brushes.White, 12, 40);
                g.DrawString(f.Time.ToString(TimeFormat, CultureInfo.InvariantCulture), small, Brushes.White, 12, 100);
                g.DrawString(string.Join(" ", states), small, Brushes.Yellow, 12, 130);
                if (f.Recording)
                {
                    g.FillEllipse(Brushes.Red, f.Width - 120, 52, 24, 24);
                    g.DrawString("REC", big, Brushes.Red, f.Width - 92, 40);
                }
                g.DrawString(f.Text, small, Brushes.Cyan, 12, 160);
                bmp.Save(ms, ImageFormat.Jpeg);
                pictureKey[f.Channel - 1] = key;
                return picture[f.Channel - 1] = ms.ToArray();
            }
        }
        #endregion

        #region other models
        private readonly GopStream gops;
        private DateTime m4Pos;
        private uint gopId;
        private readonly string[] inserted;
        private readonly int[] textIndex;

        /// <summary>
        /// One /dms request of the MPEG-4 models: a live GOP, or the recording's GOP at the
        /// stream's position.
        /// </summary>
        private Reply Gops(Query q)
        {
            string status = "LIVE-OK";
            DateTime time = Second(DateTime.Now);
            string play = q["playback"];
            if (q["timesearch"] != null || play != null)
            {
                string[] entrySkip = (play ?? ":0").Split(':');
                Entry entry = entries.Find(e => e.Id.ToString() == entrySkip[0]);
                m4Pos = q["timesearch"] != null ? DateTime.Parse(q["timesearch"], CultureInfo.InvariantCulture)
                    : entry != null ? entry.Start : m4Pos.AddSeconds(int.Parse(entrySkip[1]));
                status = m4Pos >= LastRecorded ? "PLAY-END" : m4Pos < FirstRecorded ? "PLAY-TOP" : "PLAY-OK";
                m4Pos = m4Pos >= LastRecorded ? LastRecorded : m4Pos < FirstRecorded ? FirstRecorded : m4Pos;
                time = Second(m4Pos);
            }
            int video = 0, sensors = 0, motions = 0;
            for (int i = 0; i < Channels; i++)
            {
                video |= open[i] ? 1 << i : 0;
                sensors |= sensor[i] ? 1 << i : 0;
                motions |= motion[i] ? 1 << i : 0;
            }
            int index = status == "LIVE-OK" ? (int)gopId : (int)(time - FirstRecorded).TotalSeconds;
            Reply reply = new Reply { ContentType = "application/octet-stream" };
            reply.Body = gops.Build(index, q["ifrmonly"] != null, time, status == "LIVE-OK", ++gopId,
                Channels == 4 ? 2 : 1, video, sensors, motions);
            reply.Headers["x-mp4-status"] = status;
            reply.Headers["x-machine-status"] = recording ? "REC" : "STOP";
            return reply;
        }

        /// <summary>
        /// The 1240's sequence reply: every channel's image, channel 1 first.
        /// </summary>
        private Reply Sequence(Query q)
        {
            MemoryStream all = new MemoryStream();
            for (int ch = 1; ch <= Channels; ch++)
            {
                Query one = Query.Parse("ch=" + ch);
                one.AddRange(q);
                byte[] image = Image(one).Body;
                all.Write(image, 0, image.Length);
            }
            return new Reply { ContentType = "image/jpeg", Body = all.ToArray() };
        }

        /// <summary>
        /// The 1240's and 1340's live alarm byte, the same in every channel's image.
        /// </summary>
        private byte Alarms()
        {
            int bits = 0;
            for (int i = 0; i < Channels; i++)
            {
                bits |= (sensor[i] ? 1 << i : 0) | (motion[i] ? 0x10 : 0);
            }
            return (byte)bits;
        }

        /// <summary>
        /// The 64-byte header of the 1240 (JpegHeader3014).
        /// </summary>
        private byte[] Header3014(Frame f)
        {
            byte[] h = Header3016(f);
            h[30] = 1;
            h[31] = (byte)Math.Abs((int)f.Rate);
            h[35] = f.Playing ? (byte)0 : Alarms();
            h[46] = (byte)(f.Playing ? 0x17 : f.Recording ? 0x01 : 0);
            return h;
        }

        /// <summary>
        /// The 64-byte header of the 1340 (JpegHeader3024), then the "JH" segment with the text
        /// inserted on the channel.
        /// </summary>
        private byte[] Header3024(Frame f)
        {
            byte[] h = Header3016(f);
            string text = inserted[f.Channel - 1];
            BitConverter.GetBytes((ushort)textIndex[f.Channel - 1]).CopyTo(h, 20);
            h[30] = 1;
            h[34] = (byte)(f.Recording ? 0x02 : 0);
            h[35] = f.Playing ? (byte)0 : Alarms();
            h[40] = (byte)(f.Status == 1 ? 0 : 1);
            h[47] = (byte)(!f.Playing ? 0 : f.Paused ? 3 : f.Rate < 0 ? 2 : 1);
            for (int row = 0; row < exceptionTexts.Length && text != ""; row++)
            {
                if (exceptionTexts[row] != "" && text.Contains(exceptionTexts[row]))
                {
                    h[49] = 1;
                    h[50] = (byte)(row + 1);
                    break;
                }
            }
            if (text == "") return h;
            byte[] line = Encoding.GetEncoding(1252).GetBytes(text);
            byte[] withText = new byte[h.Length + 17 + line.Length];
            h.CopyTo(withText, 0);
            byte[] segment = { 0xFF, 0xE1, 0, (byte)(15 + line.Length), (byte)'J', (byte)'H', 0, 0, 1, 0, (byte)f.Channel };
            segment.CopyTo(withText, h.Length);
            line.CopyTo(withText, h.Length + 16);
            return withText;
        }

        private void InsertText(int ch, string text)
        {
            inserted[ch - 1] = text.Length > 99 ? text.Substring(0, 99) : text;
            textIndex[ch - 1]++;
        }
        #endregion

        #region stand-in control
        private string Control(Query q)
        {
            foreach (KeyValuePair<string, string> kv in q)
            {
                string[] a = kv.Value.Split(',');
                switch (kv.Key)
                {
                    case "motion": Alarm(motion, "MOTION", int.Parse(a[0]), a[1] == "1"); break;
                    case "sensor": Alarm(sensor, "SENSOR", int.Parse(a[0]), a[1] == "1"); break;
                    case "diskfull": diskFull = kv.Value == "1"; break;
                    case "record": Record(kv.Value == "1"); break;
                    case "channel": open[int.Parse(a[0]) - 1] = a[1] == "1"; break;
                    case "text": InsertText(int.Parse(a[0]), kv.Value.Substring(a[0].Length + 1)); break;
                    default: return "NG standin " + kv.Key;
                }
            }
            return "OK standin";
        }

        /// <summary>
        /// Raises or clears a channel's alarm; each alarm is an entry of the play list.
        /// </summary>
        private void Alarm(bool[] flags, string type, int ch, bool on)
        {
            if (on && !flags[ch - 1])
            {
                entries.Add(new Entry { Id = ++lastEntry, Type = type, Channel = ch, Start = Second(DateTime.Now) });
            }
            else if (!on && flags[ch - 1])
            {
                entries.FindLast(e => e.Type == type && e.Channel == ch).End = Second(DateTime.Now);
            }
            flags[ch - 1] = on;
        }
        #endregion
    }
}
