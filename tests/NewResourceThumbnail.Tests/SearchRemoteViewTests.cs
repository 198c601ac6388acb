/*
 * Checks that a keyword search in the remote step finds uploads of all three searched usages.
 * Three resources titled "lesson …" are uploaded to the Remote store through the fixture's
 * configuration. The step is then linked to an end step and searched with the keyword "lesson".
 */
using System.Collections.Generic;
using Model;
using NewResourceThumbnail.ViewModel;
using ResourceIO;
using ResourceIO.Tests;
using Xunit;

namespace NewResourceThumbnail.Tests
{
    public class SearchRemoteViewTests
    {
        [Fact]
        public void A_keyword_finds_the_cloud_stores_resources_of_every_searched_usage()
        {
            using (var f = new StoreFixture())
            {
                // One resource per usage, each with the keyword in its title.
                foreach (var usage in new[] { ResourceUsage.Courseware, ResourceUsage.CardPackage, ResourceUsage.TeachMaterial })
                {
                    ResourceIndex index = StoreFixture.NewIndex("lesson " + usage, usage.ToString(), "B1");
                    index.Usage = usage;
                    ResourceAccess.UploadResource(f.NewFile(usage + ".txt", usage.ToString()), index, ResourceCategory.Remote, true, null);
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
                // The step's handler collects the items it displays, so shown counts what this
                // step listed.
                step.Search(search, data);

                // All three uploads match, one for each usage.
                Assert.Equal(3, step.TotalCount);
                Assert.Equal(3, shown.Count);
            }
        }
    }
}
