/*
 * Maps files and data objects from the resource browser to FileItemInfo entries. GetFileItemType
 * sorts a path by its lower-cased extension into a FileItemType. FileConvert wraps a poem,
 * dictionary word, resource index, resource object or virtual-lab Resource into an item, and
 * FileConvertByFilePath builds an item from a bare path. GetFileItemTitle reads a display title
 * back out of such an item, preferring its FileObject and falling back to the file name in
 * FilePath. All members are static and keep no state of their own; only FileConvertByFilePath
 * reads the shared GlobalVariables._resExlporerOwner.
 */
using System;
using System.Collections.Generic;
using VirLib.Model;
using System.IO;
using Model;
using System.Windows;
using ResourceIO;
using Dictionary;
using ShellService;

namespace WhiteboardModel
{
    public static class FileInfoHelper
    {
        /// <summary>
        /// indexInfo is consulted only for .card and .scard files; every other extension is decided
        /// from the path alone.
        /// </summary>
        public static FileItemType GetFileItemType(string filePath, ResourceIndex indexInfo = null)
        {
            // A null or empty path returns Undefined before FileInfo is built, because the
            // FileInfo constructor throws on such input.
            if (String.IsNullOrEmpty(filePath))
            {
                return FileItemType.Undefined;
            }
            FileItemType fileItemType = FileItemType.Undefined;
            FileInfo f1 = new FileInfo(filePath);
            //文件扩展名
            string extenName = f1.Extension;
            // Lower-casing makes the match ignore case, e.g. "Slide.PPTX" gives ".pptx" and so
            // DocPPT. A path with no extension gives an empty extension, which reaches default and
            // becomes Other.
            extenName = extenName.ToLower();
            switch (extenName)
            {
                case ".page":
                    fileItemType = FileItemType.Page;
                    break;
                //图片类型
                case ".jpeg":
                case ".jpg":
                case ".bmp":
                case ".png":
                case ".gif":
                    fileItemType = FileItemType.Image;
                    break;
                // These recognised image formats are set to Undefined explicitly, so they do not
                // fall through to default, which would make them Other.
                case ".tiff":
                case ".psd":
                case ".svg":
                case ".pcx":
                case ".lic":
                case ".fli":
                case ".flc":
                case ".tga":
                case ".cdr":
                case ".ai":
                case ".col":
                case ".dwg":
                case ".dxb":
                case ".dxf":
                case ".wmf":
                case ".emf":
                case ".eps":
                    fileItemType = FileItemType.Undefined;
                    break;
                //PPT类型
                case ".ppt":
                case ".pptx":
                case ".pps":
                case ".ppsx":
                    fileItemType = FileItemType.DocPPT;
                    break;
                //Word类型
                case ".doc":
                case ".docx":
                    fileItemType = FileItemType.DocWord;
                    break;
                //文档
                case ".xls":
                case ".xlsx":
                case ".pdf":
                case ".txt":
                case ".rtf":
                case ".chm":
                case ".gsp":
                    fileItemType = FileItemType.Doc;
                    break;
                //HTML网页类型
                case ".html":
                case ".mht":
                case ".htm":
                    fileItemType = FileItemType.DocHTML;
                    break;
                //兼容未知课件文件扩展名
                case ".mhtl":
                case ".xltx":
                    fileItemType = FileItemType.Undefined;
                    break;
                //视频类型
                case ".avi":
                case ".wmv":
                case ".mp4":
                case ".3gp":
                case ".rmvb":
                case ".asf":
                case ".mpeg":
                case ".flv":
                case ".rm":
                case ".mpg":
                case ".mpeg4":
                case ".mov":
                case ".vob":
                case ".mkv":
                    fileItemType = FileItemType.Video;
                    break;
                // These cases end without assigning anything, so they keep the initial Undefined.
                case ".mpge":
                case ".ra":
                case ".ram":
                case ".ifo":
                case ".qt":
                case ".hlv":
                case ".wm":
                case ".wmp":
                case ".dat":
                case ".mlv":
                case ".mpge4":
                case ".mod":
                    break;
                //Flash类型
                case ".swf":
                    fileItemType = FileItemType.Flash;
                    break;
                //音频类型
                case ".mp3":
                case ".wma":
                case ".wav":
                case ".ogg":
                case ".ape":
                case ".mid":
                case ".midi":
                    fileItemType = FileItemType.Audio;
                    break;
                // Recognised audio formats that are not treated as Audio are kept Undefined rather
                // than Other.
                case ".flac":
                case ".aac":
                case ".mmf":
                case ".amr":
                case ".m4a":
                case ".mp2":
                case ".wavpac":
                case ".ac3":
                case ".wv":
                case ".au":
                case ".voc":
                    fileItemType = FileItemType.Undefined;
                    break;
                //小卡片目录方式化式
                case ".card":
                case ".scard":
                    if (indexInfo != null && indexInfo.Usage == ResourceUsage.Software)
                    {
                        fileItemType = FileItemType.Software;
                    }
                    else
                    {
                        fileItemType = FileItemType.Other;
                    }
                    break;
                //Zip类型
                case ".zip":
                    fileItemType = FileItemType.Zip;
                    break;
                //Rar类型
                case ".rar":
                    fileItemType = FileItemType.Rar;
                    break;
                // Any unlisted extension yields Other, which is distinct from the Undefined given
                // to the explicitly listed formats above.
                default:
                    fileItemType = FileItemType.Other;
                    break;
            }
            return fileItemType;
        }

