using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Utils
{
    /// <summary>
    /// Browsing and unpacking zip archives (SharpZipLib). Entry names use '/'; a folder's entry
    /// name ends with '/', and "" names the archive root.
    /// </summary>
    public static class Zipper
    {
        /// <summary>
        /// The entries (files and folders) directly inside the folder entry dirEntryName.
        /// </summary>
        public static List<ZipEntry> GetFileEntries(string zipPath, string dirEntryName)
        {
            List<ZipEntry> entries = new List<ZipEntry>();
            using (ZipFile zip = new ZipFile(zipPath))
            {
                foreach (ZipEntry entry in zip)
                {
                    string name = entry.Name.TrimEnd('/');
                    if (name.Substring(0, name.LastIndexOf('/') + 1) == dirEntryName)
                        entries.Add(entry);
                }
            }
            return entries;
        }

        /// <summary>
        /// The last part of the entry's name, e.g. "a/b/c.txt" gives "c.txt" and "a/b/" gives "b".
        /// </summary>
        public static string GetShortName(ZipEntry entry)
        {
            string name = entry.Name.TrimEnd('/');
            return name.Substring(name.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// Unpacks the entry entryName into targetDir under its own path, or the whole archive when
        /// entryName is empty.
        /// </summary>
        public static void UnpackZipEntry(string zipPath, string entryName, string targetDir)
        {
            if (string.IsNullOrEmpty(entryName))
            {
                new FastZip().ExtractZip(zipPath, targetDir, null);
                return;
            }
            using (ZipFile zip = new ZipFile(zipPath))
            {
                ZipEntry entry = zip.GetEntry(entryName);
                string target = Path.Combine(targetDir, entry.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (entry.IsDirectory)
                    return;
                using (Stream input = zip.GetInputStream(entry))
                using (FileStream output = File.Create(target))
                    input.CopyTo(output);
            }
        }
    }
}
