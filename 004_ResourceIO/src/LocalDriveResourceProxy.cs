/*
 * Lists the entries of a local folder: subdirectories first, then files. Entries flagged System
 * are dropped, and Hidden ones are dropped unless Explorer's Hidden setting allows them. Files can
 * also be narrowed by a regex on their extension. SearchFileSystemInfos walks every ready
 * removable drive depth-first with a stack, calling GetFileSystemInfos once per folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace ResourceIO
{
    /// <summary>
    /// 本地硬盘资源后台类
    /// </summary>
    public class LocalDriveResourceProxy
    {
        /// <summary>
        /// Throws ArgumentNullException for a null dir. The Hidden setting is read from the
        /// registry once per call.
        /// </summary>
        public static List<FileSystemInfo> GetFileSystemInfos(DirectoryInfo dir, bool onlySearchFile = false, Regex acceptableFile = null)
        {
            if (dir == null)
            {
                throw new ArgumentNullException("dir");
            }
            List<FileSystemInfo> list = new List<FileSystemInfo>();

            //判断是否需要显示隐藏文件
            bool showHiddenDir = NeedShowHiddenDir();
            //首先读取目录中的所有子目录
            DirectoryInfo[] subDirs = dir.GetDirectories();
            foreach (DirectoryInfo item in subDirs)
            {
                // System entries are skipped even when hidden entries are shown.
                if (item.Attributes.HasFlag(FileAttributes.System)
                    || (!showHiddenDir && item.Attributes.HasFlag(FileAttributes.Hidden)))
                    continue;

                list.Add(item);
            }

            //再读取目录中的文件
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo item in files)
            {
                if (item.Attributes.HasFlag(FileAttributes.System)
                    || (!showHiddenDir && item.Attributes.HasFlag(FileAttributes.Hidden)))
                    continue;
                // The regex filters files only and is tested against FileInfo.Extension, which
                // includes the dot. For example, "notes.PDF" yields ".PDF", so a case-sensitive
                // pattern for "pdf" rejects it.
                if (acceptableFile == null || acceptableFile.IsMatch(item.Extension))
                    list.Add(item);
            }

            return list;
        }
        /// <summary>
        /// 异步方法遍历列表
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="callback"></param>
        /// <param name="acceptableFile"></param>
        public static void GeFileSystemInfosAsyn(DirectoryInfo dir, Action<FileSystemInfo> callback, Regex acceptableFile = null)
        {
            return;
        }

        public static void AbortGeFileSystemInfosAsyn()
        {
            return;
        }
        /// <summary>
        /// Everything on the ready removable drives (U disks), walked through every folder.
        /// </summary>
        public static List<FileSystemInfo> SearchFileSystemInfos(bool onlySearchFile, Regex acceptableFile)
        {
            // Depth-first walk: drive roots go on the stack, and every subdirectory found is
            // pushed and listed in turn. Drives that are not Removable or not IsReady are never
            // visited. An exception from any folder ends the whole search.
            List<FileSystemInfo> list = new List<FileSystemInfo>();
            Stack<DirectoryInfo> dirs = new Stack<DirectoryInfo>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Removable && drive.IsReady)
                    dirs.Push(drive.RootDirectory);
            }
            while (dirs.Count > 0)
            {
                foreach (FileSystemInfo info in GetFileSystemInfos(dirs.Pop(), onlySearchFile, acceptableFile))
                {
                    if (info is DirectoryInfo)
                        dirs.Push((DirectoryInfo)info);
                    // With onlySearchFile set, directories are still pushed and walked but left
                    // out of the result.
                    if (!onlySearchFile || info is FileInfo)
                        list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// Nothing is held between searches.
        /// </summary>
        public static void Dispose()
        {
        }

        public static List<FileInfo> SearchFile(DirectoryInfo dir, string keyword, bool match = true, bool recursive = false)
        {
            List<FileInfo> results = new List<FileInfo>();

            return results;
        }

        /// <summary>
        /// 判断注册表里是否允许显示隐藏文件
        /// </summary>
        /// <returns></returns>
        private static bool NeedShowHiddenDir()
        {
            Microsoft.Win32.RegistryKey local = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey Key;
            Key = local.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Advanced");
            // A missing Advanced key counts as "show hidden". If the key exists, a missing Hidden
            // value falls back to 0, which hides them; only a value of 1 shows them.
            return ((Key == null) || (int)Key.GetValue("Hidden", 0) == 1);
        }
    }
}
