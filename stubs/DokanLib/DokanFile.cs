// Stand-in for DokanLib's package writer. This is a stand-in: a package is a zip of the added
// folders' files (relative paths kept), which MountedResourceItem.MountFile unpacks; files are
// stored as they are, without the driver's encryption.
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace DokanLib
{
    public class DokanFile
    {
        private static readonly DokanFile dokanDll = new DokanFile(null);
        private readonly string file;
        private readonly List<KeyValuePair<string, bool>> directories = new List<KeyValuePair<string, bool>>();

        /// <summary>Whether package files may be browsed into (the driver's setting).</summary>
        public bool IsoFileBrowsing { get; private set; } = true;

        public DokanFile(string file)
        {
            this.file = file;
        }

        public DokanFile(string file, string directory, bool recursive) : this(file)
        {
            directories.Add(new KeyValuePair<string, bool>(directory, recursive));
        }

        /// <summary>
        /// Adds the files of directory and its subfolders at the root of the package.
        /// </summary>
        public void AddDirectory(string directory)
        {
            directories.Add(new KeyValuePair<string, bool>(directory, true));
        }

        public void Save()
        {
            Save(string.Empty, string.Empty);
        }

        /// <summary>
        /// Writes the package. The stand-in does not encrypt, so key and label are not used.
        /// </summary>
        public void Save(string key, string label)
        {
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(file)))
            {
                foreach (KeyValuePair<string, bool> dir in directories)
                {
                    string root = Path.GetFullPath(dir.Key);
                    foreach (string path in Directory.GetFiles(root, "*", dir.Value ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                    {
                        string name = path.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
                        zip.PutNextEntry(new ZipEntry(name) { DateTime = File.GetLastWriteTime(path) });
                        using (FileStream fs = File.OpenRead(path))
                            fs.CopyTo(zip);
                    }
                }
            }
        }

        /// <summary>
        /// Writes sourceFile as the driver's encrypted file targetFile: the stand-in copies it as
        /// it is, since its mounts serve plain files.
        /// </summary>
        public static void EncryptFile(string sourceFile, string targetFile, string key)
        {
            if (!string.Equals(Path.GetFullPath(sourceFile), Path.GetFullPath(targetFile), StringComparison.OrdinalIgnoreCase))
                File.Copy(sourceFile, targetFile, true);
        }

        /// <summary>
        /// The driver's settings.
        /// </summary>
        public static DokanFile GetDokanDll()
        {
            return dokanDll;
        }

        public void DisableIsoFileBrowsing()
        {
            IsoFileBrowsing = false;
        }

        public void EnableIsoFileBrowsing()
        {
            IsoFileBrowsing = true;
        }
    }
}
