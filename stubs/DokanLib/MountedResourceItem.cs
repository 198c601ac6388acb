// Stand-in for DokanLib, the virtual-drive driver that mounts resource packages. This is a
// stand-in: a package (a zip written by DokanFile) is "mounted" by unpacking it into a folder of
// its own under the temp folder; MountToPath is that folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace DokanLib
{
    public class MountedResourceItem
    {
        private static readonly Dictionary<string, MountedResourceItem> mountedItems = new Dictionary<string, MountedResourceItem>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<string> pausedFiles = new List<string>();

        /// <summary>The mounted package file.</summary>
        public string ResourceFile { get; private set; }

        /// <summary>The folder where the package's files can be read.</summary>
        public string MountToPath { get; private set; }

        /// <summary>
        /// Mounts the package: its files are unpacked afresh into MountToPath.
        /// </summary>
        public MountedResourceItem(string resourceFile)
        {
            ResourceFile = Path.GetFullPath(resourceFile);
            MountToPath = Path.Combine(Path.GetTempPath(), "DokanLib", Path.GetFileName(ResourceFile) + "_" + ((uint)ResourceFile.ToLowerInvariant().GetHashCode()).ToString("x8"));
            if (Directory.Exists(MountToPath))
                Directory.Delete(MountToPath, true);
            new FastZip().ExtractZip(ResourceFile, MountToPath, null);
        }

        /// <summary>
        /// The mount of file, mounting it first if needed; null when the file does not exist.
        /// </summary>
        public static MountedResourceItem MountFile(string file)
        {
            string key = Path.GetFullPath(file);
            lock (mountedItems)
            {
                MountedResourceItem item;
                if (!mountedItems.TryGetValue(key, out item) && File.Exists(key))
                {
                    item = new MountedResourceItem(key);
                    mountedItems[key] = item;
                }
                return item;
            }
        }

        /// <summary>
        /// Unmounts file: its folder is removed.
        /// </summary>
        public static void UnmountFile(string file)
        {
            string key = Path.GetFullPath(file);
            lock (mountedItems)
            {
                MountedResourceItem item;
                if (mountedItems.TryGetValue(key, out item))
                {
                    mountedItems.Remove(key);
                    if (Directory.Exists(item.MountToPath))
                        Directory.Delete(item.MountToPath, true);
                }
            }
        }

        /// <summary>
        /// The mounted packages by file name.
        /// </summary>
        public static Dictionary<string, MountedResourceItem> GetMountedItems()
        {
            lock (mountedItems)
            {
                return new Dictionary<string, MountedResourceItem>(mountedItems, StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Unmounts the packages at or under path, so that they can be rewritten or deleted, until
        /// ResumeMount.
        /// </summary>
        public static void PauseMount(string path)
        {
            string dir = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
            foreach (string file in GetMountedItems().Keys.Where(f => f.Equals(dir, StringComparison.OrdinalIgnoreCase)
                || f.StartsWith(dir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
            {
                UnmountFile(file);
                lock (pausedFiles)
                    pausedFiles.Add(file);
            }
        }

        /// <summary>
        /// Mounts again the paused packages that still exist (with their new content).
        /// </summary>
        public static void ResumeMount()
        {
            List<string> files;
            lock (pausedFiles)
            {
                files = pausedFiles.ToList();
                pausedFiles.Clear();
            }
            foreach (string file in files)
                MountFile(file);
        }
    }
}
