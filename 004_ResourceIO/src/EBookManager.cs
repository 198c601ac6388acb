/*
 * Maps a book code to the folder resourcePath\code and turns that folder's <code>.xml into a Book.
 * FilePath, category and thumbnail are set here after reading. A packed <code>.book in the folder
 * sends the lookup through CreateMountEbookPath, which may mount it with DokanLib. Otherwise the
 * XML is read from the folder directly. GetEBookPath is the one place that builds the folder path,
 * so lookups and the save routine share one layout.
 */
using System;
using System.IO;
using Model;
using Utils;

namespace ResourceIO
{
    /// <summary>
    /// 课本书籍服务接口，解析获取和管理指定课本资源包
    /// </summary>
    public class EBookManager
    {
        /// <summary>
        /// 本地资源地址，不带最后的₋斜线
        /// </summary>
        private string resourcePath;

        /// <summary>
        /// 初始化课本书籍服务。
        /// </summary>
        /// <param name="localEBookPath">课本资源目录地址，主目录(不带最后的₋斜线)</param>
        public EBookManager(string localEBookPath)
        {
            resourcePath = localEBookPath;
        }

        /// <summary>
        /// 获取电子课本信息
        /// </summary>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        public Book GetEBookInfo(string bookCode)
        {
            // Example: with root D:\res and code B01 this tests D:\res\B01\B01.book. If it exists,
            // the package route runs; otherwise D:\res\B01\B01.xml is read directly. Both routes
            // return null when the XML is missing.
            string bookPath = GetEBookPath(bookCode);
            string bookFilePath = Path.Combine(bookPath, bookCode + ".book");
            if (File.Exists(bookFilePath))
            {
                return GetEncryptedEBookInfo(bookCode);
            }
            return GetUnencryptedEBookInfo(bookCode);
        }

        /// <summary>
        /// Returns the .book package file when it exists, else the book folder itself.
        /// </summary>
        public string GetEBookOriginPath(string bookCode)
        {
            string bookPath = GetEBookPath(bookCode);
            string bookFilePath = Path.Combine(bookPath, bookCode + ".book");
            if (File.Exists(bookFilePath))
            {
                return bookFilePath;
            }
            return bookPath;
        }

        /// <summary>
        /// 获取已挂载的电子课本信息
        /// </summary>
        /// <param name="mountPath"></param>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        public Book GetEBookInfo(string mountPath, string bookCode)
        {
            // Reads <code>.xml from the given folder as it is, with no .book check and no
            // mounting.
            return GetUnencryptedEBookInfo(mountPath, bookCode);
        }
        /// <summary>
        /// 获取已加密电子课本信息
        /// </summary>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        private Book GetEncryptedEBookInfo(string bookCode)
        {
            //逻辑根据BookCode挂载.book文件
            string mounthedPath = CreateMountEbookPath(bookCode);
            //读取解析
            string xmlfile = Path.Combine(mounthedPath, bookCode + ".xml");
            // A folder without the XML yields null here with no log entry, unlike the unpacked
            // route.
            if (!File.Exists(xmlfile))
            {
                return null;
            }

            string xml = File.ReadAllText(xmlfile);
            Book bookinfo = (Book)SerializeUtil.DeserializeFromXML(typeof(Book), xml);
            // FilePath and Thumbnail point into the folder that was read (possibly the mount), not
            // at the .book file.
            bookinfo.FilePath = mounthedPath;
            bookinfo.IndexInfo.Category = ResourceCategory.EBook;
            bookinfo.IndexInfo.Thumbnail = Path.Combine(mounthedPath, bookCode + "_Thumbnail.jpg");
            return bookinfo;
        }

        /// <summary>
        /// An unpacked &lt;code&gt;.xml in the book folder takes precedence: that folder is
        /// returned and nothing is mounted. Only otherwise is &lt;code&gt;.book passed to
        /// MountFile. Just the MountToPath string is kept; this class holds no reference to the
        /// mounted item.
        /// </summary>
        public string CreateMountEbookPath(string bookCode)
        {
            string bookPath = GetEBookPath(bookCode);
            string xmlfile = Path.Combine(bookPath, bookCode + ".xml");
            if (File.Exists(xmlfile))
            {
                return bookPath;
            }
            string bookfile = Path.Combine(bookPath, bookCode + ".book");
            DokanLib.MountedResourceItem item = DokanLib.MountedResourceItem.MountFile(bookfile);
            string mounthedPath = item.MountToPath;
            return mounthedPath;
        }

        /// <summary>
        /// 获取没有被加密的电子课本信息
        /// </summary>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        private Book GetUnencryptedEBookInfo(string bookCode)
        {
            string bookPath = GetEBookPath(bookCode);
            return GetUnencryptedEBookInfo(bookPath, bookCode);
        }

        /// <summary>
        /// Shared reader behind both public routes. It logs and returns null when &lt;code&gt;.xml
        /// is absent; otherwise it deserializes the file and fills the fields below from bookPath.
        /// </summary>
        private Book GetUnencryptedEBookInfo(string bookPath, string bookCode)
        {
            string xmlfile = Path.Combine(bookPath, bookCode + ".xml");
            if (!File.Exists(xmlfile))
            {
                Utils.LogUtil.Log.ErrorFormat("{0} not found!", xmlfile);
                return null;
            }
            string xml = File.ReadAllText(xmlfile);
            Book bookinfo = (Book)SerializeUtil.DeserializeFromXML(typeof(Book), xml);
            bookinfo.FilePath = bookPath;
            // Category is forced to EBook whatever the XML says. The thumbnail path is built by
            // naming convention without checking that the file exists.
            bookinfo.IndexInfo.Category = ResourceCategory.EBook;
            bookinfo.IndexInfo.Thumbnail = Path.Combine(bookPath, bookCode + "_Thumbnail.jpg");
            return bookinfo;

        }


        /// <summary>
        /// Treats a book as present when its folder holds &lt;code&gt;_Thumbnail.jpg; the XML and
        /// .book files are not checked.
        /// </summary>
        private bool CheckEBookFileExist(string bookCode)
        {
            string bookPath = GetEBookPath(bookCode);
            if (Directory.Exists(bookPath))
            {
                string thumbnail = Path.Combine(bookPath, bookCode + "_Thumbnail.jpg");
                return File.Exists(thumbnail);
            }
            return false;
        }

        /// <summary>
        /// Writes the book as &lt;code&gt;.xml, using IndexInfo.Code for both folder and file name.
        /// A missing folder is created first, and an existing file is overwritten.
        /// </summary>
        private void SaveEBookInfo(Book bookInfo)
        {
            string bookPath = GetEBookPath(bookInfo.IndexInfo.Code);
            string xmlFile = Path.Combine(bookPath, bookInfo.IndexInfo.Code + ".xml");
            // An ID equal to Guid.Empty's text form is replaced by a new GUID before serializing;
            // any other ID, including null, is kept.
            if (bookInfo.ID == System.Guid.Empty.ToString())
            {
                bookInfo.ID = System.Guid.NewGuid().ToString();
            }
            string xml = SerializeUtil.SerializeToXML<Book>(bookInfo);
            if (!Directory.Exists(bookPath))
            {
                Directory.CreateDirectory(bookPath);
            }
            File.WriteAllText(xmlFile, xml);
        }

        private string GetEBookPath(string bookCode)
        {
            string bookPath = Path.Combine(resourcePath, bookCode);
            return bookPath;
        }
    }
}
