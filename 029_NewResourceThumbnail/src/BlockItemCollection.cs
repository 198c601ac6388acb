/*
 * Observable list of BlockItem with a bulk Add that appends each item of a list in order, raising
 * one notification per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NewResourceThumbnai;

namespace NewResourceThumbnail
{
    public class BlockItemCollection : ObservableCollection<BlockItem>
    {
        public void Add(List<BlockItem> lst)
        {
            foreach (BlockItem item in lst)
            {
                this.Add(item);
            }
        }
    }
}
