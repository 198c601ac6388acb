/*
 * Shows the shared poem list as resource items and narrows it by the first letter of each poem's
 * pinyin. The constructor sets the view's capabilities, makes sure PoemManager is loaded and fills
 * a first collection from it. HandleFilter never returns a predicate. Instead it builds a new
 * collection for the chosen letter range and assigns it to ResourceItems. Opening an item raises a
 * selection event for that one poem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IconUtil;
using Logger;
using NewResourceThumbnail;
using WhiteboardModel;

namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// 加载诗歌资源，并显示其缩略图列表。
    /// </summary>
    internal sealed class PoemView : ResourceViewBase
    {
        /// <summary>
        /// The full collection built once in Init; after filtering, ResourceItems points to a
        /// different collection.
        /// </summary>
        private ObservableCollection<ResourceItem> _resourceItemsAZ;

        public PoemView()
        {
            // Only the pinyin letter filter is offered; the order comes from PoemManager's pinyin
            // sort.
            this.CanFilterByPinYin = true;
            this.CanFilter = false;
            this.CanSort = false;
            this.ShowCureentPath = false;
            this.Init();
        }

        public override void OpenItem(ResourceItem item)
        {
            // A poem opens as a one-item selection with LocalDrive as its source.
            this.OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(new List<ResourceItem>() { item }, FileSource.LocalDrive));
        }

        private void Init()
        {
            try
            {
                this._resourceItemsAZ = new ObservableCollection<ResourceItem>();
                this.ResourceItems = this._resourceItemsAZ;

                // The first PoemView loads poem.xml; later views reuse the static list until
                // PoemManager.Dispose.
                if (!PoemManager.Initialized)
                {
                    PoemManager.Initialize();
                }

                this.AddResourceItems(this._resourceItemsAZ, PoemManager.PoemList);
            }
            catch (Exception exp)
            {
                // Any load or parse exception is logged, and the view keeps whatever items were
                // added before it, possibly none.
                Log.Error("资源库ReadSongXml异常[{0}].", exp.Message);
            }
        }

        private void AddResourceItems(ObservableCollection<ResourceItem> resourceItems, List<WhiteboardModel.Poem> poemList)
        {

            foreach (WhiteboardModel.Poem poem in poemList)
            {
                resourceItems.Add(new ResourceItem(poem));
            }
        }
        /// <summary>
        /// Returns null in every case; filtering works by replacing ResourceItems. A null filter
        /// leaves the items and Filter unchanged.
        /// </summary>
        public override Predicate<object> HandleFilter(ResourceSelectionMode selectionMode, object filter)
        {
            if (filter == null)
            {
                return null;
            }

            // Bounds are inclusive and compared case-insensitively against the first pinyin
            // character; for PinYin "Jingyesi", "J" is at least "h" and at most "n", so it lands
            // in H~N.
            string beginChar = "a";
            string endChar = "z";

            ObservableCollection<ResourceItem> resourceItemsFilter = new ObservableCollection<ResourceItem>();

            switch (filter.ToString())
            {
                case "A~G":
                    endChar = "g";
                    List<WhiteboardModel.Poem> tempPoemListAG = PoemManager.PoemList.Where(p => String.Compare(p.PinYin.Substring(0, 1), beginChar, true) >= 0 && String.Compare(p.PinYin.Substring(0, 1), endChar, true) <= 0).ToList();
                    this.AddResourceItems(resourceItemsFilter, tempPoemListAG);
                    this.ResourceItems = resourceItemsFilter;
                    break;
                case "H~N":
                    beginChar = "h";
                    endChar = "n";
                    List<WhiteboardModel.Poem> tempPoemListHN = PoemManager.PoemList.Where(p => String.Compare(p.PinYin.Substring(0, 1), beginChar, true) >= 0 && String.Compare(p.PinYin.Substring(0, 1), endChar, true) <= 0).ToList();
                    this.AddResourceItems(resourceItemsFilter, tempPoemListHN);
                    this.ResourceItems = resourceItemsFilter;
                    break;

                // endChar keeps its default "z", so this range covers "o" through "z".
                case "O~Z":
                    beginChar = "o";
                    List<WhiteboardModel.Poem> tempPoemListOZ = PoemManager.PoemList.Where(p => String.Compare(p.PinYin.Substring(0, 1), beginChar, true) >= 0 && String.Compare(p.PinYin.Substring(0, 1), endChar, true) <= 0).ToList();
                    this.AddResourceItems(resourceItemsFilter, tempPoemListOZ);
                    this.ResourceItems = resourceItemsFilter;
                    break;

                // Any other label, such as an "all" choice, shows a fresh copy of the full list.
                default:
                    this.AddResourceItems(resourceItemsFilter, PoemManager.PoemList);
                    this.ResourceItems = resourceItemsFilter;
                    break;
            }

            // Stores the selected label even though no predicate is returned.
            this.Filter = filter;

            return null;
        }

        public override void Dispose()
        {
        }
    }
}
