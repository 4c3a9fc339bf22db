// Test helper: runs the recorder stand-in (stubs/DvrStandIn) inside the test process, on a
// free port of 127.0.0.1.
using System;
using System.Net;
using DvrStandIn;

namespace Tests
{
    /// <summary>
    /// using (StandIn dvr = StandIn.Start("2234")) { work.StartWork(dvr.Host, dvr.Port, null, "");
    /// ... dvr.Control("motion=3,1"); ... }   Users default to admin:admin.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const string Host = "127.0.0.1";
        private readonly Server server;

        private StandIn(string machineCode, string[] users)
        {
            server = new Server(new Recorder(machineCode, users.Length > 0 ? users : new[] { "admin:admin" }), 0);
        }

        public static StandIn Start(string machineCode, params string[] users)
        {
            return new StandIn(machineCode, users);
        }

        public int Port
        {
            get { return server.Port; }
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
            server.Dispose();
        }
    }
}
