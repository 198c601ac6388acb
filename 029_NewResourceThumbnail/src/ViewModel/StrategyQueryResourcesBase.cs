/*
 * Abstract base for resource query strategies: subclasses run first and follow-up queries,
 * dispose, reset state and report counts and results through the properties; callers assign
 * RefreshResourceItemsHandler.
 */
using System.Collections.Generic;

namespace NewResourceThumbnail.ViewModel
{
    internal abstract class StrategyQueryResourcesBase
    {
        public RefreshItemsEvent RefreshResourceItemsHandler;

        public abstract void QueryResources(object paraData, object resultData);
        public abstract void QueryMoreResources(object paraData, object resultData);
        public abstract void Dispose();
        public abstract void ClearState();

        public int SearchedResCount { get; protected set; }
        public bool NoResources { get; protected set; }
        public string OriginalKeyword { get; set; }

        public List<ResourceItem> SearchResultList { get; set; }
    }
}
