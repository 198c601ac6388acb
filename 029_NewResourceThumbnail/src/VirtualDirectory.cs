/*
 * Groups a virtual folder, a virtual file and a directory type value.
 */
using DokanLib;

namespace NewResourceThumbnail
{
    sealed class VirtualDirectory
    {
        public VirtualFolder Folder { get; set; }
        public VirtualFile File { get; set; }
        public VirtualDirectoryType DirectoryType { get; set; }
    }
}
