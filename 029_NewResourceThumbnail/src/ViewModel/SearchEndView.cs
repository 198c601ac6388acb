using System.Collections.Generic;

namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// Last step: shows what earlier steps left over (one batch a call) and marks a search that
    /// found nothing at all.
    /// </summary>
    public class SearchEndView : SearchElementViewBase
    {
        public override void Search(object parasData, object transData)
        {
            SearchResultData data = transData as SearchResultData;
            SearchHelper.SearchWithLimitCount(parasData, new List<ResourceItem>(), ref transData, this);
            data.NoResources = data.AllHasDisplayedRes.Count == 0;
        }

        public override Steps step
        {
            get { return Steps.SearchEndView; }
        }
    }
}
