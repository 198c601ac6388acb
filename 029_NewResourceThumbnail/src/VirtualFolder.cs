/*
 * Plain data holder for a virtual folder: its type, display name, identifier and attached source
 * object.
 */
namespace NewResourceThumbnail
{
    internal sealed class VirtualFolder
    {
        public VirtualFolderType VirtualFolderType { get; set; }
        public string Name { get; set; }
        public string ID { get; set; }
        public object SourceData { get; set; }
    }
}
