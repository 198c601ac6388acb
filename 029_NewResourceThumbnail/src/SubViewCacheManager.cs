/*
 * Keeps one sort description collection per directory type so each kind of sub-view can remember
 * its own ordering. Callers replace an entry with ResetSubViewCache and read it back with
 * GetSubViewCache.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace NewResourceThumbnail
{
    /// <summary>
    /// 子视图缓存管理
    /// </summary>
    public class SubViewCacheManager
    {
        private Dictionary<DirType, SortDescriptionCollection> subViewSortCache;

        public SubViewCacheManager()
        {
            subViewSortCache = new Dictionary<DirType, SortDescriptionCollection>();
            // A single empty collection instance is stored under all seven keys. Until an entry is
            // replaced, a change made through one key shows up under every other key.
            SortDescriptionCollection  sortDes = new SortDescriptionCollection();
            subViewSortCache.Add(DirType.RootDir, sortDes);
            subViewSortCache.Add(DirType.BookDir, sortDes);
            subViewSortCache.Add(DirType.DownloadedDir, sortDes);
            subViewSortCache.Add(DirType.LocalDir, sortDes);
            subViewSortCache.Add(DirType.UnitDir, sortDes);
            subViewSortCache.Add(DirType.CardPackage, sortDes);
            subViewSortCache.Add(DirType.ImportResourcesDir, sortDes);
        }

        /// <summary>
        /// 重置子视图类别排序
        /// </summary>
        /// <param name="subViewType">子视图类别</param>
        /// <param name="sortDes">排序器</param>
        public void ResetSubViewCache(DirType subViewType, SortDescriptionCollection sortDes)
        {
            // The indexer assignment adds the key if it is missing, or replaces the stored
            // collection.
            subViewSortCache[subViewType] = sortDes;
        }

        /// <summary>
        /// 获取子视图类别排序
        /// </summary>
        /// <param name="subViewType">子视图类别</param>
        /// <returns>子视图类别对应的排序器</returns>
        public SortDescriptionCollection GetSubViewCache(DirType subViewType)
        {
            // Throws KeyNotFoundException for a directory type that was neither added in the
            // constructor nor set through ResetSubViewCache.
            return subViewSortCache[subViewType];
        }
    }
}
