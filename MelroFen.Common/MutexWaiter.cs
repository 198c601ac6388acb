/*
 * Takes a named system-wide mutex when constructed and releases it in Dispose, so wrapping an
 * instance in a using block holds the lock for that scope.
 */
using System;
using System.Threading;

namespace MelroFen.Common
{
    public class MutexWaiter : IDisposable
    {
        Mutex mutex = null;

        public MutexWaiter(string mutexName)
        {
            // Created unowned, so ownership comes only from the wait below.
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

        public MutexWaiter(string mutexName, int millisecondsTimeout)
        {
            mutex = new Mutex(false, mutexName);

            try
            {
                // On timeout the constructor throws, so no instance exists to Dispose.
                if (!mutex.WaitOne(millisecondsTimeout))
                    throw new TimeoutException(mutexName);
            }
            catch (AbandonedMutexException)
            {
            }
        }

        public void Dispose()
        {
            // Must run on the thread that acquired the mutex.
            mutex.ReleaseMutex();
        }
    }
}
