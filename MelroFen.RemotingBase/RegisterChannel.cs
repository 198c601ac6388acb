using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;

namespace MelroFen.RemotingBase
{
    /// <summary>
    /// How a process takes part in IPC remoting.
    /// </summary>
    public enum ChannelRegisterType
    {
        /// <summary>Calls services only.</summary>
        Client,
        /// <summary>Calls services and takes their callbacks (event sinks) on a port of its own,
        /// so that many client processes can use one service.</summary>
        MutliClientIpc,
        /// <summary>Publishes services on IpcPort (and calls back the clients' event sinks).</summary>
        Server
    }

    /// <summary>
    /// How the remote objects are reached.
    /// </summary>
    public enum ChannelType
    {
        IPC,
        WellKnownClient
    }

    /// <summary>
    /// Registers one IPC remoting channel and builds the URIs of the services behind IpcPort.
    /// </summary>
    public class RegisterChannel : IDisposable
    {
        private IChannel channel;

        /// <summary>
        /// The IPC port name that the server listens on.
        /// </summary>
        public string IpcPort { get; set; }

        public ChannelType ChannelType { get; private set; }

        public void ChannelRegister(ChannelRegisterType registerType, ChannelType channelType, string channelName)
        {
            ChannelType = channelType;
            IDictionary props = new Hashtable();
            props["name"] = channelName;
            BinaryServerFormatterSinkProvider serverSink = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            switch (registerType)
            {
                case ChannelRegisterType.Client:
                    channel = new IpcClientChannel(props, new BinaryClientFormatterSinkProvider());
                    break;
                case ChannelRegisterType.MutliClientIpc:
                    props["portName"] = IpcPort + "_" + Process.GetCurrentProcess().Id;
                    channel = new IpcChannel(props, new BinaryClientFormatterSinkProvider(), serverSink);
                    break;
                default:
                    props["portName"] = IpcPort;
                    channel = new IpcChannel(props, new BinaryClientFormatterSinkProvider(), serverSink);
                    break;
            }
            ChannelServices.RegisterChannel(channel, false);
        }

        /// <summary>
        /// The URI of the service published as serverName behind IpcPort.
        /// </summary>
        public string GetServerUri(string serverName)
        {
            return string.Format("ipc://{0}/{1}", IpcPort, serverName);
        }

        public void Dispose()
        {
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
        }
    }
}