        /// <summary>
        /// Returns null for any object that matches none of the branches, so callers must check the
        /// result.
        /// </summary>
        public static FileItemInfo FileConvert(object data)
        {
            FileItemInfo item = null;
            // Poem and WordItem are matched by their exact full type name string, so only those
            // exact types take these branches.
            if (data.GetType().ToString() == "WhiteboardModel.Poem")
            {
                item = new FileItemInfo();
                item.FileObject = data;
                item.FileItemType = FileItemType.Poem;
            }
            //词典词语
            else if (data.GetType().ToString() == "Dictionary.WordItem")
            {
                item = new FileItemInfo();
                item.FileObject = data;
                item.FileItemType = FileItemType.WordInterpret;
            }
            else if (data is ResourceIndex)
            {
                ResourceIndex indexInfo = data as ResourceIndex;
                item = new FileItemInfo();
                // The stored ResourceFile is used when it exists on disk; otherwise the path is
                // requested from ResourceAccess by Category and ID.
                item.FilePath = File.Exists(indexInfo.ResourceFile) ? indexInfo.ResourceFile : ResourceAccess.GetResourceFile(indexInfo.Category, indexInfo.ID, "", null);
                // The type comes from the extension of ResourceFile even when FilePath came from
                // the ResourceAccess fallback. The index is passed so card files can resolve to
                // Software.
                item.FileItemType = GetFileItemType(indexInfo.ResourceFile, indexInfo);
                item.FileObject = data;
            }
            else if (data is ResourceObject) //专辑
            {
                // Any ResourceObject becomes StandardCard without its contents being examined.
                item = new FileItemInfo();
                item.FileObject = data;
                item.FileItemType = FileItemType.StandardCard;
            }
            else if (data is Resource)
            {
                item = new FileItemInfo();
                item.FileObject = data;
                // For virtual-lab resources the type comes from the Sort text rather than from a
                // path, and the Tag records the VirLab origin.
                item.FileItemType = VirLibConvert(data as Resource);
                item.Tag = TagInfo.VirLab;
            }
            return item;
        }

