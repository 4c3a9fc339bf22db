using System;
using System.IO;
using System.Threading;
using lordaTor;
using VALDATO.Class;
using Xunit;

namespace Tests
{
    public class DvrWork3016Tests
    {
        /// <summary>
        /// The constraint lets one helper log in any session type that derives from DvrWork3016.
        /// </summary>
        private static T LoggedIn<T>(StandIn dvr) where T : DvrWork3016, new()
        {
            T work = new T();
            work.StartWork(StandIn.Host, dvr.Port, null, "");
            Assert.True(work.DoLogin("admin", "admin"));
            return work;
        }

        private static JpegHeader3016 Header(string url)
        {
            ImageSource source = new ImageSource();
            // StandIn.Get fetches the URL the session built, and the header is parsed straight
            // from those bytes rather than through the session.
            source.memStream = new MemoryStream(StandIn.Get(url));
            JpegHeader3016 header = new JpegHeader3016();
            Assert.True(header.SetData(source));
            // Length must equal the whole response, so a header that misreports its size fails
            // here.
            Assert.Equal(source.memStream.Length, (long)header.Length);
            return header;
        }

        private static object Wait(Action<DVRWorkCallBack> start)
        {
            object result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The callback may run on another thread; the event hands its argument back, and the
            // 10-second bound fails the test instead of hanging if the callback never comes.
            start(r => { result = r; done.Set(); });
            Assert.True(done.WaitOne(10000));
            return result;
        }

        [Fact]
        public void LoginInfoAndChannelState()
        {
            using (StandIn dvr = StandIn.Start("2235"))
            {
                DvrWork3009 work = new DvrWork3009();
                work.StartWork(StandIn.Host, dvr.Port, null, "");
                Assert.Equal(true, Wait(cb => work.DoLogin("admin", "admin", cb)));
                Assert.Equal("ADMIN", work.DvrRight);
                Assert.Equal(true, Wait(cb => work.DoGetInfo(cb)));
                Assert.Equal("Camera 9", work.ChannelTitles[8]);
                Assert.True(work.NPterm && work.SupportMultiPlay && work.IsSupportTextInsertion && work.SupportRecord);
                // Channel 9's image carries the machine code given to Start.
                Assert.Equal("2235", Header(work.GetImageString(9)).MachineCode);

                // This turns channel 2 off. The state string has one digit per channel with 1 for
                // on, and ChannelsState is zero-based, so channel 2 is the second digit and index
                // 1.
                dvr.Control("channel=2,0");
                string state;
                Assert.True(work.GetChannelsState(out state));
                Assert.Equal("101111111", state);
                Assert.False(work.ChannelsState[1]);
                // An off channel still answers with an image, whose header status is None.
                Assert.Equal(ImageStatus.None, Header(work.GetImageString(2)).Status);
                Assert.True(work.DoLogout());
                // After logout the query fails, and the out string starts with NG instead of
                // holding channel digits.
                Assert.False(work.GetChannelsState(out state));
                Assert.StartsWith("NG", state);
            }
        }

