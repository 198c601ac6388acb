using MelroFen.Common;
using MelroFen.RemotingBase;
using System;
using System.Runtime.Remoting;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;


namespace MelroFen.EngineService.Interface
{
    /// <summary>
    /// Base for engine host processes; one instance blocks in WaitForExit until Exit is called or
    /// the master stops refreshing its timestamp.
    /// </summary>
    public abstract class HostService : MarshalByRefObject
    {
        protected Semaphore Sem;
        protected SynchronizationContext syncCtx;

        protected HostService()
        {
            this.syncCtx = AsyncOperationManager.SynchronizationContext;
            // Initial count 0, maximum 1, so WaitOne blocks until the first Release.
            Sem = new Semaphore(0, 1);
        }

        public virtual void Exit()
        {
            // With a maximum of 1, releasing while the count is already 1 throws
            // SemaphoreFullException.
            Sem.Release();
        }


        /// <summary>
        /// 开启一个线程来监测，如果监测到没有Master主进程的时候，则退出
        /// </summary>
        public virtual void WaitForExit()
        {
            Console.WriteLine("Wait for exit...");
            Thread checkthread = new Thread(CheckMasterProcess)
            {
                Name  = "CheckMaterThread"
            };
            checkthread.Start();
            // Blocks until Exit runs or the watchdog thread finds the master timestamp stale.
            Sem.WaitOne();
            checkthread.Abort();
            Exit();
        }

        private void CheckMasterProcess()
        {
            while (true)
            {
                if (!this.CheckMaster())
                {
                    Sem.Release();
                    Console.WriteLine("No Master process  exists,exit now!");
                    return;
                }
                // Polls every 2000 ms; the loop ends only after a stale timestamp has released the
                // semaphore.
                Thread.Sleep(2000);
            }
        }

        bool CheckMaster()
        {
            using (MemMapFileReader reader = new MemMapFileReader("MILEFEN_ENGINE_MMF"))
            {
                // The master's last refresh time, read from the shared memory map named above.
                DateTime lastCheckTime = reader.Read<DateTime>();
                double diff = DateTime.Now.Subtract(lastCheckTime).TotalSeconds;
                return diff < (2 + 1);
            }
        }




        public virtual void Connect(int procId)
        {

        }


        /// <summary>
        /// A host program's run: publishes this service on the server channel of svr, connects to the
        /// client process whose id is args[0], and returns once WaitForExit does. A console host has
        /// no context of its own (the default one posts each event to the thread pool, where events
        /// overtake one another), so the service's events go through an InOrderContext.
        /// </summary>
        public void Serve(ServerVariable svr, string[] args)
        {
            this.syncCtx = new InOrderContext();
            using (RegisterChannel channel = new RegisterChannel())
            {
                channel.IpcPort = svr.Port;
                channel.ChannelRegister(ChannelRegisterType.Server, ChannelType.IPC, svr.Channel);
                RemotingServices.Marshal(this, svr.ServerName);
                Console.WriteLine(GetType().Name + " started: " + channel.GetServerUri(svr.ServerName));
                Connect(args.Length > 0 ? int.Parse(args[0].Trim('"')) : 0);
                WaitForExit();
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Runs each posted callback after the one posted before it has run, off the caller's thread.
        /// </summary>
        private class InOrderContext : SynchronizationContext
        {
            private Task last = Task.FromResult(0);

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (this)
                {
                    last = last.ContinueWith(t => d(state), TaskScheduler.Default);
                }
            }
        }
    }
}
