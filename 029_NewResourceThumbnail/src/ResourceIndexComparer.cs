using System;
using System.Collections.Generic;
using Model;

namespace NewResourceThumbnail
{
    /// <summary>
    /// Two indexes are equal only when both ID and Category match, so one ID under two categories
    /// counts as two resources.
    /// </summary>
    public class ResourceIndexComparer : IEqualityComparer<ResourceIndex> 
    {

        public bool Equals(ResourceIndex x, ResourceIndex y)
        {
            if (Object.ReferenceEquals(x, y)) return true;

            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;

            //Check whether the ID and Category are equal. 
            return x.ID == y.ID&&x.Category==y.Category;
        }


        /// <summary>
        /// A null index hashes to 0. A non-null index with a null ID throws here, because
        /// ID.GetHashCode is called directly.
        /// </summary>
        public int GetHashCode(ResourceIndex product)
        {
            //Check whether the object is null 
            if (Object.ReferenceEquals(product, null)) return 0;

            //Get hash code for the Category field. 
            ResourceCategory cate = product.Category;
            int hashCategory =cate.GetHashCode();

            //Get hash code for the ID field. 
            int hashProductID = product.ID.GetHashCode();

            //Calculate the hash code for the product. 
            return hashCategory ^ hashProductID;
        }

    }
}
