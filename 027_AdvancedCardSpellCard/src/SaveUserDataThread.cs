/*
 * Debounces the end of handwriting: after EndWrite stamps the time, a background thread polls
 * every 100 ms and, once more than 1200 ms pass without another EndWrite or Start, runs the
 * handler on the parent control's UI thread with mEventSender and mEventArgs, then resets state
 * and exits. Start resets the pending flag and launches a worker only when none exists.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace AdvancedCard.SpellCard
{
    /// <summary>
    /// 保存笔写数据片段
    /// </summary>
    public class SaveUserDataThread
    {
        /// <summary>
        /// Null means no worker exists; clear resets it so the next Start creates a fresh thread.
        /// </summary>
        private Thread mThreadTime = null;

        private Boolean mRunning = false;
        private long mTick = 0;
        private Boolean mMonitorEnd = false;
        private UserControl mParent = null;
        private RoutedEventHandler mHandler = null;
        public RoutedEventArgs mEventArgs = null;
        public Object mEventSender = null;

        public SaveUserDataThread(UserControl uc, RoutedEventHandler handler)
        {
            mParent = uc;
            mHandler = handler;
        }

        public void Start()
        {
            lock (this)
            {
                // Clearing the flag here cancels a pending save, so starting a new stroke
                // postpones it until the next EndWrite.
                mTick = 0;
                mMonitorEnd = false;
                if (mThreadTime != null)
                {
                    return;
                }
                mThreadTime = new Thread(EndWriteRunning);
                mRunning = true;
                mThreadTime.Start();
            }
        }

        public void Stop()
        {
            clear();
        }


        public void EndWrite()
        {
            lock (this)
            {
                // Each call restarts the countdown; calls at 5000 and 5800 ms move firing past
                // 7000 ms.
                mTick = Environment.TickCount;
                mMonitorEnd = true;
            }
        }

        private void EndWriteRunning()
        {
            while (mRunning)
            {
                if (mMonitorEnd == false)
                {
                    Thread.Sleep(100);
                }
                else
                {
                    if (Environment.TickCount - mTick > 1200)
                    {
                        // Invoke blocks this worker until the handler finishes on the UI thread.
                        mParent.Dispatcher.Invoke(new Action(()=> {
                            try
                            {
                                mHandler(mEventSender, mEventArgs);
                                (mEventSender as SpellControl).ClearSaveUserTrackData();
                            }
                            catch(Exception)
                            { }
                        }));
                        lock (this)
                        {
                            clear();
                        }
                        break;
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
            }
        }

        private void clear()
        {
            // The polling loop exits at its next check once this is false.
            mRunning = false;
            mMonitorEnd = false;
            mTick = 0;
            mThreadTime = null;
        }
    }
}
