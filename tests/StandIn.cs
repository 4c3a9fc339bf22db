// Test helper: starts the recorder stand-in (stubs/DvrStandIn) as its own process on a free
// port of 127.0.0.1, and ends it when disposed (or when the test process ends).
using System;
using System.Diagnostics;
using System.Net;

namespace Tests
{
    /// <summary>
    /// using (StandIn dvr = StandIn.Start("2234")) { work.StartWork(StandIn.Host, dvr.Port, null, "");
    /// ... dvr.Control("motion=3,1"); ... }   Users default to admin:admin.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const string Host = "127.0.0.1";
        private readonly Process process;

        public int Port { get; private set; }

        private StandIn(string arguments)
        {
            string exe = typeof(DvrStandIn.Recorder).Assembly.Location;
            bool mono = Type.GetType("Mono.Runtime") != null;
            ProcessStartInfo info = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["DVRSTANDIN_PARENT"] = Process.GetCurrentProcess().Id.ToString();
            process = Process.Start(info);
            // "DvrStandIn 2234, 16 channels, on http://127.0.0.1:<port>/"
            string line = process.StandardOutput.ReadLine();
            Port = new Uri(line.Substring(line.IndexOf("http"))).Port;
        }

        public static StandIn Start(string machineCode, params string[] users)
        {
            return new StandIn("0 " + machineCode + " " + string.Join(" ", users));
        }

        /// <summary>
        /// "http://127.0.0.1:port" + pathAndQuery, e.g. Url("/image.jpg?ch=1").
        /// </summary>
        public string Url(string pathAndQuery)
        {
            return "http://" + Host + ":" + Port + pathAndQuery;
        }

        /// <summary>
        /// GETs a url as bytes (an image, or a text reply).
        /// </summary>
        public static byte[] Get(string url)
        {
            using (WebClient client = new WebClient())
            {
                client.Proxy = null;
                return client.DownloadData(url);
            }
        }

        /// <summary>
        /// A /standin control request: "motion=3,1", "sensor=2,0", "diskfull=1", "record=1",
        /// "channel=5,0" (closes channel 5); returns "OK standin".
        /// </summary>
        public string Control(string query)
        {
            return System.Text.Encoding.ASCII.GetString(Get(Url("/standin?" + query)));
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }
}
