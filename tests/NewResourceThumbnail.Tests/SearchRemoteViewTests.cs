using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GatewayServer;
using Model;
using NewResourceThumbnail.ViewModel;
using ResourceIO;
using Xunit;

namespace NewResourceThumbnail.Tests
{
    public class SearchRemoteViewTests
    {
        [Fact]
        public void A_keyword_finds_the_cloud_stores_resources_of_every_searched_usage()
        {
            string root = Path.Combine(Path.GetTempPath(), "search" + Guid.NewGuid().ToString("N"));
            DirectoryStructure.InstallPath = root;
            using (var gateway = new GatewayStandIn(0, Path.Combine(root, "gateway"), "YOUR_APP_KEY", "YOUR_APP_SECRET"))
            {
                var config = new ResourceConfig();
                foreach (var item in new[] { new ResourceConfigItem("../resources/ebook", ResourceCategory.EBook),
                    new ResourceConfigItem(gateway.Prefix, ResourceCategory.Remote) { IsPrimary = true } })
                    config.ResourceIoList.Add(item.Name, item);
                string configFile = Path.Combine(root, "ResourceConfig.xml");
                Directory.CreateDirectory(root);
                using (var stream = File.Create(configFile))
                    new XmlSerializer(typeof(ResourceConfig)).Serialize(stream, config);
                ResourceAccess.ConfigFile = configFile;
                foreach (var usage in new[] { ResourceUsage.Courseware, ResourceUsage.CardPackage, ResourceUsage.TeachMaterial })
                {
                    string file = Path.Combine(root, usage + ".txt");
                    File.WriteAllText(file, usage.ToString());
                    var index = new ResourceIndex { ID = Guid.NewGuid().ToString("N"), Title = "lesson " + usage, Unit = "U1", Book = { Code = "B1" }, Usage = usage };
                    ResourceAccess.UploadResource(file, index, ResourceCategory.Remote, true, null);
                }

                var shown = new List<ResourceItem>();
                var step = new SearchRemoteView();
                var end = new SearchEndView { RefreshItemsHandler = items => { } };
                step.SetNextStep(end);
                step.RefreshItemsHandler = items => shown.AddRange(items);
                var search = new SearchParamsData();
                search.ClearState();
                search.OriginalKeyword = "lesson";
                var data = new SearchResultData();
                data.ClearState();
                step.Search(search, data);

                Assert.Equal(3, step.TotalCount);
                Assert.Equal(3, shown.Count);
            }
        }
    }
}
