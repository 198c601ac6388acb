using System.Threading;
using System.Windows;

namespace EBookLib
{
    /// <summary>
    /// 后台缓存服务: runs posted handlers on the thread pool. Each post is numbered; a handler's
    /// result is current only while no later post has been made.
    /// </summary>
    public static class CacheService
    {
        private static int sCurrentIndex;

        public static int CurrentIndex()
        {
            return sCurrentIndex;
        }

        /// <summary>
        /// The handler gets an AsyncTask carrying this post's number as its sender.
        /// </summary>
        public static void PostHandle(RoutedEventArgs args, RoutedEventHandler handler)
        {
            AsyncTask task = new AsyncTask(Interlocked.Increment(ref sCurrentIndex));
            ThreadPool.QueueUserWorkItem(state => handler(task, args));
        }
    }

    /// <summary>
    /// 异步任务: one post to CacheService.
    /// </summary>
    public class AsyncTask
    {
        public AsyncTask(int index)
        {
            this.Index = index;
        }

        public int Index { get; private set; }

        public static int GetCurrentIndex(object task)
        {
            return ((AsyncTask)task).Index;
        }
    }
}
