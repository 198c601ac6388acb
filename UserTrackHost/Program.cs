using System;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;
using MelroFen.RemotingBase;
using UserTrackService;
using Utils;

namespace UserTrackHost
{
    /// <summary>
    /// The usage-tracking service: creates UserTrackData.dat from UserTrackData.sql where the file
    /// is new, publishes UserTrackServerObject over IPC under the names it declares and runs until
    /// stopped.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string dir = Path.GetDirectoryName(typeof(UserTrackServerObject).Assembly.Location);
            DBAccess.OpenOrCreate(Path.Combine(dir, "UserTrackData.dat"), "", () => File.OpenRead(Path.Combine(dir, "UserTrackData.sql"))).Dispose();

            var channel = new RegisterChannel();
            channel.IpcPort = UserTrackServerObject.USERTRACK_PORT;
            channel.ChannelRegister(ChannelRegisterType.Server, ChannelType.IPC, UserTrackServerObject.USERTRACK_CHANNEL_NAME);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(UserTrackServerObject),
                UserTrackServerObject.USERTRACK_SERVICE_NAME, WellKnownObjectMode.Singleton);
            Console.WriteLine("UserTrackService started: " + channel.GetServerUri(UserTrackServerObject.USERTRACK_SERVICE_NAME));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
