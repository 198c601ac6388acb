/*
 * Plain item model whose display text joins Name and Extension, e.g. "notes" and ".txt" give
 * "notes.txt".
 */
namespace NewResourceThumbnail
{
    public class DemoItemModel
    {
        public string Name { get; set; }
        public string Extension { get; set; }
        public bool IsNetwork { get; set; }

        public override string ToString()
        {
            return string.Format("{0}{1}", Name, Extension);
        }
    }
}
