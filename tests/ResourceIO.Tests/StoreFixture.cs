/*
 * Sets up a temporary install for store tests. It points DirectoryStructure.InstallPath at a fresh
 * folder and starts local gateway and network-disk servers. It writes a ResourceConfig.xml that
 * maps each resource category to one of them or to a local folder, and points ResourceAccess at
 * that file. The helpers create source folders, files and indexes. Dispose stops both servers and
 * removes the folder. Parallel runs are disabled because these settings are static.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using GatewayServer;
using Model;
using NetDiskServer;
using ResourceIO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ResourceIO.Tests
{
    /// <summary>
    /// One install in a temporary folder: Config\ResourceConfig.xml names the local stores and the
    /// stand-in gateway and network-disk servers, as the program's own settings do.
    /// </summary>
    public class StoreFixture : IDisposable
    {
        /// <summary>
        /// A unique folder per fixture keeps stores from separate fixtures apart.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "resio" + Guid.NewGuid().ToString("N"));
        public readonly GatewayStandIn Gateway;
        public readonly NetDiskStandIn NetDisk;

        public StoreFixture()
        {
            // The install path must be set before the servers and the configuration are placed
            // under it.
            DirectoryStructure.InstallPath = Root;
            Gateway = new GatewayStandIn(0, Path.Combine(Root, "gateway"), "YOUR_APP_KEY", "YOUR_APP_SECRET");
            NetDisk = new NetDiskStandIn(0, Path.Combine(Root, "netdisk"));
            var config = new ResourceConfig();
            // Remote and Regional both use the gateway, with Remote marked primary. NetDrive and
            // Package both use the network disk. EBook is a relative local folder.
            foreach (var item in new[] { new ResourceConfigItem("../resources/ebook", ResourceCategory.EBook),
                new ResourceConfigItem(Gateway.Prefix, ResourceCategory.Remote) { IsPrimary = true },
                new ResourceConfigItem(Gateway.Prefix, ResourceCategory.Regional),
                new ResourceConfigItem(NetDisk.Url, ResourceCategory.NetDrive), new ResourceConfigItem(NetDisk.Url, ResourceCategory.Package) })
                config.ResourceIoList.Add(item.Name, item);
            string file = Path.Combine(Root, "Config", "ResourceConfig.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var stream = File.Create(file))
                new XmlSerializer(typeof(ResourceConfig)).Serialize(stream, config);
            // From here on, ResourceAccess reads the stores from this file.
            ResourceAccess.ConfigFile = file;
        }

        public string NewDir()
        {
            // Each call gives a new empty folder under src.
            string dir = Path.Combine(Root, "src", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public string NewFile(string name, string text)
        {
            string file = Path.Combine(NewDir(), name);
            File.WriteAllText(file, text);
            return file;
        }

        public static ResourceIndex NewIndex(string title, string code, string book)
        {
            // Builds an index with a new ID, unit U1 and course C1; the title, code and book code
            // come from the arguments.
            return new ResourceIndex { ID = Guid.NewGuid().ToString("N"), Title = title, Code = code, Unit = "U1", Course = "C1", Book = { Code = book } };
        }

        public void Dispose()
        {
            Gateway.Dispose();
            NetDisk.Dispose();
            // The folder is removed where possible; an IOException during deletion is ignored.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Test classes marked [Collection("store")] share a single StoreFixture instance.
    /// </summary>
    [CollectionDefinition("store")]
    public class StoreCollection : ICollectionFixture<StoreFixture>
    {
    }
}
