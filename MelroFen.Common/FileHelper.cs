using System.IO;

namespace MelroFen.Common
{
    public class FileHelper
    {
        /// <summary>
        /// True when the file at path can be opened for writing now (created if missing and then
        /// removed again).
        /// </summary>
        public static bool CanWrite(string path)
        {
            bool existed = File.Exists(path);
            try
            {
                using (new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                {
                }
                if (!existed)
                    File.Delete(path);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
