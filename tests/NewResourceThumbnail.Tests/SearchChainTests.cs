using System.Collections.Generic;
using System.IO;
using NewResourceThumbnail;
using NewResourceThumbnail.ViewModel;
using Xunit;

namespace NewResourceThumbnail.Tests
{
    public class SearchChainTests
    {
        private static SearchElementViewBase Chain(List<int> shown)
        {
            var start = new SearchStartView();
            var end = new SearchEndView();
            start.SetNextStep(end);
            start.RefreshItemsHandler = end.RefreshItemsHandler = items => shown.Add(items.Count);
            return start;
        }

        [Fact]
        public void A_search_that_finds_nothing_ends_at_the_end_step_marked_empty()
        {
            var shown = new List<int>();
            var data = new SearchResultData();
            data.ClearState();

            Chain(shown).Search(new SearchParamsData(), data);

            Assert.Equal(Steps.SearchEndView, data.nextStep);
            Assert.True(data.NoResources);
            Assert.Equal(new[] { 0 }, shown);
        }

        [Fact]
        public void Results_left_over_are_shown_one_batch_per_search_more()
        {
            var shown = new List<int>();
            var data = new SearchResultData();
            data.ClearState();
            string file = Path.GetTempFileName();
            for (int i = 0; i < SearchHelper.LimitMaxCountEachSearch + 5; i++)
                data.RemainRes.Add(new ResourceItem(new FileInfo(file)));
            var start = Chain(shown);

            start.Search(new SearchParamsData(), data);
            Assert.Equal(5, data.RemainRes.Count);
            Assert.False(data.NoResources);

            data.HasNewDisplayedResCount = 0;
            start.nextStepView.Search(new SearchParamsData(), data);
            Assert.Equal(new[] { SearchHelper.LimitMaxCountEachSearch, 5 }, shown);
            Assert.Empty(data.RemainRes);
            File.Delete(file);
        }
    }
}
