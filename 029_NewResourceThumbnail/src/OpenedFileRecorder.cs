/*
 * Keeps a set of keys, each a Category and an ID joined by "|", for resources given either as
 * ResourceItems or as FileItemInfos; Contains checks an index against that set. The set is only
 * ever added to, and every access locks on it. ResourceFileOccupied is independent of the set: it
 * tries an exclusive open and reads an IOException as the file being held elsewhere.
 */
using System.Collections.Generic;
using System.IO;
using Model;

namespace NewResourceThumbnail
{
    /// <summary>
    /// Remembers the network resources handed to the host to open, so that a package still open
    /// is not deleted; a plain file counts as in use while another program holds it open.
    /// </summary>
    public sealed class OpenedFileRecorder
    {
        private static OpenedFileRecorder _instance;
        private readonly HashSet<string> _opened = new HashSet<string>();

        public static OpenedFileRecorder Instance { get { return _instance ?? (_instance = new OpenedFileRecorder()); } }

        public void RecordOpenedFiles(List<ResourceItem> resources)
        {
            lock (_opened)
            {
                foreach (ResourceItem item in resources)
                {
                    // Items whose SourceData is not a ResourceIndex are ignored, as are
                    // FileObjects below.
                    ResourceIndex index = item.SourceData as ResourceIndex;
                    if (index != null) _opened.Add(index.Category + "|" + index.ID);
                }
            }
        }

        public void RecordOpenedFiles(List<WhiteboardModel.FileItemInfo> files)
        {
            lock (_opened)
            {
                foreach (WhiteboardModel.FileItemInfo info in files)
                {
                    ResourceIndex index = info.FileObject as ResourceIndex;
                    if (index != null) _opened.Add(index.Category + "|" + index.ID);
                }
            }
        }

        public bool Contains(ResourceIndex index)
        {
            lock (_opened) return _opened.Contains(index.Category + "|" + index.ID);
        }

        public bool ResourceFileOccupied(string path)
        {
            // A null, empty or missing path counts as not occupied.
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return false;
            try
            {
                // FileShare.None fails while any other handle is open on the file; the stream is
                // closed at once.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
