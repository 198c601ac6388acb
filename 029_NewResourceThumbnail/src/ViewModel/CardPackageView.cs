/*
 * Loads a card package and turns chosen cards into a ResourceItemsSelected notification. The path
 * may name a package file or an unpacked folder: CardPackageLoad picks the reader by whether a
 * file exists there, then passes the package to ShowCardPackage. Opening a single item goes
 * through DisplayCards too, always tagged as LocalFolder.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Model;
using ResourceIO;
using WhiteboardModel;

namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// Lists the cards of one card package (a package file, or an unpacked package folder) and
    /// hands chosen cards to the host.
    /// </summary>
    sealed class CardPackageView : ResourceViewBase
    {
        private readonly string _packagePath;

        public CardPackageView(string packagePath)
        {
            _packagePath = packagePath;
            ResourceItems = new ObservableCollection<ResourceItem>();
        }

        public CardPackageView(FileItemInfo info)
            : this(info.FilePath)
        {
        }

        public void CardPackageLoad()
        {
            // Any path that is not an existing file, a folder included, is read as an unpacked
            // package.
            ResourcePackage package = File.Exists(_packagePath)
                ? ResourceAccess.GetResourcePackage(_packagePath, false)
                : ResourceAccess.GetResourcePackageFromPath(_packagePath);
            ShowCardPackage(package);
        }

        public void DisplayCards(List<ResourceItem> items)
        {
            OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(items, FileSource.LocalFolder));
        }

        public override void OpenItem(ResourceItem item)
        {
            DisplayCards(new List<ResourceItem> { item });
        }
    }
}
