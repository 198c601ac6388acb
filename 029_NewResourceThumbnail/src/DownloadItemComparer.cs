/*
 * Compares DownloadItem objects by ResourceID alone, for hashed collections or LINQ calls that
 * take an IEqualityComparer; every other field is ignored.
 */
using System.Collections.Generic;
using Model;

namespace NewResourceThumbnail
{
    class DownloadItemComparer : IEqualityComparer<DownloadItem>
    {
        #region IEqualityComparer<DownloadItem> Members

        public bool Equals(DownloadItem x, DownloadItem y)
        {
            return x.ResourceID == y.ResourceID;
        }

        public int GetHashCode(DownloadItem obj)
        {
            object id = obj.ResourceID;
            // A null id hashes to 0.
            return id == null ? 0 : id.GetHashCode();
        }

        #endregion
    }
}
