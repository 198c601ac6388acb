/*
 * Copies one HTTP response body into an open file on its own thread and tracks how many bytes it
 * has written. A periodic timer samples that count; if it stops growing for a set number of ticks,
 * the timer aborts the thread. Suspend and cancel only lower flags, which the read loop checks
 * between chunks. Every exit path ends in unInit, which runs once. unInit closes the HTTP stream,
 * the file and the response, then raises ThreadFinished. getNewRange tells the caller where to
 * resume.
 */
using GatewayProxy.Interface;
using GatewayProxy.Upload;
using System;
using System.Linq;
using System.Threading;
using System.Net;
using System.IO;
using Utils;

namespace GatewayProxy.Download
{
    internal class DownloadThread : TaskThread
    {
        /// <summary>
        /// -1 means no sample has been taken yet. The first timer tick replaces it with the current
        /// count.
        /// </summary>
        private long lastDownloadSize = -1;
        /// <summary>
        /// Counts consecutive timer ticks in which no new bytes arrived. Any progress resets it to
        /// zero.
        /// </summary>
        private int timeoutCount;
        private long downloadedSize;
        private Timer processTimer;
        /// <summary>
        /// Guards only the timer teardown. It is separate from timerCallBackLockObj, so the
        /// callback can call StopTimer while holding its own lock without blocking itself.
        /// </summary>
        private object lockObj = new object();
        private object timerCallBackLockObj = new object();
        private Thread thisThread;
        private HttpWebResponse response;
        private FileStream fileStream;
        private Stream httpStream;
        public event Action<GatewayProxy.Interface.TaskThread> ThreadFinished;
        /// <summary>
        /// Range is a struct, so this is a copy. Changes the caller makes later through its ref
        /// argument are not seen here.
        /// </summary>
        private Range range;
        /// <summary>
        /// Cleared by the first unInit, so a timeout from the timer thread and the download
        /// thread's finally block do not both close the streams or raise ThreadFinished twice.
        /// </summary>
        private bool mNeedUninit = true;

        public long DownloadedSize
        {
            get { return downloadedSize; }
        }

        public long StartedRange { get; private set; }

        internal DownloadThread(HttpWebResponse response, FileStream fileStream, Stream httpStream, ref Range range)
        {
            this.response = response;
            this.fileStream = fileStream;
            this.httpStream = httpStream;
            this.range = range;
            // Kept separately from range.from so getNewRange can add the bytes written in this run
            // to the original start.
            this.StartedRange = range.from;
        }

        public override void ThreadStart()
        {
            // Set before the thread runs, so a cancel or suspend that comes first is not
            // overwritten.
            this.ThreadStateCode = TaskErrorCode.Start_Ok;
            thisThread = new Thread(new ThreadStart(this.ThreadDownLoad));
            thisThread.Start();
        }

        public void ThreadDownLoad()
        {
            byte[] downBuffer = new byte[4096];
            try
            {
                this.StartTimer();
                int receiveLength;
                // IsStarting is checked before every read, so suspend or cancel takes effect
                // within one 4096-byte chunk. A Read that returns 0 means the body has ended.
                while (IsStarting && (receiveLength = httpStream.Read(downBuffer, 0, downBuffer.Length)) != 0)
                {
                    fileStream.Write(downBuffer, 0, receiveLength);
                    downloadedSize += receiveLength;
                }
                fileStream.Flush();
                // A suspend or cancel has already replaced Start_Ok, so a partial file is not
                // validated and not marked Success.
                if (this.ThreadStateCode == TaskErrorCode.Start_Ok)
                {
                    // Starting at 0 with to 1000 expects 1000 bytes. For a nonzero start, from
                    // equals StartedRange here, so the expected count is the remaining bytes.
                    long needReceieveLength = range.to - range.from;
                    if (downloadedSize != needReceieveLength)
                    {
                        LogUtil.Log.Error(string.Format("下载完成后文件校验错误,已下载字节数{0}, 需下载字节数{1}", downloadedSize, needReceieveLength));
                        // After a suspend or cancel that lands during validation, the size
                        // mismatch is only logged. Otherwise the thrown exception falls into the
                        // general catch and the state becomes Net_Error.
                        if (IsStarting)
                        {
                            throw new Exception("下载文件校验错误");
                        }
                    }
                    if (IsStarting)
                    {
                        this.ThreadStateCode = TaskErrorCode.Success;                        
                    }
                }
            }
            catch (InvalidOperationException ex)
            {                
                LogUtil.Log.Error(ex.StackTrace, ex);
                this.ThreadStateCode = TaskErrorCode.IO_Error;
            }
            catch (ThreadAbortException ex)
            {
                LogUtil.Log.Error(ex.StackTrace, ex);
                this.ThreadStateCode = TaskErrorCode.TimeOut;
            }
            catch (System.Net.Sockets.SocketException ex)
            {                
                LogUtil.Log.Error(ex.StackTrace, ex);
                this.ThreadStateCode = TaskErrorCode.Net_Error;
            }
            catch (IOException ex)
            {                
                LogUtil.Log.Error(ex.StackTrace, ex);
                this.ThreadStateCode = TaskErrorCode.Net_Error;
            }
            catch (Exception ex)
            {                
                LogUtil.Log.Error(ex.StackTrace, ex);
                this.ThreadStateCode = TaskErrorCode.Net_Error;
            }
            finally
            {
                // Whatever code the thread ended with is handed to unInit. If the timer already
                // ran unInit with TimeOut, this call returns at once.
                this.unInit(this.ThreadStateCode);                
            }
        }

