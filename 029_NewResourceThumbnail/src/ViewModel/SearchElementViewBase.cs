namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// One step of a search chain: searches its own source page by page (SearchIndex, 1-based)
    /// and hands on to nextStepView.
    /// </summary>
    public abstract class SearchElementViewBase
    {
        public RefreshItemsEvent RefreshItemsHandler;

        protected SearchElementViewBase()
        {
            SearchIndex = 1;
        }

        public abstract Steps step { get; }

        public int SearchIndex { get; set; }

        public int TotalCount { get; set; }

        public SearchElementViewBase nextStepView { get; private set; }

        public abstract void Search(object parasData, object transData);

        public void SetNextStep(SearchElementViewBase next)
        {
            nextStepView = next;
        }

        public virtual void ClearState()
        {
            SearchIndex = 1;
            TotalCount = 0;
        }

        public virtual void Dispose()
        {
            ClearState();
        }
    }
}
