/*
 * Adds per-user locations to Book: a writable folder under the install path, named by the book's
 * IndexInfo.Code, whose media and page XAML can stand in for the book's own files. Every public
 * method creates that folder as a side effect, so even lookups touch the disk.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Model
{
    public static class BookExtension
    {
        private const string MEDIA = "media";

        public static string GetUserBookDir(this Book book)
        {
            string bookUserPath = Path.Combine(DirectoryStructure.InstallPath, "resources", "userbook", book.IndexInfo.Code);
            if (!Directory.Exists(bookUserPath))
            {
                Directory.CreateDirectory(bookUserPath);
            }
            return bookUserPath;
        }

        /// <summary>
        /// An out-of-range index yields an empty path, and File.Exists on an empty path returns
        /// false.
        /// </summary>
        public static bool IsUserPageXamlExist(this Book book, int pageIndex)
        {
            return File.Exists(GetUserPageXaml(book, GetUserBookDir(book), pageIndex));
        }

        public static string GetUserPageXaml(this Book book, int pageIndex)
        {
            return GetUserPageXaml(book, GetUserBookDir(book), pageIndex);
        }

        /// <summary>
        /// 获取选择资源路径，先获取课用户课本的资源路径，若无，获取课本的资源路径。
        /// </summary>
        /// <param name="book"></param>
        /// <param name="mediaFile"></param>
        /// <returns></returns>
        public static string GetMediaFilePath(this Book book, string mediaFile)
        {
            // The user copy wins. Otherwise the book's own media folder is tried, and if neither
            // file exists the result is empty.
            string userMediaDir = book.GetUserBookDir();

            string userMediaFile = System.IO.Path.Combine(userMediaDir, MEDIA, mediaFile);
            if (!System.IO.File.Exists(userMediaFile))
            {
                userMediaFile = System.IO.Path.Combine(book.FilePath, MEDIA, mediaFile);
            }

            if (System.IO.File.Exists(userMediaFile))
            {
                return userMediaFile;
            }

            return System.String.Empty;
        }

        public static string GetMediaFolder(this Book book)
        {
            string userMediaDir = book.GetUserBookDir();

            string mediaFolder = System.IO.Path.Combine(userMediaDir, MEDIA);
            if (!System.IO.Directory.Exists(mediaFolder))
            {
                System.IO.Directory.CreateDirectory(mediaFolder);
            }
            return mediaFolder;
        }

        /// <summary>
        /// 获取用户page path
        /// </summary>
        /// <param name="book"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public static string GetUserPagePath(this Book book, int pageIndex)
        {
            // Unlike the XAML lookup, there is no range check here, so an index outside
            // 0..PageCount-1 throws from the array access.
            return Path.Combine(book.GetUserBookDir(), book.Pages[pageIndex].Code);
        }

        #region 内部辅助方法
        /// <summary>
        /// Shared by both public XAML lookups. PageCount fills the page cache if needed, so unlike
        /// Book.GetPageXaml this works before any ReloadPage call. Example: user folder D and code
        /// P01 give D\P01\P01.xaml.
        /// </summary>
        private static string GetUserPageXaml(this Book book, string otherPath, int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= book.PageCount)
            {
                return System.String.Empty;
            }
            if (book.Pages[pageIndex] == null)
            {
                return System.String.Empty;
            }
            return Path.Combine(otherPath, book.Pages[pageIndex].Code, book.Pages[pageIndex].Code + ".xaml");
        }
        #endregion
    }
}