        public void unInit(TaskErrorCode errorCode)
        {
            // Both the download thread and the timer callback enter here. The lock together with
            // mNeedUninit makes the first caller's error code the final one.
            lock (thisThread)
            {
                if (!mNeedUninit)
                {
                    return;
                }
                mNeedUninit = false;
                this.ThreadStateCode = errorCode;
                this.StopTimer();
                httpStream.Close();
                fileStream.Close();
                response.Close();
                // Lowered before ThreadFinished fires, so handlers see the thread as stopped.
                IsStarting = false;
                if (null != ThreadFinished)
                {
                    ThreadFinished(this);
                }
            }
        }

        public override void ThreadSuspend()
        {
            // Only flags are set. The read loop exits at its next check, and cleanup still runs
            // through unInit with Suspend as the code.
            this.IsStarting = false;
            this.ThreadStateCode = TaskErrorCode.Suspend;
        }

        public override void ThreadCancel()
        {
            this.IsStarting = false;
            this.ThreadStateCode = TaskErrorCode.Cancel;
        }

        /// <summary>
        /// Resume point for a later request. For example, with StartedRange 1000, range.to 5000 and
        /// 1500 bytes written, the new range is 2500 to 5000.
        /// </summary>
        public Range getNewRange()
        {
            Range newRange;
            newRange.from = downloadedSize + StartedRange;
            newRange.to = range.to;

            return newRange;
        }

        private void StartTimer()
        {
            TimerCallback timerCallback = new TimerCallback(this.ExecProcessCallBackEvent);
            // A due time of 0 makes the first tick fire immediately, which seeds lastDownloadSize.
            // Later ticks come every TaskProcessCallBackTime milliseconds.
            processTimer = new Timer(timerCallback, null, 0, UADControl.TaskProcessCallBackTime);
        }

        private void StopTimer()
        {
            lock (lockObj)
            {
                if (null == processTimer)
                {
                    return;
                }
                // -1 is Timeout.Infinite, so no further callbacks are scheduled before the timer
                // is disposed. Setting the field to null makes later calls return early.
                processTimer.Change(-1, 0);
                processTimer.Dispose();
                processTimer = null;
            }
        }

        /// <summary>
        /// Stall detection. On the first tick the sample equals the current count, so timeoutCount
        /// becomes 1. Any growth resets the count and returns. For example, with a limit of 3,
        /// three ticks in a row without new bytes stop the timer, abort the thread and finish with
        /// TimeOut.
        /// </summary>
        private void ExecProcessCallBackEvent(object target)
        {
            lock (timerCallBackLockObj)
            {
                if (lastDownloadSize == -1)
                {
                    lastDownloadSize = downloadedSize;
                }
                if (lastDownloadSize == downloadedSize)
                {
                    timeoutCount++;
                }
                else
                {
                    lastDownloadSize = downloadedSize;
                    timeoutCount = 0;
                    return;
                }
                // Equality is enough because the timer is stopped once the count reaches the
                // limit, so the count cannot climb past it.
                if (timeoutCount == UADControl.ReadOrWriteFromUriTimeOut)
                {
                    this.StopTimer();
                    thisThread.Abort();
                    this.unInit(TaskErrorCode.TimeOut);
                }
            }
        }
    }
}
