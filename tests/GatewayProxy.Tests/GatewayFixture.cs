using System;
using System.Drawing;
using System.IO;
using GatewayProxy;
using GatewayServer;
using Xunit;

namespace GatewayProxy.Tests
{
    /// <summary>One stand-in for all classes: the client keeps its signing state in statics, so tests run one at a time.</summary>
    [CollectionDefinition("gateway")]
    public class GatewayCollection : ICollectionFixture<GatewayFixture> { }

    /// <summary>Starts the gateway stand-in on a free 127.0.0.1 port and points the client's ServiceUri at it.</summary>
    public class GatewayFixture : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "gwtest-" + Guid.NewGuid().ToString("N"));
        public readonly GatewayStandIn Server;
        public readonly UADControl Control;

        public GatewayFixture()
        {
            Server = new GatewayStandIn(0, Path.Combine(Dir, "store"), "test-app-key", "test-app-secret");
            Control = new UADControl();
            // Mono reads appSettings once per process, so the free port goes in through the same
            // ServiceUri that the constructor fills from ClientSettingsProvider.ServiceUri.
            Control.ServiceUri = Server.Prefix;
        }

        public string NewFile(string name, int size)
        {
            string path = Path.Combine(Dir, name);
            var bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        public string NewImage(string name)
        {
            string path = Path.Combine(Dir, name);
            using (var image = new Bitmap(16, 12)) image.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            return path;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
