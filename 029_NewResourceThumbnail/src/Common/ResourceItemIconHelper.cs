/*
 * Picks the image shown for a resource item from the runtime type of its SourceData. For resource
 * indexes it also looks at the special ID, category, usage, download state and OS version, and it
 * falls back to a generic icon chosen from the item's extension. The other members manage an
 * on-disk thumbnail cache under ResourcesPath\thumb, with one subfolder per remote-like category
 * and the resource ID as file name. DelThumbCache removes a cached file.
 * GetDownloadedResourceThumb returns the cached file if present, otherwise DownloadThumbnail
 * fetches a 120 by 90 thumbnail into that same path. All three build the path the same way, so any
 * change to the layout must be made in each of them.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows.Media.Imaging;
using System.Net;
using System.Windows.Media;
using IconUtil;
using System.Windows.Threading;
using ResourceIO;
using Model;
using System.Drawing;
using System.Windows;
using System.Drawing.Imaging;
using WhiteboardModel;

namespace NewResourceThumbnail.Common
{
    /// <summary>
    /// 支架图标帮助类, 此类不能线程安全的不要异步调用, 会生成冻结图像只能在UI线程访问
    /// </summary>
    internal class ResourceItemIconHelper
    {
        /// <summary>
        /// Cache for AssemblyName, filled on first read.
        /// </summary>
        static string _assemblyName;
        internal static string AssemblyName
        {
            // The ?? assignment runs the reflection call only while the field is still null, and
            // later reads reuse the stored name.
            get { return _assemblyName ?? (_assemblyName = typeof(ResourceItemIconHelper).Assembly.GetName().Name); }
        }

        static BitmapImage GetImportResourcesIcon()
        {
            // Pack URI into this assembly's embedded Images folder, so add_img resolves to
            // component/Images/add_img.png. The image must be compiled in as a resource.
            Uri iconUri = new Uri(string.Format("pack://application:,,,/{0};component/Images/{1}.png", AssemblyName, "add_img"), UriKind.Absolute);

            BitmapImage icon = new BitmapImage(iconUri);
            return icon;
        }

        static BitmapImage GetReadTrackPassageIcon()
        {
            Uri iconUri = new Uri(string.Format("pack://application:,,,/{0};component/Images/{1}.png", AssemblyName, "readTracking"), UriKind.Absolute);

            BitmapImage icon = new BitmapImage(iconUri);
            return icon;
        }

        static BitmapImage GetKuDouPassageIcon()
        {
            Uri iconUri = new Uri(string.Format("pack://application:,,,/{0};component/Images/{1}.png", AssemblyName, "kudou"), UriKind.Absolute);

            BitmapImage icon = new BitmapImage(iconUri);
            return icon;
        }

        static BitmapImage GetIconFromBinPath(string imgFileName)
        {
            // Builds BinPath\images/ followed by the file name. The Uri below is created as
            // absolute, so a relative BinPath makes its constructor throw UriFormatException.
            string imagePath = string.Format(System.IO.Path.Combine(Model.DirectoryStructure.BinPath, "images") + "/{0}", imgFileName);
            Uri iconUri = new Uri(imagePath, UriKind.Absolute);

            BitmapImage icon = new BitmapImage(iconUri);
            return icon;
        }

        /// <summary>
        /// 获取一个资源的图标
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static ImageSource GetImageIcon(ResourceItem item)
        {
            // Any exception in the lookup below lands in the catch, which retries with the
            // extension-based icon.
            try
            {

                ImageSource icon = null;
                // Branches are tested in order on the runtime type of SourceData. A null
                // SourceData, or a type matching none of them, leaves icon null and goes to the
                // extension fallback.
                if (item.SourceData is Poem)
                {
                    icon = ItemIconHelper.GetBitmapImageFromPath(((Poem)item.SourceData).Thumbnail);
                }
                else if (item.SourceData is ResourceObject)
                {
                    //目前对于网盘的资源进行了专门的数据结构支持
                    ResourceObject ro = item.SourceData as ResourceObject;
                    icon = ItemIconHelper.GetBitmapImageFromPath(ro.IndexInfo.Thumbnail);
                }
                else if (item.SourceData is VirLib.Model.Resource)
                {
                    VirLib.Model.Resource netDriveResource = item.SourceData as VirLib.Model.Resource;
                    icon = ItemIconHelper.GetBitmapImageFromPath(netDriveResource.Thumbnail);
                }
                else if (item.SourceData is ResourceIndex)
                {
                    ResourceIndex info = (ResourceIndex)item.SourceData;
                    // This check runs before the special-ID checks, so a resource with type value
                    // 999 and extension exactly .tebk gets file.png whatever its ID. The Equals
                    // comparison is case-sensitive, and a null item.Extension with that type value
                    // throws into the catch.
                    if ((int)info.ResourceType == 999 && item.Extension.Equals(".tebk"))
                    {
                        icon = GetIconFromBinPath("file.png");
                    }
                    else if (info.ID == "IMPORT_NEW_RESOURCE_ID")
                    {
                        icon = GetIconFromBinPath("add_img.png");
                    }
                    else if (info.ID == "IMPORT_READTRACKPASSAGE_ID")
                    {
                        icon = GetIconFromBinPath("readTracking.png");
                    }
                    else if (info.ID == "KUDOU_ID")
                    {
                        icon = GetIconFromBinPath("kudou.png");
                    }
                    else if (info.ID == "MediaRetrieval_ID")
                    {
                        icon = GetIconFromBinPath("MediaRetrieval.png");
                    }
                    else if (info.Category == ResourceCategory.TeacherCourseWare)
                    {
                        // Courseware is treated specially only for Download or EduPage usage.
                        // Other usages load the stored Thumbnail path.
                        if (info.Usage == ResourceUsage.Download || info.Usage == ResourceUsage.EduPage)
                        {
                            if (ResourceAccess.ResourceExist(info.Category, info))
                            {
                                // Before Windows 8, a shell thumbnail of the local file is used
                                // when that file exists. On Windows 8 or newer, or when the file
                                // is missing, the stored Thumbnail path is used instead.
                                if (!SystemVersionHelper.IsWindows8OrNewer)
                                {
                                    string fileName = ResourceAccess.GetResourceFile(info.Category, info.ID, string.Empty, null, null, 100);
                                    if (File.Exists(fileName) && Path.GetExtension(fileName).ToLower().Equals(".pdf"))
                                    {
                                        ItemIconHelper.GetLocalFileThumbnail(fileName);

                                        icon = ItemIconHelper.GetLocalFileThumbnail(fileName);
                                    }
                                    else
                                        icon = File.Exists(fileName) ? ItemIconHelper.GetLocalFileThumbnail(fileName) : ItemIconHelper.GetBitmapImageFromPath(info.Thumbnail);
                                }
                                else
                                {
                                    icon = ItemIconHelper.GetBitmapImageFromPath(info.Thumbnail);
                                }
                            }
                            else
                            {
                                icon = ItemIconHelper.GetBitmapImageFromPath(info.Thumbnail);
                            }
                        }
                        else
                        {
                            icon = ItemIconHelper.GetBitmapImageFromPath(info.Thumbnail);
                        }
                    }
                    else if (info.Category == ResourceCategory.UserDataManage)
                    {
                        icon = ItemIconHelper.GetBitmapImageFromPath(info.Thumbnail);
                    }
                    else if (info.Category == ResourceCategory.Remote || info.Category == ResourceCategory.NetDrive || info.Category == ResourceCategory.Provinces || info.Category == ResourceCategory.Regional || info.Category == ResourceCategory.School)
                    {
                        //远程url资源特殊处理
                        if (info.ResourceType == ResourceType.WebPage)
                        {
                            icon = ItemIconHelper.GetItemIcon(IconType.WebPage, IconSize.Normal);
                        }
                        else if (info.ResourceType == ((ResourceType)41))//易百资源特殊处理
                        {
                            icon = ItemIconHelper.GetItemIcon(IconType.Package, IconSize.Normal);
                        }
                        else
                        {
                            // For the remaining remote types, a downloaded resource uses its local
                            // Thumbnail file when it exists, otherwise a newly built 120 by 90
                            // remote thumbnail address. A resource that is not downloaded loads
                            // its thumbnail from the remote address.
                            bool isDown = ResourceAccess.IsResourceDownloaded(info.ID,info.Category);
                            if (isDown)
                            {
                                if (!string.IsNullOrEmpty(info.Thumbnail) && File.Exists(info.Thumbnail))
                                {
                                    icon = ItemIconHelper.GetBitImageFromPath(info.Thumbnail);
                                }
                                else
                                {
                                    if (info.ResourceType != ResourceType.WebPage && info.ResourceType != ((ResourceType)41))
                                    {
                                        // The built address is written back into info.Thumbnail,
                                        // so the ResourceIndex held by the caller is changed as a
                                        // side effect.
                                        info.Thumbnail = ResourceAccess.GetRemotalThumbnailAddress(info.ID,info.Category, true, 120, 90);
                                        icon = ItemIconHelper.GetBitImageFromPath(info.Thumbnail);
                                    }
                                }
                            }
                            else
                            {

                                // When the lookup gives no address, icon stays null and the
                                // extension fallback below applies.
                                string thumbPath = string.Empty;
                                if (info.Category == ResourceCategory.NetDrive)
                                {
                                    thumbPath = ResourceAccess.GetRemotalThumbnailAddress(info.ID, info.Category, true, 120, 90);
                                }
                                else
                                {
                                    thumbPath = ResourceAccess.GetRemotalThumbnailAddress(info.ID, info.Category, true, 120, 90);//确定缩略图是使用新地址  -- 经测试 需要使用旧地址

                                }
                                if (!string.IsNullOrEmpty(thumbPath))
                                {
                                    icon = ItemIconHelper.GetBitmapImageFromUrl(thumbPath);
                                }
                            }
                        }
                    }
                }
                else if (item.SourceData is FileInfo)
                {
                    //文件的路径, 直接取图标的缩略图  
                    if (!SystemVersionHelper.IsWindows8OrNewer)
                    {
                        // Before Windows 8, FileInfo items use the shell thumbnail of the file. On
                        // newer systems the full path is passed to GetBitmapImageFromPath.
                        icon = ItemIconHelper.GetLocalFileThumbnail(((FileInfo)item.SourceData).FullName);
                        if ((item.SourceData as FileInfo).Extension.ToLower().Equals("pdf"))
                        {
                            icon = ItemIconHelper.GetLocalFileThumbnail(((FileInfo)item.SourceData).FullName);
                        }
                    }
                    else
                    {
                        icon = ItemIconHelper.GetBitmapImageFromPath(((FileInfo)item.SourceData).FullName);
                    }

                }
                // Every branch that produced no image ends here, and gets the generic icon that
                // GetIconType maps the item's extension to.
                if (icon == null)
                {
                    string extention = item.Extension;
                    IconType type = ItemIconHelper.GetIconType(extention);
                    icon = ItemIconHelper.GetItemIcon(type, IconSize.Normal);
                }
                // Freeze makes the image unmodifiable. CanFreeze is checked first because Freeze
                // throws on an object that cannot be frozen.
                if (icon != null && icon.CanFreeze) icon.Freeze();
                return icon;
            }
            catch (Exception ex)
            {
                // After any failure the error is logged and the extension-based icon is returned.
                // If even that fails, the second error is logged and null is returned, so callers
                // must handle a null icon.
                try
                {
                    Logger.Log.Error("ResourceItemIconHelper.GetImageIcon Error[{0}]", ex.Message);
                    string extention = item.Extension;
                    IconType type = ItemIconHelper.GetIconType(extention);
                    return ItemIconHelper.GetItemIcon(type, IconSize.Normal);
                }
                catch (Exception xe)
                {
                    Logger.Log.Error("ResourceItemIconHelper.GetImageIcon Error2[{0}]", xe.Message);
                    return null;
                }
            }
        }

        public static void DelThumbCache(ResourceIndex index)
        {
            // Only the five categories in the switch map to a cache file, so a School index with
            // ID abc targets thumb\school\abc. Any other category leaves path empty, File.Exists
            // returns false for it, and nothing is deleted.
            string thumbDir = System.IO.Path.Combine(DirectoryStructure.ResourcesPath, "thumb");

            string netDriveDir = System.IO.Path.Combine(thumbDir, "netDrive");
            string remoteDir = System.IO.Path.Combine(thumbDir, "remote");
            string schoolDir = System.IO.Path.Combine(thumbDir, "school");
            string provinceDir = System.IO.Path.Combine(thumbDir, "province");
            string regionDir = System.IO.Path.Combine(thumbDir, "region");
            string path = string.Empty;
            switch (index.Category)
            {
                case ResourceCategory.NetDrive:
                    path = System.IO.Path.Combine(netDriveDir, index.ID);
                    break;
                case ResourceCategory.Remote:
                    path = System.IO.Path.Combine(remoteDir, index.ID);
                    break;
                case ResourceCategory.Provinces:
                    path = System.IO.Path.Combine(provinceDir, index.ID);
                    break;
                case ResourceCategory.Regional:
                    path = System.IO.Path.Combine(regionDir, index.ID);
                    break;
                case ResourceCategory.School:
                    path = System.IO.Path.Combine(schoolDir, index.ID);
                    break;
            }

            // A failed delete, such as on a locked file, is logged and not rethrown.
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("ResourceItemIconHelper DelThumbCache Error[{0}].", ex.Message);
                }

            }
        }

        private static string GetDownloadedResourceThumb(ResourceIndex index)
        {
            // Uses the same path layout as DelThumbCache and DownloadThumbnail, and must stay in
            // step with both.
            string thumbDir = System.IO.Path.Combine(DirectoryStructure.ResourcesPath, "thumb");

            string netDriveDir = System.IO.Path.Combine(thumbDir, "netDrive");
            string remoteDir = System.IO.Path.Combine(thumbDir, "remote");
            string schoolDir = System.IO.Path.Combine(thumbDir, "school");
            string provinceDir = System.IO.Path.Combine(thumbDir, "province");
            string regionDir = System.IO.Path.Combine(thumbDir, "region");
            string path = string.Empty;
            switch (index.Category)
            {
                case ResourceCategory.NetDrive:
                    path = System.IO.Path.Combine(netDriveDir, index.ID);
                    break;
                case ResourceCategory.Remote:
                    path = System.IO.Path.Combine(remoteDir, index.ID);
                    break;
                case ResourceCategory.Regional:
                    path = System.IO.Path.Combine(regionDir, index.ID);
                    break;
                case ResourceCategory.Provinces:
                    path = System.IO.Path.Combine(provinceDir, index.ID);
                    break;
                case ResourceCategory.School:
                    path = System.IO.Path.Combine(schoolDir, index.ID);
                    break;
            }

            // A cached file is reused as is, otherwise a download is attempted. The result is
            // therefore the cache path, or an empty string when the download fails.
            if (File.Exists(path)) return path; else return DownloadThumbnail(index);

        }

        private static string DownloadThumbnail(ResourceIndex index)
        {
            try
            {
                // The address requested is the remote 120 by 90 thumbnail for this ID and
                // category.
                string remoteUrl = string.Empty;
                if (index.Category == ResourceCategory.NetDrive)
                {
                    remoteUrl = ResourceAccess.GetRemotalThumbnailAddress(index.ID, index.Category, true, 120, 90);
                }
                else
                {
                    remoteUrl = ResourceAccess.GetRemotalThumbnailAddress(index.ID, index.Category, true, 120, 90);
                }

                //需要将下载的图片存储到指定的位置 以后进行缓存的管理
                string thumbDir = System.IO.Path.Combine(DirectoryStructure.ResourcesPath, "thumb");
                // Every cache subfolder is created if missing, not only the one for this category,
                // so the whole layout exists after the first download attempt.
                if (!Directory.Exists(thumbDir))
                {
                    Directory.CreateDirectory(thumbDir);
                }

                string netDriveDir = System.IO.Path.Combine(thumbDir, "netDrive");
                if (!Directory.Exists(netDriveDir))
                {
                    Directory.CreateDirectory(netDriveDir);
                }

                string remoteDir = System.IO.Path.Combine(thumbDir, "remote");
                if (!Directory.Exists(remoteDir))
                {
                    Directory.CreateDirectory(remoteDir);
                }

                string provinceDir = System.IO.Path.Combine(thumbDir, "province");
                if (!Directory.Exists(provinceDir))
                {
                    Directory.CreateDirectory(provinceDir);
                }

                string regionDir = System.IO.Path.Combine(thumbDir, "region");
                if (!Directory.Exists(regionDir))
                {
                    Directory.CreateDirectory(regionDir);
                }

                string schoolDir = System.IO.Path.Combine(thumbDir, "school");
                if (!Directory.Exists(schoolDir))
                {
                    Directory.CreateDirectory(schoolDir);
                }
                // Mirrors the lookup in GetDownloadedResourceThumb. For a category outside the
                // switch, path stays empty and DownloadFile throws, which the catch turns into an
                // empty result.
                string path = string.Empty;
                switch (index.Category)
                {
                    case ResourceCategory.NetDrive:
                        path = System.IO.Path.Combine(netDriveDir, index.ID);
                        break;
                    case ResourceCategory.Remote:
                        path = System.IO.Path.Combine(remoteDir, index.ID);
                        break;
                    case ResourceCategory.Regional:
                        path = System.IO.Path.Combine(regionDir, index.ID);
                        break;
                    case ResourceCategory.Provinces:
                        path = System.IO.Path.Combine(provinceDir, index.ID);
                        break;
                    case ResourceCategory.School:
                        path = System.IO.Path.Combine(schoolDir, index.ID);
                        break;
                }

                WebClient client = new WebClient();
                // The download is synchronous and blocks the calling thread until the file is
                // written.
                client.DownloadFile(remoteUrl, path);

                return path;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as an empty string rather than an exception,
                // whether it comes from the address lookup, folder creation, the network or the
                // file write.
                Logger.Log.Error("DownloadThumbnail Error[{0}].",ex.Message);
                return string.Empty;
            }
        }

    }


}
