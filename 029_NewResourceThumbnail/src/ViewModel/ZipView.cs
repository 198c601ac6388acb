/*
 * Browses the entries of one zip archive as a paged list of resource items and extracts chosen
 * entries on demand. ShowZipDir fills ResourceItems with the entries under a given entry name. It
 * records each visited directory in the history manager together with the page index being left,
 * which BackDir uses to return. Opening a file runs on a new thread: the entry, or for some file
 * types the whole archive, is extracted into a temporary directory shared per archive path and
 * last-write time through a static cache. RaiseDisplay is then raised on the UI dispatcher with
 * the extracted items. IsBusy is set before each thread starts and is cleared through the
 * dispatcher on failure, on a rejected entry, and before RaiseDisplay is raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using ICSharpCode.SharpZipLib.Zip;
using Model;
using WhiteboardModel;

namespace NewResourceThumbnail.ViewModel
{
    sealed class ZipView : ResourceViewBase
    {
        private readonly string _zipPath;
        /// <summary>
        /// Static, so every ZipView shares it. It maps archive path plus last-write time to a
        /// GUID-named folder, so a reopened, unchanged archive reuses already extracted files.
        /// </summary>
        private static readonly Dictionary<string, string> UnpackDirCache = new Dictionary<string, string>();
        public event EventHandler<RoutedEventArgs> RaiseDisplay;

        public ZipView(string zipPath)
        {
            // Rejects a path that is not an existing file before anything else is set;
            // ResourceItems starts empty until ZipViewLoad is called.
            if (!File.Exists(zipPath))
            {
                throw new ArgumentException("无效的Zip压缩包路径");
            }
            this._zipPath = zipPath;
            BusyMessage = "正在解压资源...";

            ResourceItems = new ObservableCollection<ResourceItem>();
        }

        /// <summary>
        /// Shows the archive root; the empty entry name marks the root for ShowZipDir.
        /// </summary>
        public void ZipViewLoad()
        {
            ShowZipDir(string.Empty);
        }

        public void ShowZipDir(string zipEntryName, bool isShowHistory = false)
        {
            string dirName = zipEntryName == string.Empty ? Path.GetFileNameWithoutExtension(_zipPath) : Path.GetDirectoryName(zipEntryName);
            try
            {
                dirName = dirName.Substring(dirName.LastIndexOf('\\') + 1);
            }
            catch (Exception)
            {
                dirName = string.Empty;
            }

            // History replays pass true, so revisiting a directory does not push a duplicate
            // entry. The pushed item stores the current PageIndex, which is still the page of the
            // directory being left because callers reset PageIndex only afterwards.
            if (!isShowHistory)
            {
                this.HistoryDirManager.PushDir(new HistoryDirItem(dirName, zipEntryName, DirType.LocalDir,PageIndex));
            }

            CurrentPath = StringHelper.ShortedStr(HistoryDirManager.CurrentShowDir, 32);
            // Rebuilt from scratch on each call. An entry that cannot become a ResourceItem is
            // logged and skipped, so the rest still show.
            ResourceItems.Clear();

            var zipEntryList = Utils.Zipper.GetFileEntries(this._zipPath, zipEntryName);
            foreach (ZipEntry zipEntry in zipEntryList)
            {
                try
                {
                    ResourceItems.Add(new ResourceItem(zipEntry));
                }
                catch (Exception e)
                {
                    Logger.Log.Error("ZipView.ShowZipDir Error[{0}]", e.Message);
                }
            }
        }

        /// <summary>
        /// Pattern whitespace is ignored, so the line breaks and indentation inside the alternation
        /// do not change the match. "^." accepts any single leading character before one of the
        /// listed extensions, case-insensitively; for example, ".PNG" and ".mp4" match and ".png2"
        /// does not.
        /// </summary>
        private Regex GetAcceptableFile()
        {
            return new Regex(@"^.(jpg|jpeg|bmp|png|gif
                                            |doc|docx|xls|xlsx|ppt|pptx|pps|ppsx
                                            |txt|pdf|chm
                                            |html|htm|mht
                                            |zip|rar
                                            |page|card
                                            |mp3|wma|wav|mid|midi
                                            |asf|avi|rmvb|mp4|mpeg|wmv|3gp|rm|mpg|mpeg4|flv|mpg|mkv
                                            |swf
                                            |rtf|ogg|ape|mov|vob|exe
                                        )$", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
        }

        
        private string GetUnpackDir(string zipPath)
        {
            // Example: the same path rewritten later has a different LastWriteTime string, hence a
            // new key and a new GUID folder under DirectoryStructure.BoartTempPath\ZipTemp. Only
            // the path is cached here; the folder is not created.
            string key = zipPath + new FileInfo(zipPath).LastWriteTime;
            if (!UnpackDirCache.ContainsKey(key))
            {
                string destDir = Path.Combine(DirectoryStructure.BoartTempPath, "ZipTemp", Guid.NewGuid().ToString());
                UnpackDirCache.Add(key, destDir);
            }

            return UnpackDirCache[key];
        }

        private static bool IsInsideDir(string dir, string fullPath)
        {
            // The root gets exactly one trailing separator before the prefix test, so "C:\t\abc\x"
            // is not treated as inside "C:\t\ab". fullPath must already be absolute, as both
            // callers pass Path.GetFullPath results. An entry name such as "..\x" resolves outside
            // the folder and fails.
            string root = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public override void OpenItem(ResourceItem item)
        {
            var zipEntry = (ZipEntry)item.SourceData;
            if (zipEntry.IsDirectory)
            {
                // ShowZipDir runs first so the pushed history entry keeps the old page index; the
                // new listing then starts at page 0.
                ShowZipDir(zipEntry.Name);
                PageIndex = 0;
            }
            else
            {
                IsBusy = true;

                // Extraction runs off the UI thread; IsBusy and RaiseDisplay are touched through
                // UIDispatcher.
                new Thread(() =>
                {
                  try
                  {
                    var uppackDir = GetUnpackDir(_zipPath);
                    var needUnpackItems = new List<ResourceItem>();
                    needUnpackItems.Add(item);

                    var descFile = Path.GetFullPath(Path.Combine(uppackDir, zipEntry.Name));
                    // An entry whose name resolves outside the unpack folder is logged and not
                    // extracted; the busy flag is cleared before returning.
                    if (!IsInsideDir(uppackDir, descFile))
                    {
                        Logger.Log.Error("ZipView.OpenItem Error[{0}]", zipEntry.Name);
                        UIDispatcher.Invoke(new Action(() => { IsBusy = false; }));
                        return;
                    }
                    var iconType = IconUtil.ItemIconHelper.GetIconType(item.Extension);
                    // An existing target file skips extraction, so reopening reuses earlier output
                    // in the cached folder. For the listed icon types and for .exe files, the
                    // whole archive is unpacked (empty entry name) instead of the single entry.
                    if (!File.Exists(descFile))
                    {
                        switch (iconType)
                        {
                            case IconUtil.IconType.dllfile:
                            case IconUtil.IconType.binaryfile:
                            case IconUtil.IconType.swffile:
                            case IconUtil.IconType.flvfile:
                            case IconUtil.IconType.fla:
                            case IconUtil.IconType.killfile:
                                Utils.Zipper.UnpackZipEntry(_zipPath, string.Empty, uppackDir);
                                break;
                            default:
                                if (item.Extension == ".exe")
                                    Utils.Zipper.UnpackZipEntry(_zipPath, string.Empty, uppackDir);
                                else
                                    Utils.Zipper.UnpackZipEntry(_zipPath, zipEntry.Name, uppackDir);
                                break;
                        }
                    }

                    // FilePath is the combined path without GetFullPath normalization, unlike
                    // descFile, which the checks use.
                    item.FilePath = Path.Combine(uppackDir, zipEntry.Name);

                    // Card packages are loaded from the extracted file and shown as a navigable
                    // package; execution then continues to RaiseDisplay as well.
                    if (iconType == IconUtil.IconType.cardfile)
                    {
                        ResourcePackage cardPackage = ResourceIO.ResourceAccess.GetResourcePackage(descFile,true);
                        ShowCardPackage(cardPackage, false);
                        UIDispatcher.Invoke(new Action(() => { IsBusy = false; }));
                    }

                    if (RaiseDisplay != null)
                    {
                        // The handler receives the one-item list as the source of a
                        // RoutedEventArgs that has no routed event.
                        UIDispatcher.Invoke(new Action(() =>
                        {
                            IsBusy = false;
                            RaiseDisplay(this, new RoutedEventArgs(null, needUnpackItems));
                        }));
                    }
                  }
                  catch (Exception e)
                  {
                    // Any exception on the thread is logged and the busy flag cleared, so a
                    // failure does not propagate out of the thread.
                    Logger.Log.Error("ZipView.OpenItem Error[{0}]", e.Message);
                    UIDispatcher.Invoke(new Action(() => { IsBusy = false; }));
                  }
                }).Start();
            }
        }

        public void UnPackZip(List<ResourceItem> resources)
        {
            // Empty input does nothing. A single directory entry navigates like OpenItem, and
            // several entries that are all files open only the first through OpenItem. A single
            // file, or a mix of files and folders, falls through to batch extraction.
            if (resources.Count > 0)
            {
                if (resources.Count == 1)
                {
                    var entry = (ZipEntry)resources[0].SourceData;
                    if (entry.IsDirectory)
                    {
                        ShowZipDir(entry.Name);
                        PageIndex = 0;
                        return;
                    }
                }
                else
                {
                    List<ResourceItem> allFileItem = new List<ResourceItem>();
                    foreach (var item in resources)
                    {
                        if (item.Type == ResourceItemType.File)
                        {
                            allFileItem.Add(item);
                        }
                    }

                    //全都是文件就直接执行文件的第一个文件
                    if (allFileItem.Count == resources.Count)
                    {
                        OpenItem(allFileItem[0]);
                        return;
                    }
                }

                IsBusy = true;
                new Thread(() =>
                {
                  try
                  {
                    var uppackDir = GetUnpackDir(_zipPath);

                    var needUnpackItems = new List<ResourceItem>();
                    // Folders in a mixed selection are skipped, and entries resolving outside the
                    // unpack folder are logged and dropped, so RaiseDisplay gets only extractable
                    // files.
                    foreach (var item in resources)
                    {
                        var entry = (ZipEntry)item.SourceData;
                        if (!entry.IsDirectory)
                        {
                            if (!IsInsideDir(uppackDir, Path.GetFullPath(Path.Combine(uppackDir, entry.Name))))
                            {
                                Logger.Log.Error("ZipView.UnPackZip Error[{0}]", entry.Name);
                                continue;
                            }
                            needUnpackItems.Add(item);
                        }
                    }

                    foreach (var item in needUnpackItems)
                    {
                        var entry = (ZipEntry)item.SourceData;
                        var descFile = Path.GetFullPath(Path.Combine(uppackDir, entry.Name));
                        var iconType = IconUtil.ItemIconHelper.GetIconType(item.Extension);
                        // Same extraction rule as OpenItem, except that .exe files are not
                        // special-cased here and extract only their own entry.
                        if (!File.Exists(descFile))
                        {
                            switch (iconType)
                            {
                                case IconUtil.IconType.dllfile:
                                case IconUtil.IconType.binaryfile:
                                case IconUtil.IconType.swffile:
                                case IconUtil.IconType.flvfile:
                                case IconUtil.IconType.fla:
                                case IconUtil.IconType.killfile:
                                    Utils.Zipper.UnpackZipEntry(_zipPath, string.Empty, uppackDir);
                                    break;
                                default:
                                    Utils.Zipper.UnpackZipEntry(_zipPath, entry.Name, uppackDir);
                                    break;
                            }
                        }

                        item.FilePath = Path.Combine(uppackDir, entry.Name);

                        // Each card file is loaded and shown as it is reached; IsBusy is cleared
                        // per card while later items may still be extracting.
                        if (iconType == IconUtil.IconType.cardfile)
                        {
                            ResourcePackage cardPackage = ResourceIO.ResourceAccess.GetResourcePackage(descFile, true);
                            ShowCardPackage(cardPackage, false);
                            UIDispatcher.Invoke(new Action(() => { IsBusy = false; }));
                        }
                    }

                    // One RaiseDisplay call carries all extracted items; the list can be empty
                    // when every entry was skipped.
                    if (RaiseDisplay != null)
                    {
                        UIDispatcher.Invoke(new Action(() =>
                        {
                            IsBusy = false;
                            RaiseDisplay(this, new RoutedEventArgs(null, needUnpackItems));
                        }));
                    }
                  }
                  catch (Exception e)
                  {
                    Logger.Log.Error("ZipView.UnPackZip Error[{0}]", e.Message);
                    UIDispatcher.Invoke(new Action(() => { IsBusy = false; }));
                  }
                }).Start();
            }
        }

        private void ShowHistory(HistoryDirItem item)
        {
            // CardPackage entries are reshown from the stored package, and LocalDir entries relist
            // their zip entry name without pushing history; any other type throws
            // InvalidDataException.
            if (item.DirType == DirType.CardPackage)
            {
                this.ShowCardPackage((ResourcePackage) item.RealDir, true);
            }
            else if (item.DirType == DirType.LocalDir)
            {
                this.ShowZipDir(item.RealDir.ToString(), true);
            }
            else
            {
                throw new InvalidDataException("UDiskView未知的历史路径类型" + item.DirType);
            }
        }

        public override void BackDir()
        {
            // Example: on page 2 of the root, opening folder "img" pushes an entry holding 2 and
            // resets to page 0. Going back reads 2 here, shows the root, then restores page 2. The
            // index is read before Previous moves the current entry.
            int pageIndex = this.HistoryDirManager.CurrentDir.PageIndex;
            HistoryDirItem item = this.HistoryDirManager.Previous();
            ShowHistory(item);
            PageIndex = pageIndex;
        }
        public override bool CanBackDir()
        {
            // True only when the history manager has an entry before the current one.
            return this.HistoryDirManager.PreviousDir != null;
        }
        public override void Dispose() { }
    }
}
