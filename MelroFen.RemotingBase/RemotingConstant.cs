namespace MelroFen.RemotingBase
{
    /// <summary>
    /// Where an engine service is published and which host program publishes it.
    /// </summary>
    public class ServerVariable
    {
        /// <summary>IPC port name the host listens on.</summary>
        public string Port { get; set; }
        /// <summary>Remoting channel name.</summary>
        public string Channel { get; set; }
        /// <summary>Object URI the service is published under.</summary>
        public string ServerName { get; set; }
        /// <summary>Host program file, in the engine service bin folder.</summary>
        public string HostName { get; set; }
        public string MutexName { get; set; }
    }

    public class RemotingConstant
    {
        public static readonly ServerVariable TTS = Create("TTS");
        public static readonly ServerVariable Eval = Create("Eval");
        public static readonly ServerVariable EmbdEval = Create("EmbdEval");
        public static readonly ServerVariable Asr = Create("Asr");

        private static ServerVariable Create(string engine)
        {
            string key = "MILEFEN_" + engine.ToUpper();
            return new ServerVariable
            {
                Port = key + "_PORT",
                Channel = key + "_IPC",
                ServerName = key + "_SERVICE",
                HostName = "MelroFen." + engine + "Host.exe",
                MutexName = key + "_MUTEX"
            };
        }
    }
}