        [Fact]
        public void PlaybackStateChanges()
        {
            using (StandIn dvr = StandIn.Start("2234"))
            {
                DvrWork3016 work = LoggedIn<DvrWork3016>(dvr);
                // Motion on channel 3 makes one recorded segment, and AlarmList names channel 3
                // for it.
                dvr.Control("motion=3,1");
                Assert.True(work.GetPlayList(1, 1, 10, 0));
                Assert.Equal(1, work.PlayList.Tables[0].Rows.Count);
                Assert.Equal(3, work.AlarmList.Tables[0].Rows[0]["Channel"]);
                // Start times come back as month-first text, while DoSearch takes year-first text.
                DateTime start = DateTime.ParseExact((string)work.PlayList.Tables[0].Rows[0]["StartTime"], "MM/dd/yyyy HH:mm:ss", null);

                // Searching ten minutes into the segment switches the session from Live to Play.
                Assert.True(work.DoSearch(start.AddMinutes(10).ToString("yyyy/MM/dd HH:mm:ss")));
                Assert.Equal(DvrWorkStatus.Play, work.WorkState);
                JpegHeader3016 h = Header(work.GetForwardImageString(1, true));
                Assert.True(h.Playing && !h.Paused && h.PlayRate == 1 && h.Status == ImageStatus.Normal);
                Assert.False(h.MotionAlarm);
                // Two DoForward calls take the rate from 1 to 4.
                Assert.True(work.DoForward() && work.DoForward());
                Assert.Equal(4, work.PlayRate);
                Assert.True(work.DoPause(true));
                DateTime paused = Header(work.GetForwardImageString(1, true)).DateAndTime;
                // While paused, a step with true moves one second past the paused frame.
                Assert.Equal(paused.AddSeconds(1), Header(work.GetStepImageString(1, true)).DateAndTime);
                Assert.True(Header(work.GetStepImageString(1, false)).Paused);
                Assert.True(work.DoReward());
                // DoReward while paused at rate 4 gives rate -1.
                Assert.Equal(-1, Header(work.GetForwardImageString(1, true)).PlayRate);

                Assert.True(work.DoPlay("1", "1"));
                Assert.True(work.DoReward());
                // Restarting play and reversing reaches the start of the recording, reported as
                // TOP; searching at the present time runs past the end, reported as EOF.
                Assert.Equal(ImageStatus.TOP, Header(work.GetForwardImageString(1, true)).Status);
                Assert.True(work.DoSearch(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")));
                Assert.Equal(ImageStatus.EOF, Header(work.GetForwardImageString(1, true)).Status);
                Assert.True(work.DoStop());
                Assert.Equal(DvrWorkStatus.Live, work.WorkState);
                // After DoStop the session is back in Live, channel 3's image still flags the
                // motion set earlier, and DoForward is refused outside playback.
                Assert.True(Header(work.GetImageString(3)).MotionAlarm);
                Assert.False(work.DoForward());
            }
        }

        [Fact]
        public void RecordAndDiskFullShowInTheImages()
        {
            using (StandIn dvr = StandIn.Start("2236"))
            {
                DvrWork3004 work = LoggedIn<DvrWork3004>(dvr);
                // DoRecord answers with text that starts with OK rather than with a bool.
                Assert.StartsWith("OK", work.DoRecord());
                Assert.Equal(DvrRecordStatus.Recording, work.RecordState);
                dvr.Control("diskfull=1");
                JpegHeader3016 h = Header(work.GetImageString(4));
                // The disk-full state set through Control shows in the header next to the
                // recording flag.
                Assert.True(h.Recording && h.IsDiskFull);
                Assert.True(work.DoStopRecord());
                Assert.False(Header(work.GetImageString(4)).Recording);
                Assert.True(work.GetPlayList(1, 1, 10, 1));
                // After the recording is stopped, the play list holds two segments.
                Assert.Equal(2, work.PlayList.Tables[0].Rows.Count);
            }
        }

        [Fact]
        public void TextInsertionRoundTrip()
        {
            using (StandIn dvr = StandIn.Start("2234"))
            {
                DvrWork3016 work = LoggedIn<DvrWork3016>(dvr);
                // The first field is a one-based start index, followed by one value= per phrase.
                // So 11 puts "Front door" in row 10 of the zero-based table, and the URL-encoded
                // space %20 is expected to read back as an empty phrase in row 11.
                Assert.True(work.SetTiPhraseList("11&value=Front door&value=%20&value=Till 2"));
                Assert.True(work.GetTiPhraseList());
                // The read-back table has 100 rows even though only three phrases were set.
                Assert.Equal(100, work.PhraseList.Tables[0].Rows.Count);
                Assert.Equal("Front door", work.PhraseList.Tables[0].Rows[10]["PhraseText"]);
                Assert.Equal("", work.PhraseList.Tables[0].Rows[11]["PhraseText"]);

                // Texts and settings both start at index 1; each setting is seven comma-separated
                // fields read back as Count, ResetTime, Buzzer, Flag, NotifyRemote, FTP and DWELL,
                // with 1 and 0 as true and false.
                Assert.True(work.SetTiExceptionList("1&value=Void&value=Refund", "1&value=5,12,1,0,1,0,30&value=0,0,0,1,0,1,2"));
                // GetTiExceptionListOne(25) returns the text 0.00 here.
                Assert.Equal("0.00", work.GetTiExceptionListOne(25));
                System.Data.DataRow row = work.ExceptionList.Tables[0].Rows[0];
                Assert.Equal(new object[] { 1, "Void", 5, 12, true, false, true, false, 30 },
                    new[] { row["Index"], row["ExceptionText"], row["Count"], row["ResetTime"], row["Buzzer"], row["Flag"], row["NotifyRemote"], row["FTP"], row["DWELL"] });
                // A start of 25 with three texts and a single setting is refused.
                Assert.False(work.SetTiExceptionList("25&value=a&value=b&value=c", "1&value=1"));
            }
        }

        [Fact]
        public void RefusedLoginAndWrongAddress()
        {
            using (StandIn dvr = StandIn.Start("2234", "guard:1234", "viewer:abcd"))
            {
                DvrWork3016 work = new DvrWork3016();
                work.StartWork(StandIn.Host, dvr.Port, null, "");
                Assert.False(work.DoLogin("guard", "wrong"));
                Assert.False(work.DoLogin("", ""));
                Assert.True(work.DoLogin("viewer", "abcd"));
                // A non-admin login reports USER, where the admin login reports ADMIN.
                Assert.Equal("USER", work.DvrRight);
            }
            int closed;
            using (StandIn gone = StandIn.Start("2234"))
            {
                closed = gone.Port;
            }
            DvrWork3016 lost = new DvrWork3016();
            lost.StartWork(StandIn.Host, closed, null, "");
            Assert.False(lost.DoLogin("admin", "admin"));
            string message;
            Assert.False(lost.GetChannelsState(out message));
            // A failed connection still fills the message with something.
            Assert.NotEqual("", message);
        }
    }
}
