/*
 * Carries one file extension and its icon path into the registry registration methods.
 */
namespace RegResourceIcon
{
    public class FileTypeRegInfo
    {
        public string ExtendName;

        public string IcoPath;

        public FileTypeRegInfo() { }

        public FileTypeRegInfo(string extendName)
        {
            ExtendName = extendName;
        }
    }
}
