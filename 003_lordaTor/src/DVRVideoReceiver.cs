/*
 * Pulls GOP packets from a DVR over HTTP, decodes them with an Xvid decoder and hands out bitmap
 * frames per viewer position, for both live view and recorded playback. A receive thread
 * (ReceiveDataProcess) requests one GOP at a time from the host's dms path and places each
 * response in imagePackQueue. A decode thread (DecodeProcess) takes responses from that queue,
 * decodes the frames it chooses to show, wraps them as 24-bit BMP images and puts them into a
 * BlockingQueue per viewer position in videoDataMap. Display code maps channels to viewer
 * positions with AddViewerPosAndChannel, which starts both threads on the first mapping, and pulls
 * frames with GetVideoDataFromQueue. Media controls only change shared fields that both threads
 * read on their next pass, and reported sleep times and empty or stale reads adjust the shown
 * frame rate.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Permissions;
using System.Threading;

using Melralin.BlackBox;
using Melralin.BlackBox.Socket;

namespace lordaTor
{
    /// <summary>
    /// One instance serves one host and port; its receive and decode threads exist only between
    /// Start and Stop. Viewer positions must lie in 0 to maxViewerPos − 1 because several
    /// per-position arrays have that fixed size.
    /// </summary>
    public class DVRVideoReceiver
    {
        /// <summary>
        /// Capacity passed to each per-viewer-position BlockingQueue that AddVideoToQueue creates.
        /// </summary>
        private static readonly int MAX_VIDEO_QUEUE_SIZE = 60;
        /// <summary>
        /// Frames per second used for pacing and frame selection in playback, where
        /// GetShowFramePerSecond bypasses the adaptive showFramePerSecond.
        /// </summary>
        private static readonly int FIX_PLAY_FRAME_RATE = AppConstant.MaxDecodeFramePerSecond;

        /// <summary>
        /// Thresholds used by TuneShowFrame: a scaled sum of negative sleep reports below −250
        /// lowers the live frame rate, and a scaled sum of positive reports above 500 raises it.
        /// </summary>
        private static readonly int MAX_BAD_FRAME_SLEEP_TIME = -250;
        private static readonly int MAX_GOOD_FRAME_SLEEP_TIME = 500;

        /// <summary>
        /// Milliseconds: the HTTP timeout for one GOP request, and also the longest
        /// ForceGetVideoDataFromQueue waits for a forced GOP while paused.
        /// </summary>
        private const int    MAX_TIME_WAIT_RECEIVE_GOP = 60 * 1000;

        /// <summary>
        /// Measured in DateTime ticks of 100 ns, so 15,000,000 ticks is 1.5 seconds; live frames
        /// older than this when read are treated as stale.
        /// </summary>
        private const int VideoExpireTime       = 15 * 1000 * 1000;


        /// <summary>
        /// Number of viewer positions, 0 to 15. It sizes channelPauseFlag and the flag arrays, and
        /// bounds the queue scans in ClearAllQueue and GetMinQueueCount.
        /// </summary>
        private const int maxViewerPos          = 16;
        private const int errorCorrectTime      = 20;

        /// <summary>
        /// Forward doubles the rate 1, 2, 4, 8 and wraps to 1 past this limit; Review wraps past −8
        /// the same way.
        /// </summary>
        private const int MAX_FORWORD_RATE      = 8;
        // 快進最大倍數

        private const int MAX_REVIEW_RATE       = -8;
        // 快退最大倍數
        
        private const int GOP_TIME              = 1000;
        // 1秒1個GOP

        private const int CheckQueueInterval = 50;

        
        #region Normal
        private string hostname;
        private int port;
        private WebProxy webProxy;

        /// <summary>
        /// VOL header bytes read at the start of a GOP and passed to the decoder before that GOP's
        /// frames.
        /// </summary>
        private byte[] lastVOL                  = null;

        /// <summary>
        /// Created by Start and closed by Stop after the decode thread has ended; only the decode
        /// thread calls Decode on it.
        /// </summary>
        private XvidDecoderWrap decoder         = null;
        /// <summary>
        /// Filled lazily by AddVideoToQueue. Each value is a BlockingQueue of ImageSource keyed by
        /// the viewer position as a string, and Start replaces the whole table.
        /// </summary>
        private Hashtable videoDataMap          = null;      // Key: viewerPos, Value: Image   
        /// <summary>
        /// Maps a channel id string to the list of viewer positions showing it. A position may
        /// appear more than once when it is added repeatedly. The control side guards it with
        /// lock(this).
        /// </summary>
        private Hashtable channelMapViewerPos   = null;
        /// <summary>
        /// Holds the four-channel mapping while ChangeDisplayMode(1) swaps in an empty one; a
        /// non-null value means single mode is active.
        /// </summary>
        private Hashtable channelMapViewerPosBackup = null;

        private Thread receiveDataThread        = null;
        private Thread decodeThread             = null;
        /// <summary>
        /// Written by Start and Stop on the caller's thread and read by both worker loops, hence
        /// volatile. Clearing it lets each loop finish its current pass and exit.
        /// </summary>
        private volatile bool isRunFlag         = false;

        private VideoMode myVideoMode           = VideoMode.live;

        /// <summary>
        /// Sent with the next playback request only after the PlayEntry setter raises
        /// isResetPlayEntry; GetGOPData clears that flag once it has used the entry.
        /// </summary>
        private int iPlayEntry                  = 0;
        private int skipGOP                     = 1;
        /// <summary>
        /// Play rate: 1 is normal, 2 is double speed, larger values fast forward and negative
        /// values reverse. Play, Live, Forward, Review and Pause each leave it nonzero, which the
        /// division in ReceiveDataProcess relies on.
        /// </summary>
        private int iPlayRate                   = 1;

        private bool isResetPlayEntry           = false;
        /// <summary>
        /// While true, the receive loop fetches nothing unless isForceReceiveImage is set, and
        /// GetVideoDataFromQueue serves cached images.
        /// </summary>
        private bool isPause                    = false;
        private bool isOnlyIFrame               = false;
        
        /// <summary>
        /// While backing up, all shown frames go to iBackupChannelID, frame selection uses
        /// iMaxBackupFrameRate, and decoding waits for position 0's queue to drain.
        /// </summary>
        private bool bIsBackuping               = false;
        private int  iBackupChannelID           = 0;
        private bool bPauseBeforeBackup         = false;

        /// <summary>
        /// When true, the decode thread reads the VOL block of each GOP into lastVOL; Play, Live
        /// and Start set it.
        /// </summary>
        private bool isFirstVOL                 = true;

        /// <summary>
        /// Set by a reader thread in ForceGetVideoDataFromQueue to request one GOP while paused;
        /// the receive loop clears it as it starts that request.
        /// </summary>
        private bool isForceReceiveImage        = false;

        /// <summary>
        /// Counts AddViewerPosAndChannel calls not yet undone by a matching removal. The threads
        /// start when it moves up from 0 and stop when it returns to 0 outside playback.
        /// </summary>
        private int connectionCount             = 0;

        /// <summary>
        /// Last image returned per viewer position, keyed by int; it is served again while paused
        /// so the display keeps a still frame.
        /// </summary>
        private Hashtable cacheLastImage        = null;

        /// <summary>
        /// One-shot request set by SetForwardStep; GetVideoDataFromQueue consumes it to advance
        /// every paused viewer by one image.
        /// </summary>
        private bool bIsForwardStep             = false;

        /// <summary>
        /// Running sums of AddFrameSleepTime reports, split by sign; TuneShowFrame reads them once
        /// per GOP.
        /// </summary>
        private int totalGoodFrameSleepTime     = 0;
        private int totalBadFrameSleepTime      = 0;

        /// <summary>
        /// Created by the receive thread and kept here so Stop can abort a request that would
        /// otherwise block for up to the 60-second timeout.
        /// </summary>
        private IHttpWrapper httpWrapper        = null;

        /// <summary>
        /// Frame status of the last GOP whose status fell to the default case in
        /// GetOneImageAndProcessIt.
        /// </summary>
        private VideoFrameStatus mLastVideoFrameStatus;

        /// <summary>
        /// Hand-off between the two threads: it holds up to 8 raw HTTP responses, each one GOP,
        /// from the receive thread until the decode thread parses them.
        /// </summary>
        private BlockingQueue imagePackQueue    = null;

        /// <summary>
        /// Frame budget per GOP used while backing up; set by SetBackupMode.
        /// </summary>
        private int iMaxBackupFrameRate         = AppConstant.MaxDecodeFramePerSecond;

        /// <summary>
        /// Number of AddFrameSleepTime reports since the last TuneShowFrame, used to scale the
        /// sums.
        /// </summary>
        private int iAddFrameSleepCount         = 0;        

        // 用來修正每一個 Frame 上下之間的時間
        private int iFrameIntervalErrorCorrect  = 0;

        /// <summary>
        /// Instance cap for showFramePerSecond. DecreaseShowFrameAndClearQueue lowers it by one
        /// after each failed allocation, never below 5, and it also sets the trimming threshold in
        /// IsOverSafeQueue.
        /// </summary>
        private int MAX_DECODE_PER_SEC          = AppConstant.MaxDecodeFramePerSecond;

        /// <summary>
        /// Takes effect only while paused: the next GetVideoDataFromQueue call pulls one fresh
        /// image for each mapped viewer position.
        /// </summary>
        public void SetForwardStep()
        {
            bIsForwardStep = true;
        }


        /// <summary>
        /// div 1 parks the current channel map and installs an empty one, so single-view mappings
        /// start clean; div 4 restores the parked map and drops whatever was added in the meantime.
        /// Repeating the same mode does nothing because of the backup null checks, other values are
        /// ignored, and connectionCount is left as it is.
        /// </summary>
        public void ChangeDisplayMode(int div)
        {
            switch(div)
            {
                case 1:
                    if(channelMapViewerPosBackup == null)
                    {
                        lock(this)
                        {
                            channelMapViewerPosBackup = channelMapViewerPos;
                            channelMapViewerPos = new Hashtable();
                        }
                    }
                    break;

                case 4:
                    if(channelMapViewerPosBackup != null)
                    {
                        lock(this)
                        {
                            channelMapViewerPos = channelMapViewerPosBackup;
                            channelMapViewerPosBackup = null;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 計算每一個 Frame 顯示時間，如果 frame rate 超過或不耦合
        /// 就去進行修正
        /// </summary>
        public int GetFrameInterval()
        {
            // Milliseconds each frame should stay on screen. Playback at rate 4 gives 1000/4 =
            // 250, and rate −4 gives −(1000/−4) = 250. Rate 1, rate 2 and live use 1000 divided by
            // GetShowFramePerSecond, so 10 fps gives 100.
            int result = 0;

            if( VideoMode == VideoMode.playback )
            {
                if(iPlayRate > 2)
                {
                    result = GOP_TIME / iPlayRate;
                } else if( iPlayRate == 2 )
                {
                    result = GOP_TIME / GetShowFramePerSecond();
                } else if(iPlayRate < 0)
                {
                    result = -1 * (GOP_TIME / iPlayRate);
                } else
                {   
                    result = GOP_TIME / GetShowFramePerSecond();
                }
            } else
            { 
                result = GOP_TIME / GetShowFramePerSecond();
            }

            // iFrameIntervalErrorCorrect ranges from −5 to 5. A positive value shortens the
            // interval so a lagging live display catches up, and a negative one lengthens it, so
            // 100 ms with −5 becomes 105 ms. The result is then clamped to 0..1000.
            result -= iFrameIntervalErrorCorrect;
            if( result < 0 )
            {
                result = 0;
            } else if(result > GOP_TIME) 
            {
                result = GOP_TIME;
            }

            return result;
        }

        /// <summary>
        /// Playback always uses the fixed rate; live uses the adaptive showFramePerSecond, which
        /// TuneShowFrame moves between 1 and MAX_DECODE_PER_SEC.
        /// </summary>
        private int GetShowFramePerSecond()
        {
            if(VideoMode == VideoMode.playback)
            {
                return FIX_PLAY_FRAME_RATE;
            }

            return showFramePerSecond;
        }

        /// <summary>
        /// Half the shown rate and at least 1, so 25 gives 12 and 1 gives 1. It is the frame budget
        /// at rate 2 and the live staleness threshold in ForceGetVideoDataFromQueue.
        /// </summary>
        private int GetHalfShowFramePerSecond()
        {
            int result = GetShowFramePerSecond()/2;
            if( result <= 0 )
            {
                result = 1;
            }
            return result;
        }
        #endregion

        #region Live/Playback
        /// <summary>
        /// Only records settings and creates the GOP hand-off queue; no thread and no videoDataMap
        /// exist until the first viewer mapping calls Start. isDivideImage chooses whether each
        /// decoded image is split into four quadrants, one for each of channels 0 to 3.
        /// </summary>
        public DVRVideoReceiver(string host, int port,WebProxy webProxy, bool isDivideImage)
        {
            this.hostname = host;
            this.port = port;
            this.webProxy = webProxy;
            mIsNeedDivideImage = isDivideImage;

            this.channelMapViewerPos = new Hashtable();
            cacheLastImage = new Hashtable();
            hiPerfTimer = new HiPerfTimer();
            
            this.hostUrl = "http://" + host + ":" + port + "/";

            imagePackQueue = new BlockingQueue(8);
        }

        /// <summary>
        /// Registers one viewer position for a channel. The first registration while the threads
        /// are idle starts them, so Start creates videoDataMap before ClearQueue needs it. A
        /// position new to this channel has its queue emptied so frames left from an earlier
        /// channel are not shown. A repeated position is added to the list again and counted again.
        /// </summary>
        public void AddViewerPosAndChannel(int viewerPos, int chID)
        {
            lock(this)
            {
                IList viewerPosVector = (IList)channelMapViewerPos[chID.ToString()];
                if(viewerPosVector==null)
                {
                    viewerPosVector = new ArrayList();
                    channelMapViewerPos[chID.ToString()] = viewerPosVector;
                }

                if(connectionCount==0 && !isRunFlag) 
                {
                    Start();
                }
                connectionCount++;

                if( viewerPosVector.IndexOf(viewerPos) < 0 )
                {
                    ClearQueue(viewerPos);
                }
                
                viewerPosVector.Add(viewerPos);
            }
        }

        /// <summary>
        /// Undoes one registration. The count drops only if the position was listed, and
        /// ArrayList.Remove deletes a single occurrence. In live mode the threads stop when the
        /// last registration goes, and the position's queue is emptied once its channel has no
        /// viewers; in playback both are kept.
        /// </summary>
        public void RemoveViewerPosAndChannel(int viewerPos, int chID)
        {
            lock(this)
            {
                IList viewerPosVector = (IList)channelMapViewerPos[chID.ToString()];
                if(viewerPosVector != null)
                {
                    if(viewerPosVector.IndexOf(viewerPos)>=0)
                    {
                        connectionCount--;
    
                        if(connectionCount==0 && VideoMode != VideoMode.playback)
                        {
                            Stop();
                        }
                    }

                    viewerPosVector.Remove(viewerPos);
                
                    if(viewerPosVector.Count==0 && VideoMode != VideoMode.playback)
                    {
                        ClearQueue(viewerPos);
                    }
                }
            }
        }

        private void ClearQueue(int viewerPos)
        {
            // Not the object lock: Stop's callers hold it while they join the threads that clear.
            lock(videoDataMap)
            {
                // A position whose queue has not been created yet is skipped.
                BlockingQueue queue = (BlockingQueue)videoDataMap[viewerPos.ToString()];
                if(queue!=null)
                {
                    queue.Clear();
                }
            }
        }

        /// <summary>
        /// Used when the play rate or mode changes, so frames made for the old speed are not shown.
        /// </summary>
        private void ClearAllQueue()
        {
            for( int i=0 ; i < maxViewerPos; i++ )
            {
                ClearQueue(i);
            }
        }

        /// <summary>
        /// 取出目前已經被各個通道所 Decode 出來的最短 queue 內容
        /// </summary>
        /// <returns></returns>
        private int GetMinQueueCount()
        {
            // Starts at 100, so the result is 100 when no position has a queue yet.
            int minCount = 100;
            for( int i=0 ; i < maxViewerPos; i++ )
            {
                BlockingQueue queue = (BlockingQueue)videoDataMap[i.ToString()];

                if( queue != null && queue.Count < minCount )
                {
                    minCount = queue.Count;
                }
            }
            return minCount;
        }

        /// <summary>
        /// Receive data thread will stop too
        /// </summary>
        public void ClearAllChannelMap()
        {
            // Empties every listed queue and every viewer list while keeping the channel keys,
            // then stops both threads whatever the video mode. A later AddViewerPosAndChannel
            // starts them again because the count is back at 0.
            lock(this)
            {
                IDictionaryEnumerator enumer = channelMapViewerPos.GetEnumerator();
                while(enumer.MoveNext())
                {
                    IList viewerPosVector = (IList)enumer.Value;
                    foreach(int viewerPos in viewerPosVector)
                    {
                        ClearQueue(viewerPos);
                    }
                    viewerPosVector.Clear();
                }
                connectionCount = 0;

                Stop();
            }
        }

        /// <summary>
        /// Returns the first registered position for the channel, or 0 when none is registered,
        /// which cannot be told apart from position 0.
        /// </summary>
        public int GetViewerPosFromChID(int chID)
        {
            int result = 0;

            lock(this)
            {
                IList viewerPosVector = (IList)channelMapViewerPos[chID.ToString()];
                if(viewerPosVector != null && viewerPosVector.Count > 0)
                {
                    result = (int)viewerPosVector[0];
                }
            }

            return result;
        }

        /// <summary>
        /// Stop first joins any threads left from an earlier run, so receiveDataThread is null here
        /// and new threads are created. A fresh decoder, VOL flag and videoDataMap are set up
        /// before the threads start because both threads use them at once.
        /// </summary>
        private void Start()
        {
            Stop();

            if(receiveDataThread==null)
            {
                isRunFlag=true;

                decoder = new XvidDecoderWrap();
                isFirstVOL = true;

                videoDataMap = new Hashtable();

                receiveDataThread = new Thread(new ThreadStart(ReceiveDataProcess));
                receiveDataThread.Name = "MELRALIN Receive GOP";
                receiveDataThread.Start();

                decodeThread = new Thread(new ThreadStart(DecodeProcess));
                decodeThread.Name = "MELRALIN Decode GOP";
                decodeThread.Start();
            }
        }

        /// <summary>
        /// Clears the run flag, aborts any in-flight HTTP request so a blocked receive loop
        /// returns, then joins the receive thread and the decode thread in turn. The decoder is
        /// closed only after its thread has ended. A second call finds the threads null and does
        /// nothing more.
        /// </summary>
        public void Stop()
        {
            isRunFlag = false;
            if(httpWrapper!=null)
            {
                httpWrapper.Abort();
            }
            if(receiveDataThread!=null)
            {
                receiveDataThread.Join();
                receiveDataThread = null;
            }
            if(decodeThread!=null)
            {
                decodeThread.Join();
                decoder.Close();
                decoder = null;
                decodeThread = null;
            }
        }

        /// <summary>
        /// Builds the query for the next GOP. In playback, a pending time search is sent once and
        /// consumed; otherwise playback=entry:skip is sent, with the entry present only right after
        /// PlayEntry was set and the skip negated in reverse. For example, entry 120 at rate −2
        /// gives ?playback=120:-1&amp;ifrmonly, and rate 1 with no new entry gives ?playback=:1.
        /// </summary>
        private IHttpResult GetGOPData( IHttpWrapper httpWrapper )
        {
            string url = "";
            if( this.myVideoMode == VideoMode.playback )
            {
                if( !Util.IsStrNull(this.timeSearchStr) )
                {
                    url = "?timesearch=" + this.timeSearchStr;
                    this.timeSearchStr = null;
                } else
                { 
                    string tempResetStr = "";
                    if( this.isResetPlayEntry )
                    {
                        this.isResetPlayEntry = false;
                        tempResetStr = iPlayEntry.ToString();
                    }
                    string skipStr = this.skipGOP.ToString();
                    if( iPlayRate < 0 )
                    {
                        skipStr = "-" + skipStr;
                    }
                    url = "?playback=" + tempResetStr + ":" + skipStr;
                    // Rates above 2 and all reverse rates ask the host for I-frames only.
                    if(iPlayRate > 2 || iPlayRate < 0)
                    {
                        isOnlyIFrame = true;
                        url += "&ifrmonly";
                    } else
                    { 
                        isOnlyIFrame = false;
                    }
                }
            } else
            {
                if( this.bLiveOnlyIFrame == true )
                    url += "?ifrmonly";                
            }

            // net_id is joined with ? or & depending on whether a query already exists, so live
            // I-frame-only mode gives ?ifrmonly&net_id=...
            if( !Util.IsStrNull(netID) )
            {
                if( Util.IsStrNull(url) )
                {
                    url = "?";
                } else
                {
                    url += "&";
                }
                url += "net_id=" + netID;
            }

            // Blocks for up to MAX_TIME_WAIT_RECEIVE_GOP ms; Stop can end it early through Abort.
            return httpWrapper.Connect(hostUrl+ "dms" + url, webProxy, MAX_TIME_WAIT_RECEIVE_GOP);
        }

        /// <summary>
        /// True only when the machine status header is exactly REC.
        /// </summary>
        private bool ParseMachineStatus(string data)
        {
            bool result = false;

            if(Util.IsStrNull(data)==false)
            {
                result=data.Equals("REC");
            }
            return result;
        }

        /// <summary>
        /// Gives each queued image its own status object, so per-image times and delays can be set
        /// without touching the GOP's shared status.
        /// </summary>
        private VideoStatus CloneVideoStatus(VideoStatus src)
        {
            VideoStatus status = new VideoStatus();

            status.delayTime = src.delayTime;
            status.playRate = src.playRate;
            status.videoCreateTime = src.videoCreateTime;
            status.VideoFrameStatus = src.VideoFrameStatus;
            status.VideoMode = src.VideoMode;

            return status;
        }

        /// <summary>
        /// Parses the x-mp4-status header, split at the first dash into mode and frame status, so
        /// PLAY-OK gives playback with ok. A mode other than PLAY or an unknown status keeps the
        /// VideoStatus defaults, and a header without a dash sets only time, delay and rate. An
        /// empty header returns null.
        /// </summary>
        private VideoStatus CreateVideoStatus(string data)
        {
            VideoStatus status = null;
            if(Util.IsStrNull(data)==false)
            {
                string[] modeStr=data.Split(new char[] { '-' }, 2);
                status = new VideoStatus();

                if(modeStr.Length>=2)
                {
                    if("PLAY".Equals(modeStr[0]))
                    {
                        status.VideoMode = VideoMode.playback;

                    }

                    switch( modeStr[1] )
                    {
                        case "OK":
                            status.VideoFrameStatus = VideoFrameStatus.ok;
                            break;
                        case "NODATA":
                            status.VideoFrameStatus = VideoFrameStatus.nodata;
                            break;
                        case "BADDATA":
                            status.VideoFrameStatus = VideoFrameStatus.baddata;
                            break;

                        case "TOP":
                            status.VideoFrameStatus = VideoFrameStatus.top;
                            break;

                        case "END":
                            status.VideoFrameStatus = VideoFrameStatus.end;
                            break;
                    }
                }


                // Stamped with the parse time, the current frame interval and the current play
                // rate; FixCloneVideoStatus restamps time and delay for each image later.
                status.videoCreateTime = DateTime.Now.Ticks;
                status.delayTime = this.GetFrameInterval();
                status.playRate = this.iPlayRate;
            }

            return status;
        }

        /// <summary>
        /// 顯示影像 
        /// @ DecodeProcess
        /// </summary>
        private void DecodeProcess()
        {
            // Processes at most one GOP per pass and then sleeps 100 ms. Any exception just ends
            // that pass, so only isRunFlag ends the loop.
            while(isRunFlag)
            {
                try
                {
                    GetOneImageAndProcessIt();

                    Thread.Sleep(100);
                }
                catch(Exception)
                {
                }
            }
        }

        /// <summary>
        /// 接收影像 
        /// @ ReceiveDataProcess
        /// </summary>
        private void ReceiveDataProcess()
        {
            // Stored in the field before the loop so Stop can abort it from another thread.
            httpWrapper = new DotNetHttpWrapper();
            HiPerfTimer timer = new HiPerfTimer();

            int    lastPlayRate     = iPlayRate;
            VideoMode lastVideoMode = this.VideoMode;
            while(isRunFlag)
            {
                try
                {
                    // A rate or mode change drops every pending GOP and every decoded frame, so
                    // nothing produced at the old speed is displayed.
                    if(lastPlayRate != iPlayRate || lastVideoMode != VideoMode)
                    {
                        imagePackQueue.Clear();
                        ClearAllQueue();
                        lastPlayRate = iPlayRate;
                        lastVideoMode = this.VideoMode;                        
                    }

                    // While paused, the loop fetches only when a reader forced it, one GOP per
                    // request, and otherwise polls every 300 ms.
                    if(isPause==false || isForceReceiveImage)
                    {
                        timer.Start();

                        isForceReceiveImage = false;

            
                        IHttpResult httpResult = GetGOPData( httpWrapper );
                        // A failed request is retried at once, without the pacing sleep.
                        if(httpResult==null)
                        {
                            continue;
                        }

                        int    sleepTime;

                        // Playback waits in 300 ms steps for room, so no GOP is lost; live drops
                        // the oldest pending GOP to keep the newest.
                        if ( VideoMode.live != this.VideoMode )
                        {
                            while ( isRunFlag && imagePackQueue.TryEnqueue(httpResult) == false ) 
                                Thread.Sleep(300);                            
                        } else
                        {
                            if( !imagePackQueue.TryEnqueue(httpResult) )
                            {
                                object temp;
                                imagePackQueue.TryDequeue( out temp );
                                imagePackQueue.TryEnqueue( httpResult );
                            }
                        }                       
              
                        timer.Stop();

                        // Paces requests at one GOP per 1000/|rate| ms minus the time already
                        // spent, so rate 4 with a 100 ms request sleeps 250 − 100 = 150 ms. A
                        // negative result means no sleep, and the sleep is capped at 1000 ms.
                        sleepTime = GOP_TIME/Math.Abs(iPlayRate) - (int)timer.Duration;

                        if( isRunFlag && sleepTime > 0 )
                        {
                            if( sleepTime > GOP_TIME )
                            {
                                sleepTime = GOP_TIME;
                            }
                            Thread.Sleep(sleepTime);
                        }
                    } else
                    {
                        Thread.Sleep(300);
                    }
                } catch (Exception)
                {
                }
            }
            // Aborts any connection left open once the loop ends.
            if(httpWrapper!=null)
                httpWrapper.Abort();
        }
        #endregion

        #region Perforemance Tune
        /// <summary>
        /// 計算目前所有通道解出來的影格總數
        /// </summary>
        /// <returns></returns>
        private int GetTotalQueueCount()
        {
            // Sums the decoded frames waiting across every queue in videoDataMap.
            int totalCount = 0;

            IDictionaryEnumerator enumer = videoDataMap.GetEnumerator();
            while( enumer.MoveNext() )
            {                
                BlockingQueue BlockQueue = (BlockingQueue)enumer.Value;
                totalCount += BlockQueue.Count;
            }

            return totalCount;
        }

        /// <summary>
        /// 計算所有通道平均剩餘影格數
        /// </summary>
        /// <returns></returns>
        private int GetAvgQueueCount()
        {
            // Integer average, so queues holding 10, 5 and 0 give 15/3 = 5; it returns 0 before
            // any queue exists, which avoids dividing by zero.
            if( videoDataMap.Count == 0 )
            {
                return 0;
            }

            return (GetTotalQueueCount()/videoDataMap.Count);
        }

        /// <summary>
        /// Called by the display side with one sleep time per shown frame. Negative values
        /// accumulate into the bad sum, zero and positive values into the good sum, and every call
        /// counts toward the scaling in TuneShowFrame.
        /// </summary>
        public void AddFrameSleepTime(int time)
        {
            if( time < 0 )
                totalBadFrameSleepTime += time;
            else
                totalGoodFrameSleepTime += time;

            iAddFrameSleepCount++;
        }

        /// <summary>
        /// Live only; lowers the adaptive rate by one but never below 1.
        /// </summary>
        private void DecreaseShowFrame()
        {
            if(VideoMode == VideoMode.playback)
                return;

            showFramePerSecond--;
            if(showFramePerSecond <= 0)
            {
                showFramePerSecond = 1;
            }
        }

        /// <summary>
        /// Live only; raises the adaptive rate by one, up to MAX_DECODE_PER_SEC.
        /// </summary>
        private void IncreaseShowFrame()
        {
            if(VideoMode == VideoMode.playback)
                return;

            showFramePerSecond++;
            if(showFramePerSecond > MAX_DECODE_PER_SEC)
            {
                showFramePerSecond = MAX_DECODE_PER_SEC;
            }
        }

        /// <summary>
        /// Live only; a GOP spans GOP_TIME, so the rate is capped at the GOP's frame count, meaning
        /// an 8-frame GOP caps it at 8.
        /// </summary>
        private void FixShowFramePerSecond( int maxFrameCount )
        {
            if(VideoMode == VideoMode.playback)
                return;

            if(showFramePerSecond > maxFrameCount)
            {
                showFramePerSecond = maxFrameCount;
            }
        }

        /// <summary>
        /// Reaction to a failed image allocation: drops all decoded frames and lowers the decode
        /// cap by one, never below 5.
        /// </summary>
        private void DecreaseShowFrameAndClearQueue()
        {
            ClearAllQueue();
            MAX_DECODE_PER_SEC--;
            if(MAX_DECODE_PER_SEC <= 5)
            {
                MAX_DECODE_PER_SEC = 5;
            }
        }

        #endregion

        #region Show image
        /// <summary>
        /// 此Process從GOP取得影像Frames, 放到各通道Queue, Replay時, 如果到最後(Play最後, 或Replay開始)會被重置
        /// @ DecodeProcess
        /// </summary>
        private long lastGOPID = 0;

        private HiPerfTimer hiPerfTimer = null;
        /// <summary>
        /// Adaptive live display rate in frames per second, kept between 1 and MAX_DECODE_PER_SEC.
        /// </summary>
        private int showFramePerSecond = AppConstant.MaxDecodeFramePerSecond;
        // 每秒最大訊號個數

        private void GetOneImageAndProcessIt()
        {
            // Takes one GOP from imagePackQueue, picks which frames to show, passes every frame to
            // the decoder in order and queues the shown ones as bitmaps. It returns early and
            // drops the GOP when the hand-off queue or body is empty, the status says no data or
            // bad data, the offset table or image size is unusable, a frame lies outside the body,
            // or the run flag or rate changes mid-GOP.
            VideoStatus videoStatus = null;
            bool isDVRRecording=false;
            DvrGopHeader header = null;

            // Rate at entry; a change while decoding abandons the rest of this GOP.
            int lastPlayRate = iPlayRate;

            IHttpResult httpResult = null;
            MemoryStream videoStream = null;
            while(isRunFlag)
            {
                object temp = null;
                imagePackQueue.TryDequeue( out temp );

                httpResult = temp as IHttpResult;
                if(httpResult==null)
                {
                    return;
                }
                videoStream=httpResult.GetStreamData();
                if(videoStream==null || videoStream.Length==0)
                {
                    return;
                }

                string attribData = httpResult.GetHeader("x-mp4-status");
                if(Util.IsStrNull(attribData)==false)
                {
                    videoStatus = CreateVideoStatus(attribData);
                }

                attribData = httpResult.GetHeader("x-machine-status");
                if(Util.IsStrNull(attribData)==false)
                {
                    isDVRRecording=ParseMachineStatus(attribData);
                }
                
                // 當有讀到影像資料, 就進入併處理的workflow
                if (videoStream.Length > 0)
                {
                    videoStream.Position = 0;
                    header = DvrGopHeaderOperator.CreateDvrGopHeader(videoStream);
                }

                // Playback takes the first GOP as it comes; live keeps reading until a GOP passes
                // the gopID check.
                if ( VideoMode.live != this.VideoMode || null == header ) break;
                //如果gopID不連號, 表示被跳號, 表示有其他POI用嚨誩更快的速度拿影像, 要主動丟掉. 只有LIVE Mode要
                if ( header.gopID > lastGOPID || header.gopID < 3 )
                {
                    lastGOPID = header.gopID;
                    break;
                }
                // A gopID that did not grow is discarded, but lastGOPID still takes its value, so
                // after 10 and then 9, a following 10 is accepted. IDs below 3 always pass, so a
                // sequence that starts again at a low number gets through.
                lastGOPID = header.gopID;
            } //while(isRunFlag)

            if(header != null)
            {
                // 如果又遇到最大值或最小值, 只有更新 VideoStatus 共用一個 Frame Rate 值並且跳出
                switch(videoStatus.VideoFrameStatus)
                {
                    // No-data and bad-data GOPs are dropped without decoding.
                    case VideoFrameStatus.nodata:
                    case VideoFrameStatus.baddata:
                        return;

                    case VideoFrameStatus.top:
                        if( videoStatus.VideoFrameStatus == mLastVideoFrameStatus && 
                            VideoMode.playback == videoStatus.VideoMode && videoStatus.playRate < 0 )
                        {
                              return;
                        }
                        break;
                    case VideoFrameStatus.end:
                        if( videoStatus.VideoFrameStatus == mLastVideoFrameStatus && 
                            VideoMode.playback == videoStatus.VideoMode && videoStatus.playRate > 0 )
                        {
                            return;
                        }
                        break;
                    default:
                        // Any status other than the four named ones is recorded as the last
                        // status.
                        mLastVideoFrameStatus = videoStatus.VideoFrameStatus;
                        break;
                }

                // Each GOP first retunes the live rate from the sleep reports, then caps it at
                // this GOP's frame count.
                TuneShowFrame();
                FixShowFramePerSecond( header.frameCount );

                // 取出此 GOP 最大會顯示幾個 Frame
                bool[] skipFlag = null;

                // frame = 8, zoom = 6
                // [0] = ok
                // [1] = nok
                // [2] = ok
                // [3] = nok
                // [4] = nok
                // [5] = ok
                // [6] = ok 
                // [7] = nok
                int fpsRate = 1;
                
                // 取出最大的每秒傳送數量
                if( bIsBackuping )
                {
                    // Backup uses its own budget, rate 2 shows half the normal frames per GOP, and
                    // every other rate uses the normal shown rate.
                    fpsRate = iMaxBackupFrameRate;
                } else if( iPlayRate == 2 )
                {
                    fpsRate = GetHalfShowFramePerSecond();
                } else
                {
                    fpsRate = GetShowFramePerSecond();
                }
                
                // 因為每一秒最少處理一個影格，所以就算所有都妹辦法處理，也至少需要處理
                // 第0個影格
                // [0]=ok
                // [1]=nok
                // [2]=nok
                // [3]=nok
                // [4]=nok
                // [5]=nok
                // [6]=nok 
                // [7]=nok
                if( fpsRate >= header.frameCount )
                {
                    // When the budget covers every frame, an all-false array means skip nothing;
                    // otherwise GetFixFrameRateFlags marks the frames to skip.
                    skipFlag = new bool[header.frameCount];
                } else
                {
                    skipFlag = Melralin.BlackBox.Util.GetFixFrameRateFlags(header.frameCount, fpsRate, true);
                }

                
                // 每個 Frame 需要前後兩個 offset (含 VOL)
                if( header.frameOffset == null || header.frameOffset.Length < header.frameCount + 2 )
                {
                    // Offsets are [0] for the VOL start, [1..frameCount] for the frame starts and
                    // one closing end, so 8 frames need 10 entries.
                    return;
                }

                int frameSize = 0;
                if(isFirstVOL)
                {
                    // 第 0 個 frame 為 VOL
                    frameSize = header.frameOffset[1] - header.frameOffset[0];
                    // VOL size is offset[1] − offset[0]; a non-positive size keeps the previous
                    // lastVOL and leaves frameSize at 0.
                    if(frameSize > 0)
                    {
                        lastVOL = new byte[frameSize];
                        videoStream.Read(lastVOL, 0, frameSize);
                    }
                }

                // 產生此 GOP 的影像
                byte[] actualImgBuf = null;

                // Rejects empty dimensions and RGB buffers whose byte count would pass
                // int.MaxValue, such as 40000 × 20000 × 3 = 2.4 billion, before the int product
                // below is computed.
                if( header.imageWidth <= 0 || header.imageHeight <= 0 ||
                    (long)header.imageWidth * header.imageHeight * 3 > int.MaxValue )
                {
                    return;
                }

                try
                {
                    // Three bytes per pixel; the decoder writes every frame of this GOP into this
                    // one buffer, and ExtractBitmap copies out of it before the next frame is
                    // decoded.
                    actualImgBuf = new byte[header.imageWidth * header.imageHeight*3];
                }
                catch(Exception)
                {
                    // A failed allocation lowers the decode cap and drops queued frames before
                    // this GOP is given up.
                    DecreaseShowFrameAndClearQueue();
                    return;
                }

                // The frame offsets index this copy of the whole response body.
                byte[] sourceImgBuf = videoStream.ToArray();
                if(sourceImgBuf.Length == 0)
                {
                    return;
                }

                // Set Header and VOL
                decoder.Decode(lastVOL, actualImgBuf, frameSize, 0, false);

                // 進行影像 Backup 時，wait 主畫面的 queue 都處理完才送進去
                BlockingQueue queue = (BlockingQueue)videoDataMap[("0")];
                if(queue!=null)
                {
                    while(bIsBackuping && isRunFlag)
                    {
                        if( queue.Count <= 0 )
                        {
                            break;
                        }
                        Thread.Sleep(200);
                    }
                }


                // Process GOP data
                for( int i = 1; i < header.frameCount+1; i++ )
                {
                    // Frame i uses skipFlag[i − 1] and the bytes from offset[i] to offset[i + 1].
                    if( isRunFlag == false )
                    {
                        return;
                    }

                    // A rate change abandons the rest of the GOP, so its frames are not queued
                    // under the old rate.
                    if( lastPlayRate != iPlayRate )
                    {
                        return;
                    }

                    bool isShowFrame = !skipFlag[i-1];
                    
                    // 取出每個 Frame 大小
                    frameSize = header.frameOffset[i + 1] - header.frameOffset[i];

                    // Drops the rest of the GOP when a frame's range does not fit in the body.
                    if( !IsFrameInBuffer(header.frameOffset[i], frameSize, sourceImgBuf.Length) )
                    {
                        return;
                    }

                    // Receive Image
                    int resultSize = decoder.Decode(sourceImgBuf, actualImgBuf, frameSize, header.frameOffset[i], isShowFrame);

                    // 如果此 Frame 有資料
                    if(resultSize > 0)
                    {
                        // Every frame goes through the decoder in order, whether shown or not;
                        // only a frame marked for showing that produced a positive size is queued.
                        if(isShowFrame)
                        {
                            if(bIsBackuping)
                            {
                                // Backup sends the full frame to the backup channel only.
                                CreateImageSourceAndPutInQueue(iBackupChannelID, actualImgBuf, header, videoStatus, isDVRRecording);
                            } else
                            {
                                if(mIsNeedDivideImage)
                                {
                                // Divide mode turns one decoded image into four quadrant bitmaps,
                                // for channels 0 to 3.
                                for( int chID = 0; chID < 4; chID++ )
                                {
                                    CreateImageSourceAndPutInQueue(chID, actualImgBuf, header, videoStatus, isDVRRecording);
                                }
                                } else
                                {
                                    CreateImageSourceAndPutInQueue(0, actualImgBuf, header, videoStatus, isDVRRecording);
                                }
                            }

                            Thread.Sleep(10);
                        }
                    }
                }//for( int i = 0; i < frameCount; i++ )
            }//if(header!=null)
        }

        /// <summary>
        /// Comparing offset with bufferLength − size avoids the overflow that offset + size could
        /// cause. For example, offset 100, size 50 and length 140 fail because 100 &gt; 90.
        /// </summary>
        private static bool IsFrameInBuffer(int offset, int size, int bufferLength)
        {
            return offset >= 0 && size >= 0 && offset <= bufferLength - size;
        }

        /// <summary>
        /// 檢查最後一次送到 queue 的 sleep time 算出最佳影像顯示數目
        /// </summary>
        private void TuneShowFrame()
        {
            // Above 2 fps the sums are scaled by reports/fps in integer arithmetic, multiplying
            // first, so 10 reports at 10 fps keep a bad sum of −300 at −300, which is below −250
            // and lowers the rate. The bad sum resets only when it triggers a decrease; the good
            // sum and the report count reset on every call.
            int totalBad = totalBadFrameSleepTime;
            int totalGood = totalGoodFrameSleepTime;

            // 因為有每 1/fps sec 加一次分數，所以這邊要修正到每一個 sec 的平均值          
            int iShowFP = GetShowFramePerSecond();
            if(iShowFP > 2)
            {
                totalBad = totalBadFrameSleepTime * iAddFrameSleepCount/iShowFP;
                totalGood = totalGoodFrameSleepTime * iAddFrameSleepCount/iShowFP;
            }

            iAddFrameSleepCount = 0;


            if( totalBad < MAX_BAD_FRAME_SLEEP_TIME )
            {
                DecreaseShowFrame();
                totalBadFrameSleepTime = 0;
            } else if ( totalGood > MAX_GOOD_FRAME_SLEEP_TIME )
            {
                IncreaseShowFrame();
            }

            totalGoodFrameSleepTime = 0;
        }


        /// <summary>
        /// 回傳要取的影像 block 的大小
        /// </summary>
        /// <param name="origWidth"></param>
        /// <param name="divBlock"></param>
        /// <returns></returns>
        private int GetVideoBlockWidth(int origWidth, int divBlock)
        {
            // Each quadrant is half the width minus AppConstant.FixWidthEdge, which trims columns
            // from its right side.
            return origWidth/divBlock-AppConstant.FixWidthEdge;
        }

        /// <summary>
        /// 回傳要取的影像 block 的大小
        /// </summary>
        /// <param name="origHeight"></param>
        /// <param name="divBlock"></param>
        /// <returns></returns>
        private int GetVideoBlockHeight(int origHeight, int divBlock)
        {
            // Half the height, untrimmed.
            return origHeight/divBlock;
        }

        /// <summary>
        /// Copies the GOP status with a fresh creation time and a per-image delay. Fast playback
        /// rates bypass GetFrameInterval, so rate 8 gives 125 ms and rate −4 gives 250 ms with no
        /// correction or clamping; rate 1, rate 2 and live use GetFrameInterval.
        /// </summary>
        VideoStatus FixCloneVideoStatus( VideoStatus src )
        {
            VideoStatus videoStatus = CloneVideoStatus(src);

            videoStatus.videoCreateTime = System.DateTime.Now.Ticks;
            
            if(this.VideoMode == VideoMode.playback)
            {
                if( iPlayRate > 2 )
                {
                    // 快轉大於 1 倍速時 (即 3 倍以上)，播放頻率就不正常
                    // 所以採用與 iPlayRate == 2 時相同動作
                    videoStatus.delayTime = GOP_TIME / iPlayRate;
                } else if(iPlayRate <= -1)
                {
                    videoStatus.delayTime = GOP_TIME / -iPlayRate;
                } else
                {   
                    videoStatus.delayTime = this.GetFrameInterval();
                }
            } else
            { 
                videoStatus.delayTime = this.GetFrameInterval();
            }

            return videoStatus;
        }

        /// <summary>
        /// 產生影像來源，並且加入影像 queue
        /// </summary>
        /// <param name="sourceBuf"></param>
        private void CreateImageSourceAndPutInQueue(int chID, byte[] videoBuf, DvrGopHeader header, VideoStatus videoStatus, bool isDVRRecording)
        {
            // Finds the viewers of one channel, builds its bitmap and queues it once per distinct
            // viewer position. In divide mode the channel picks both the viewer list and the
            // quadrant; otherwise the full image goes to the viewers of channel 0. Nothing is
            // built when the channel has no viewer list.
            IList viewerPosVector;
            int tempW;
            int tempH;

            int lastPlayRate = iPlayRate;

            if(mIsNeedDivideImage)
            {
                viewerPosVector = (IList)channelMapViewerPos[chID.ToString()];
                tempW = GetVideoBlockWidth(header.imageWidth, 2);
                tempH = GetVideoBlockHeight(header.imageHeight, 2);
            } else
            {
                viewerPosVector = (IList)channelMapViewerPos["0"];
                tempW = header.imageWidth;
                tempH = header.imageHeight;
            }

            if(viewerPosVector!=null)
            {
                ImageSource imageSource = new ImageSource();

                byte[] newVideoBuf;
                if( mIsNeedDivideImage )
                {
                    newVideoBuf = ExtractBitmap(videoBuf, tempW, tempH, header.imageWidth, header.imageHeight, chID, 2);
                } else
                {
                    newVideoBuf = ExtractBitmap(videoBuf, tempW, tempH, header.imageWidth, header.imageHeight, chID, 1);
                }

                // A null bitmap means the allocation failed, which ExtractBitmap has already
                // handled.
                if(newVideoBuf==null)
                {
                    return;
                }

                imageSource.memStream = new MemoryStream(newVideoBuf);
                imageSource.dvrHeader = header;

                MachineStatus mStatus = new MachineStatus();
                mStatus.isRecording = isDVRRecording;
                // Negative channel ids are reported as channel 0. This MachineStatus object is
                // shared by every copy queued for this frame.
                mStatus.channelIndex = chID<0?0:chID;

                imageSource.machineStatus = mStatus;

                // Marks positions already served, so a position listed twice gets only one copy;
                // positions must be below 16.
                bool[] usedFlag = new bool[maxViewerPos];

                bool isWaitQueue = (VideoMode == VideoMode.playback);
                if(viewerPosVector.Count>0)
                {
                    int viewerPos = (int)viewerPosVector[0];
                    // In live mode, a paused viewer position drops its oldest frame for each new
                    // one, so its queue does not grow; other modes never force this.
                    bool isForceDequeue = channelPauseFlag[viewerPos];
                    if(VideoMode != VideoMode.live)
                    {
                        isForceDequeue = false;
                    }

                    imageSource.videoStatus = FixCloneVideoStatus(videoStatus);



                    // Skips queuing when the rate changed while the bitmap was built.
                    if(lastPlayRate != iPlayRate)
                        return;

                    AddVideoToQueue(viewerPos, imageSource, isWaitQueue, isForceDequeue);
                    usedFlag[viewerPos] = true;
                }

                if(viewerPosVector.Count>1)
                {
                    for( int j = 1 ; j < viewerPosVector.Count ; j++ )
                    {
                        int viewerPos = (int)viewerPosVector[j];
                        if( !usedFlag[viewerPos] )
                        {
                            usedFlag[viewerPos] = true;

                            ImageSource otherImage = new ImageSource();
                            byte[] otherBuf = null;
                            try
                            {
                                // Each further viewer gets its own copy of the bytes and its own
                                // stream, so readers never share a stream position.
                                otherBuf = new byte[newVideoBuf.Length];
                            }
                            catch(Exception)
                            {
                                DecreaseShowFrameAndClearQueue();
                                return;
                            }

                            Array.Copy(newVideoBuf, 0, otherBuf, 0, newVideoBuf.Length);

                            otherImage.memStream = new MemoryStream(otherBuf);
                            otherImage.dvrHeader = header;

                            otherImage.videoStatus = FixCloneVideoStatus(videoStatus);
                            otherImage.machineStatus = mStatus;

                            bool isForceDequeue = channelPauseFlag[viewerPos];
                            if(VideoMode != VideoMode.live)
                            {
                                isForceDequeue = false;
                            }

                            if(lastPlayRate != iPlayRate)
                            {
                                return;
                            }

                            AddVideoToQueue(viewerPos, otherImage, isWaitQueue, isForceDequeue);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds a 24-bit BMP file in memory from one block of the decoded RGB image: 54 header
        /// bytes, then height rows of width × 3 bytes, with 4 spare bytes at the end. With divBlock
        /// 1 and id 0, the whole image is copied.
        /// </summary>
        private byte[] ExtractBitmap(byte[] source, int width, int height, int srcW, int srcH, int id, int divBlock)
        {
            int divW = srcW/divBlock;
            int divH = srcH/divBlock;

            byte[] destBuffer = null;

            try
            {
                destBuffer = new byte[width*height*3+58];
            }
            catch(Exception)
            {
                DecreaseShowFrameAndClearQueue();
                return null;
            }

            // Pixels follow the two headers at 54, where libgdiplus reads them whatever bfOffBits says.
            int destIndex = 54;

            // Writes the BM signature, the file size, a pixel offset of 54, a 40-byte info header,
            // width, height, one plane, 24 bits per pixel, and the image byte count (total length
            // minus 58).
            destBuffer[0] = 0x42;
            destBuffer[1] = 0x4D;

            BitConverterEx.PutNumToArray(destBuffer,  2, destBuffer.Length);
            BitConverterEx.PutNumToArray(destBuffer, 10, 54);
            BitConverterEx.PutNumToArray(destBuffer, 14, 0x28);
            BitConverterEx.PutNumToArray(destBuffer, 18, width);

            BitConverterEx.PutNumToArray(destBuffer, 22, height);
            BitConverterEx.PutNumToArray(destBuffer, 26, (short)0x0001);
            BitConverterEx.PutNumToArray(destBuffer, 28, (short)0x0018);
            BitConverterEx.PutNumToArray(destBuffer, 34, destBuffer.Length-58);

            // The column block is id % divBlock, and the row block is id / divBlock counted back
            // from the end of the source rows. With 640 × 480 and divBlock 2, id 0 starts at
            // column 0 and row 240, and id 3 starts at column 320 and row 0. Each row copies width
            // × 3 bytes.
            int startW = divW*(id%divBlock);

            int startH = srcH-(divH*(id/divBlock) + divH);

            for(int h=0; h<height; h++)
            {
                int srcIndex = ((startH++)*srcW+startW)*3;
                Array.Copy(source, srcIndex, destBuffer, destIndex, width * 3);
                destIndex            += width * 3;
            }
            return destBuffer;
        }


        private void AddVideoToQueue(int id, object data, bool isWaitQueue, bool isForceDequeue)
        {
            // 取得目前 Queue 資訊，如果不存在就建立新的 Queue
            BlockingQueue queue = (BlockingQueue)videoDataMap[(id.ToString())];
            // Queues are created on first use, with capacity MAX_VIDEO_QUEUE_SIZE.
            if(queue==null)
            {
                queue = new BlockingQueue(MAX_VIDEO_QUEUE_SIZE);
                videoDataMap[id.ToString()] = queue;
            }

            // For Live and Playback mode, discard old frames.
            if(isForceDequeue || IsOverSafeQueue(queue))
            {
                // Removing one frame before adding the next keeps the count from climbing past the
                // threshold.
                try
                {
                    object temp;
                    queue.TryDequeue(out temp);
                }
                catch
                {}
            }

            queue.TryEnqueue(data);
        }

        /// <summary>
        /// True when more than 5 frames and at least two seconds' worth at MAX_DECODE_PER_SEC are
        /// queued; with a cap of 15, trimming starts at 30 frames.
        /// </summary>
        private bool IsOverSafeQueue(BlockingQueue queue)
        {
            bool result = false;
            int c = queue.Count;
            if(this.VideoMode == VideoMode.playback)
            {
                if( ( c > 5 && c >= ( MAX_DECODE_PER_SEC * 2 ) ) )
                {
                    result = true;
                }
            } else
            {
                if( c > 5 && c >= ( MAX_DECODE_PER_SEC * 2 ) )
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// 取出對應通道的影像
        /// </summary>
        /// <param name="id"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public ImageSource GetVideoDataFromQueue( int id, int timeout )
        {
            // Reader entry point. While paused outside backup, it returns the cached image for id,
            // or null if there is none, and advances only on a forward step; otherwise it waits
            // for a new frame through ForceGetVideoDataFromQueue.
            ImageSource result = null;
            if(isPause && !bIsBackuping)
            {

                lock(this)
                {
                    if(bIsForwardStep == true)
                    {
                        bIsForwardStep = false;

                        ICollection keys = channelMapViewerPos.Keys;

                        // A position shared by several channels is advanced only once per step.
                        bool[] hasCollectedFlag = new bool[maxViewerPos];

                        foreach(object chKey in keys)
                        {
                            IList viewerPosVector = channelMapViewerPos[chKey] as IList;
                            if(viewerPosVector != null)
                            {
                                foreach(int viewerPos in viewerPosVector)
                                {
                                    if(hasCollectedFlag[viewerPos] == false)
                                    {
                                        hasCollectedFlag[viewerPos] = true;
                                        // With timeout 0, a position that has no queue yet is
                                        // given up on at once.
                                        cacheLastImage[viewerPos] = ForceGetVideoDataFromQueue(viewerPos, 0);
                                    }
                                }
                            }
                        }
                    }
                }
                result = (ImageSource)cacheLastImage[id];
            } else
            {
                result = ForceGetVideoDataFromQueue(id, timeout);
            }
            return result;
        }

        /// <summary>
        /// 發現 maybe no Ack. 減少一秒影像個數
        /// </summary>
        private void DecreaseFrameIntervalEC()
        {
            // Lowers the correction after an empty read, which lengthens GetFrameInterval by 1 ms,
            // down to −5.
            iFrameIntervalErrorCorrect--;
            if(iFrameIntervalErrorCorrect < -5)
            {
                iFrameIntervalErrorCorrect = -5;
            }
        }

        /// <summary>
        /// 發現 maybe no Ack. 增加一秒影像個數
        /// </summary>
        private void IncreaseFrameIntervalEC()
        {
            // Raises the correction after a stale live frame, which shortens GetFrameInterval by 1
            // ms, up to 5.
            iFrameIntervalErrorCorrect++;
            if(iFrameIntervalErrorCorrect > 5)
            {
                iFrameIntervalErrorCorrect = 5;
            }
        }

        /// <summary>
        /// 強制等 queue 有值但是只存在最多一個 GOP​ 的時間，回傳對應通道的影像
        /// </summary>
        /// <param name="id"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        private ImageSource ForceGetVideoDataFromQueue( int id, int timeout )
        {
            // Waits for the next frame of viewer position id. If the position has no queue yet, it
            // polls every 50 ms until the timeout runs out; for example, 120 ms polls at 70 and 20
            // left, then sleeps the last 20 ms and returns null. A null result lowers the interval
            // correction.
            ImageSource result = null;
            int retryWaitTime = timeout;
            // Entry time, compared with each frame's creation time to judge staleness.
            long lastGetTime = DateTime.Now.Ticks;

            while(isRunFlag)
            {
                BlockingQueue queue;
                if((queue = (BlockingQueue)videoDataMap[id.ToString()])!=null)
                {
                    if(isPause)
                    {
                        lock(this)
                        {
                            // Paused with nothing queued: asks the receive thread for one GOP and
                            // waits in 100 ms steps, holding lock(this), until a frame arrives or
                            // 60 seconds pass.
                            if(isPause && queue.Count==0)
                            {
                                // force receive an image from host
                                isForceReceiveImage = true;

                                // no longer than the receive thread waits for that GOP
                                for( int wait = 0; isRunFlag && queue.Count == 0 && wait < MAX_TIME_WAIT_RECEIVE_GOP; wait += 100 )
                                {
                                    Thread.Sleep(100);
                                }
                            }
                        }
                    }


                    // In live mode, a frame older than VideoExpireTime, read while more than half
                    // a second's worth still waits, is discarded: the correction rises and the
                    // next frame is taken unconditionally. Otherwise, frames made at another play
                    // rate are skipped until one matches.
                    bool isLessThanOneGop = true;
                    int halfShowFramePerSecond = GetHalfShowFramePerSecond();
                    while(isRunFlag)
                    {
                        result = null;
                        try
                        {
                            // Any exception from Dequeue counts as no frame.
                            result = (ImageSource)queue.Dequeue(retryWaitTime);
                        }catch{}
                        
                        if( result == null || !isLessThanOneGop )
                        {
                            break;
                        }

                        // 不是依據我們所顯示到的位置(Display position )，而是要依據 data 生成的 
                        // 位置來修改，所以要依照 videoStatus(media status) 的位置來修改。
                        // 而 display position 的時間會很不準確，因為會受到外力或網路不順的影響。

                        // 避免時間差在太遠的地方
                        if( this.VideoMode == VideoMode.live && 
                            queue.Count > halfShowFramePerSecond && lastGetTime - result.videoStatus.videoCreateTime > VideoExpireTime)
                        {
                            isLessThanOneGop = false;
                            IncreaseFrameIntervalEC();
                        } else if( result.videoStatus.playRate == iPlayRate )
                        {
                            break;
                        }
                    }

                    if(result == null)
                    {
                        break;
                    }

                    // The current pause, playback and rate state are stamped at read time, not at
                    // decode time.
                    result.machineStatus.isPaused = isPause;
                    result.machineStatus.isPlaying = (this.myVideoMode == VideoMode.playback );
                    result.machineStatus.playRate = iPlayRate;
                    // Cached so that a pause can keep showing it.
                    cacheLastImage[id] = result;
                    break;
                } else
                {
                    retryWaitTime-=CheckQueueInterval;    // 重來確認時間是否還夠
                    if(retryWaitTime < 0)             // 時間到所以回傳 NULL
                    {
                        // Sleeps only the part of the last interval that was left.
                        Thread.Sleep(retryWaitTime + CheckQueueInterval);
                        break;
                    }
                    Thread.Sleep(CheckQueueInterval); // 否則等一下再來
                }
            }

            if(result == null)  // 會頻繁發生 NULL
            {
                DecreaseFrameIntervalEC();
            }

            return result;
        }
        #endregion
        
        #region Media Controls
        /// <summary>
        /// Setting it, even to the same value, makes the next playback request carry it once.
        /// </summary>
        public int PlayEntry
        {
            get
            {
                return iPlayEntry;
            }
            set
            {
                iPlayEntry = value;
                isResetPlayEntry=true;
            }
        }

        /// <summary>
        /// Plain field access; the receive loop notices a change by comparing with its last value,
        /// and then flushes all queues.
        /// </summary>
        public VideoMode VideoMode
        {
            get
            {
                return myVideoMode;
            }
            set
            {
                this.myVideoMode = value;
            }
        }

        /// <summary>
        /// Back to 0, so the first live GOP after a mode change passes the gopID check.
        /// </summary>
        private void ResetGopID()
        {
            lastGOPID = 0;
        }

        /// <summary>
        /// Switches to playback at rate 1 without touching the pause flag. A non-empty time search
        /// is kept for the next request, while a null or empty one leaves any pending search in
        /// place. Pending GOPs are discarded.
        /// </summary>
        public void Play( string timeSearchStr )
        {
            iPlayRate = 1;
            VideoMode = VideoMode.playback;
            isFirstVOL=true;

            if( !Util.IsStrNull(timeSearchStr) )
            {
                this.timeSearchStr = timeSearchStr;
            }

            ResetGopID();
            imagePackQueue.Clear();
        }

        public void Play()
        {
            Play(null);
        }

        /// <summary>
        /// Leaves pause and returns to live at rate 1, discarding pending GOPs.
        /// </summary>
        public void Live()
        {
            isPause = false;
            iPlayRate = 1;

            VideoMode = VideoMode.live;
            isFirstVOL=true;

            ResetGopID();
            imagePackQueue.Clear();
        }

        /// <summary>
        /// Doubles a non-negative rate, 1 → 2 → 4 → 8, wrapping to 1 past 8; any reverse rate goes
        /// straight to 1. It unpauses but keeps the mode.
        /// </summary>
        public int Forward()
        {
            isPause = false;
            if(iPlayRate > -1)
            {
                iPlayRate += iPlayRate;
            } else if(iPlayRate<0)
            {
                iPlayRate = 1;
            }

            if(iPlayRate==0)
            {
                iPlayRate=1;
            } else if(iPlayRate > MAX_FORWORD_RATE )
            {
                iPlayRate = 1;
            }
            
            return iPlayRate;
        }

        /// <summary>
        /// Clears decoded frames first. Then a rate of 1 or more becomes −1, and negative rates
        /// double, −1 → −2 → −4 → −8, wrapping to −1 past −8.
        /// </summary>
        public int Review()
        {
            isPause = false;

            ClearAllQueue();
            if(iPlayRate>0)
            {
                iPlayRate = -1;
            } else
            {
                iPlayRate += iPlayRate;
            }

            if(iPlayRate==0)
            {
                iPlayRate=-1;
            } else if(iPlayRate < MAX_REVIEW_RATE )
            {
                iPlayRate = -1;
            }
            
            return iPlayRate;
        }

        /// <summary>
        /// Both pausing and resuming reset the rate to 1 and switch to playback, so pausing live
        /// video turns it into playback.
        /// </summary>
        public void Pause(bool isPause)
        {
            iPlayRate=1;
            this.isPause=isPause;
            this.VideoMode = VideoMode.playback;
        }

        /// <summary>
        /// 進行影像備份
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="isEnable"></param>
        public void SetBackupMode(int channelID, bool isEnable)
        {
            SetBackupMode( channelID, isEnable, AppConstant.MaxDecodeFramePerSecond );
        }

        /// <summary>
        /// 進行影像備份
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="isEnable"></param>
        /// <param name="backupFrameRate"></param>
        public void SetBackupMode(int channelID, bool isEnable, int backupFrameRate)
        {
            // Enabling remembers the pause state and unpauses so GOPs keep flowing; disabling
            // pauses. Either way, playback mode is forced and the channel is recorded.
            if(isEnable)
            {
                bPauseBeforeBackup = this.isPause;
                this.isPause = false;
                iMaxBackupFrameRate = backupFrameRate;
            } else
            {
                this.isPause = true;
            }
            
            VideoMode = VideoMode.playback;
            bIsBackuping = isEnable;
            iBackupChannelID = channelID;
        }

        /// <summary>
        /// Indexed by viewer position, so ChannelPause accepts only 0 to 15; any other index throws
        /// IndexOutOfRangeException.
        /// </summary>
        private bool[] channelPauseFlag = new bool[maxViewerPos];

        public void ChannelPause( int queueID, bool isPause )
        {
            channelPauseFlag[queueID]=isPause;
        }

        /// <summary>
        /// Sent as net_id with every later request; a null or empty value stops it being sent.
        /// </summary>
        public void SetNetID(string netID)
        {
            this.netID = netID;
        }

        /// <summary>
        /// Reflects the receive thread only.
        /// </summary>
        public bool IsRunning()
        {
            return receiveDataThread!=null && receiveDataThread.IsAlive;
        }

        /// <summary>
        /// Applies to live requests; it also resets the adaptive rate to the current cap.
        /// </summary>
        public void SetIFrameOnly( bool onlyI )
        {
            bLiveOnlyIFrame = onlyI;
            this.showFramePerSecond = this.MAX_DECODE_PER_SEC;
        }
        #endregion
 
        /// <summary>
        /// Set once, in the constructor.
        /// </summary>
        private string hostUrl = null;
        private string timeSearchStr = null;
        private string netID = null;
        private bool bLiveOnlyIFrame = false;

        /// <summary>
        /// Set from the constructor's isDivideImage; it chooses between quadrant splitting and
        /// whole images.
        /// </summary>
        private bool mIsNeedDivideImage = true;
    }
}