        /// <summary>
        /// Compares Sort case-insensitively and without a leading dot, e.g. "SWF" gives Flash and
        /// "Htm" gives DocHTML. Any other value, such as "pdf", gives Undefined, not the Other that
        /// GetFileItemType returns for unknown extensions.
        /// </summary>
        private static FileItemType VirLibConvert(Resource res)
        {
            string s = res.Sort;
            if ("swf".Equals(s.ToLower()))
            {
                return FileItemType.Flash;
            }
            else if ("html".Equals(s.ToLower()) || "htm".Equals(s.ToLower()) || "mht".Equals(s.ToLower()))
            {
                return FileItemType.DocHTML;
            }
            else if ("exe".Equals(s.ToLower()))
            {
                return FileItemType.Exe;
            }
            else
            {
                return FileItemType.Undefined;
            }
        }
        /// <summary>
        /// 通过文件路径获得文件，刷新后资源文件已经不是同一个文件对象了，不能采用文件对象方式
        /// </summary>
        public static FileItemInfo FileConvertByFilePath(string path)
        {
            // The branch depends on the global _resExlporerOwner. For any owner other than the two
            // checked, this new item is returned with FilePath null and FileItemType at its
            // default value.
            FileItemInfo fileItem = new FileItemInfo();
            if (GlobalVariables._resExlporerOwner == EnumApplicationId.WhiteboardCourseware)
            {
                // No existence check here, so an item is built even for a missing file.
                fileItem.FilePath = path;
                fileItem.FileItemType = GetFileItemType(path);
            }
            else if (GlobalVariables._resExlporerOwner == EnumApplicationId.BlackboardCourseware)
            {
                // For the blackboard owner a missing file yields null instead of an item.
                if (File.Exists(path))
                {
                    fileItem.FilePath = path;
                    fileItem.FileItemType = GetFileItemType(path);
                }
                else
                {
                    fileItem = null;
                }
            }
            return fileItem;
        }
        /// <summary>
        /// 获得文件条目标题名称
        /// </summary>
        public static string GetFileItemTitle(FileItemInfo fileItem)
        {
            // A null item gives an empty title rather than throwing.
            if (fileItem == null)
            {
                return string.Empty;
            }
            object fileObject = fileItem.FileObject;
            String fileItemTitle = string.Empty;
            // When FileObject is set, it alone supplies the title. An unmatched type, or a
            // ResourceObject without IndexInfo, leaves the title empty instead of falling back to
            // FilePath.
            if (fileObject != null)
            {
                //古诗
                if (fileObject.GetType().ToString() == "WhiteboardModel.Poem")
                {
                    if (fileObject is Poem)
                    {
                        fileItemTitle = (fileObject as Poem).PoemName;
                    }
                }
                //词典词语
                else if (fileObject.GetType().ToString() == "Dictionary.WordItem")
                {
                    if (fileObject is WordItem)
                    {
                        fileItemTitle = (fileObject as WordItem).Word;
                    }
                }
                else if (fileObject is ResourceIndex) //资源中索引
                {
                    fileItemTitle = (fileObject as ResourceIndex).Title;
                }
                else if (fileObject is ResourceObject)    //资源对象，如卡片
                {
                    if ((fileObject as ResourceObject).IndexInfo != null)
                    {
                        fileItemTitle = (fileObject as ResourceObject).IndexInfo.Title;
                    }
                }
                else if (fileObject is FileSystemInfo) //文件对象
                {
                    // FileSystemInfo covers both files and directories; Name is the last path
                    // segment, including the extension for files.
                    fileItemTitle = (fileObject as FileSystemInfo).Name;
                }
            }
            else
            {
                // Without a FileObject the title is the file name of FilePath with its extension,
                // e.g. "C:\a\b.ppt" gives "b.ppt".
                FileInfo f1 = new FileInfo(fileItem.FilePath);
                if (f1 != null)
                {
                    fileItemTitle = f1.Name;
                }
            }
            return fileItemTitle;
        }
        /*调整文件条目标题名称，转换特殊字符*/
        public static string FileTitleConvert(string originalFileName)
        {
            try
            {
                String newFileName = string.Empty;
                newFileName = originalFileName.Replace(';', '；');
                return newFileName;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("FileTitleConvert Error[{0}]", ex.Message);
                return originalFileName;
            }
        }
    }
}
