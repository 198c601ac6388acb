using System;
using System.Threading;

namespace UserTrackService
{
    public class MutexWaiter : IDisposable
    {
        Mutex mutex = null;

        public MutexWaiter(string mutexName)
        {
            mutex = new Mutex(false, mutexName);

            try
            {
                // Blocks until owned; an abandoned mutex still counts as acquired, so that
                // exception is ignored.
                mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            { 
            
            }
        }

        public void Dispose()
        {
            mutex.ReleaseMutex();
        }
    }
}
