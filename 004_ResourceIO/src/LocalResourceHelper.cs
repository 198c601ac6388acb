/*
 * Keeps a local store of teaching resources and e-books in order: a SQLite index database, one
 * proxy per resource category, and folders under a root path. A book catalogue comes from the
 * "bbt20_bookstructure" tree, topped up with books that have their own .tree files. Callers use it
 * to build the grade/subject/volume/publisher directories of installed items, to query and filter
 * them, to import them from another LocalResourceHelper, and to delete them. Proxies and the two
 * built libraries are cached in fields, so results depend on which method ran first on an
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.IO;
using System.Data.SQLite;

using Model;
using Utils;
using System.Text.RegularExpressions;
namespace ResourceIO
{
    /// <summary>
    /// Works out resource folders from a root path and category. It uses the proxies it caches to
    /// read and write index records and JSON resource trees.
    /// </summary>
    public class LocalResourceHelper
    {
        /// <summary>
        /// Index database that every proxy built here receives; resource queries also run directly
        /// against it.
        /// </summary>
        private IDBAccess dbConnection;
        /// <summary>
        /// Proxy cache keyed by ResourceCategory and shared by GetResourceProxy and
        /// GetEBookTreeResourceProxy; entries are never replaced once added.
        /// </summary>
        private Hashtable htLocalResourceIO = new Hashtable();
        /// <summary>
        /// Cached result of GetInstalledEBookLibInfo; GetEBookRes also overwrites it with the
        /// library it builds from zip packages.
        /// </summary>
        private BookLibraryInfo ebookLibraryInfo;
        /// <summary>
        /// Cached result of GetInstalledResourcesLibInfo, built once from the database and kept
        /// separate from the e-book library.
        /// </summary>
        private BookLibraryInfo resBookLibraryInfo;
        /// <summary>
        /// Root folder from which "ebook", "userbook", "local", category folders and the default
        /// database file are resolved.
        /// </summary>
        private string resourcePath;

        /// <summary>
        /// A null dbConnection makes the helper open its own "localresources.dat" inside
        /// localResPath, so passing a shared connection lets several helpers use one database.
        /// </summary>
        public LocalResourceHelper(IDBAccess dbConnection, string localResPath)
        {
            resourcePath = localResPath;
            if (dbConnection == null)
            {
                this.dbConnection = new DBAccess(Path.Combine(localResPath, "localresources.dat"), "");
            }
            else
            {
                this.dbConnection = dbConnection;
            }
        }

        /// <summary>
        /// Every category except EBook gets a proxy with an empty location here, and the same
        /// object is returned on later calls for that category.
        /// </summary>
        public LocalResourceProxy GetResourceProxy(ResourceCategory category = ResourceCategory.EBook)
        {
            // Proxies are kept one per category and built on first use, so the location passed by
            // whichever getter runs first for a category stays fixed. If
            // GetResourceProxy(EBook) ran before GetEBookTreeResourceProxy, that proxy would
            // keep an empty location.
            if (!htLocalResourceIO.ContainsKey(category))
                htLocalResourceIO[category] = new LocalResourceProxy(category, "", dbConnection);

            return (LocalResourceProxy)htLocalResourceIO[category];
        }

        /// <summary>
        /// Only has an effect on first use of a category: it then fixes the proxy's location to
        /// resourcePath\ebook. If the category is already cached, the existing proxy is returned
        /// with whatever location it was built with.
        /// </summary>
        public LocalResourceProxy GetEBookTreeResourceProxy(ResourceCategory category = ResourceCategory.EBook)
        {
            string resLocation = Path.Combine(resourcePath, "ebook");
            if (!htLocalResourceIO.ContainsKey(category))
                htLocalResourceIO[category] = new LocalResourceProxy(category, resLocation, dbConnection);

            return (LocalResourceProxy)htLocalResourceIO[category];
        }
        /// <summary>
        /// 获取已安装的资源列表
        /// </summary>
        /// <returns></returns>
        public BookLibraryInfo GetInstalledEBookLibInfo()
        {
            // Once built, the library is returned as is; folders added or removed on disk
            // afterwards are not seen until the field is replaced.
            if (ebookLibraryInfo != null)
            {
                return ebookLibraryInfo;
            }
            // A missing root aborts with an exception; a missing "ebook" subfolder makes
            // Directory.GetDirectories throw instead.
            if (!Directory.Exists(resourcePath))
                throw new DirectoryNotFoundException(resourcePath);

            //从图书树中获取所有书本信息
            BookLibraryInfo bookLib = GetFullBookLibrary();

            // The new library is stored in the field before it is filled, so the cache holds the
            // partly built object while the loop runs.
            this.ebookLibraryInfo = new BookLibraryInfo();
            string resourcesPath = Path.Combine(this.resourcePath, "ebook");
            // Each top-level folder name is matched against book codes. A folder "MATH01" is kept
            // only if the catalogue has a book whose Code equals "MATH01" exactly; other folders
            // are ignored without logging.
            string[] paths = Directory.GetDirectories(resourcesPath, "*.*", SearchOption.TopDirectoryOnly);
            foreach (string dir in paths)
            {
                string boolFolderName = (new DirectoryInfo(dir)).Name;

                BookIndex book = bookLib.Books.Find(item => item.Code == boolFolderName);
                if (book != null)
                {
                    // A null result means the book's grade, subject, volume or publisher is
                    // missing from the catalogue, so the book is only logged. Any of those entries
                    // copied before the gap stays in the target library.
                    BookDirectoryPublisher publisher = CheckAddBookDirectory(bookLib, ebookLibraryInfo, book);
                    if (publisher == null)
                    {
                        LogUtil.Log.Error("检查电子书目录信息失败：" + book.Code);
                    }
                }
            }
            return ebookLibraryInfo;
        }

        /// <summary>
        /// 电子书转化成资源包后，从别的存储地点获取
        /// </summary>
        /// <returns></returns>
        public BookLibraryInfo GetEBookRes()
        {
            // Rebuilds the library every call from zip packages instead of folders, and the result
            // replaces the cache used by GetInstalledEBookLibInfo and QueryEBookList.
            if (!Directory.Exists(resourcePath))
                throw new DirectoryNotFoundException(resourcePath);

            //从图书树中获取所有书本信息
            BookLibraryInfo bookLib = GetFullBookLibrary();

            this.ebookLibraryInfo = new BookLibraryInfo();
            string resourcesPath = Path.Combine(this.resourcePath, "userbook");
            string[] paths = Directory.GetFiles(resourcesPath, "*.zip", SearchOption.TopDirectoryOnly);
            foreach (string _path in paths)
            {
                // The package file name without ".zip" is the book code, e.g.
                // "userbook\MATH01.zip" gives "MATH01".
                string fileCode = Path.GetFileNameWithoutExtension(_path);

                BookIndex book = bookLib.Books.Find(item => item.Code == fileCode);
                if (book != null)
                {
                    BookDirectoryPublisher publisher = CheckAddBookDirectory(bookLib, ebookLibraryInfo, book);
                    if (publisher == null)
                    {
                        LogUtil.Log.Error("检查电子书目录信息失败：" + book.Code);
                    }
                }
            }
            return ebookLibraryInfo;
        }
        public BookLibraryInfo GetInstalledResourcesLibInfo()
        {
            // Served from its own cache, so calling GetEBookRes or GetInstalledEBookLibInfo never
            // changes what this method returns.
            if (resBookLibraryInfo != null)
            {
                return resBookLibraryInfo;
            }

            //从资源树中获取所有信息
            BookLibraryInfo bookLib = GetFullBookLibrary();

            this.resBookLibraryInfo = new BookLibraryInfo();

            // Grouping by Book gives each book code at most once among the EBook-category records;
            // the enum is written as its integer value to match the stored column.
            string sql = string.Format("Select Book From Resources Where [Category]='{0}' Group By Book", (int)ResourceCategory.EBook);
            SQLiteDataReader reader = dbConnection.QuerySql(sql);
            while (reader.Read())
            {
                string bookCode = reader["Book"].ToString();

                // Book codes in the database with no matching catalogue entry are skipped
                // silently.
                BookIndex book = bookLib.Books.Find(item => item.Code == bookCode);
                if (book != null)
                {
                    BookDirectoryPublisher publisher = CheckAddBookDirectory(bookLib, resBookLibraryInfo, book);
                    if (publisher != null)
                    {
                        // CheckAddBookDirectory has already added the code when it returns a
                        // publisher, so this check finds it present.
                        if (!publisher.Books.Contains(book.Code))
                            publisher.Books.Add(book.Code);
                    }
                    else
                    {
                        LogUtil.Log.Error("检查电子书目录信息失败：" + book.Code);
                    }
                }
            }
            return resBookLibraryInfo;
        }

        /// <summary>
        /// The WHERE clause comes from LocalResourceDb for the given conditions and category; rows
        /// are mapped in reader order.
        /// </summary>
        public List<ResourceIndex> QueryResourceList(Dictionary<string, string[]> queryConditions, ResourceCategory category)
        {
            string sql = LocalResourceDb.GetResourceQueryStringEx(queryConditions, category);

            SQLiteDataReader reader = dbConnection.QuerySql(sql);

            List<ResourceIndex> resourceList = new List<ResourceIndex>();
            while (reader.Read())
            {
                ResourceIndex indexInfo = DatReaderToIndex(reader);
                // Category is not read from the row: each returned index takes the category that
                // was asked for, which later picks the folder and proxy used for it.
                indexInfo.Category = category;
                resourceList.Add(indexInfo);
            }
            return resourceList;
        }

        /// <summary>
        /// Filters the cached installed library in memory. Different keys combine with AND, the
        /// values under one key with OR, and an absent key applies no filter. Example:
        /// {"Grade":["1","2"],"Subject":["math"]} keeps books whose Grade is "1" or "2" and whose
        /// Subject is "math".
        /// </summary>
        public List<BookIndex> QueryEBookList(Dictionary<string, string[]> queryConditions)
        {
            // Goes through the cache, so results reflect the library as it was when it was first
            // built or when GetEBookRes last replaced it.
            BookLibraryInfo bookLib = GetInstalledEBookLibInfo();

            IEnumerable<BookIndex> queryList = bookLib.Books.AsEnumerable<BookIndex>();

            if (queryConditions.ContainsKey("Grade"))
            {
                queryList = queryList.Where(book => queryConditions["Grade"].Contains(book.Grade));
            }

            if (queryConditions.ContainsKey("Subject"))
            {
                queryList = queryList.Where(book => queryConditions["Subject"].Contains(book.Subject));
            }

            // The key is spelled "Volumn", matching the model's property name; a "Volume" key
            // would be ignored.
            if (queryConditions.ContainsKey("Volumn"))
            {
                queryList = queryList.Where(book => queryConditions["Volumn"].Contains(book.Volumn));
            }

            if (queryConditions.ContainsKey("Publisher"))
            {
                queryList = queryList.Where(book => queryConditions["Publisher"].Contains(book.Publisher));
            }

            if (queryConditions.ContainsKey("Book"))
            {
                queryList = queryList.Where(book => queryConditions["Book"].Contains(book.Code));
            }

            // ToList runs the deferred Where chain once, here; the condition arrays are read at
            // this point, not when each Where was added.
            return queryList.ToList();
        }

        /// <summary>
        /// EBook-type entries are handled first, with their folders copied; every other type only
        /// gets its index record saved, with no files copied.
        /// </summary>
        public void ImportResourceFile(List<ResourceIndex> resourceList, LocalResourceHelper importFrom)
        {
            var ebookResouceList = resourceList.Where(item => item.ResourceType == ResourceType.EBook).ToList();
            foreach (ResourceIndex indexInfo in ebookResouceList)
            {
                // The source path is resolved by the other helper, so it follows that helper's
                // root and the entry's own Category.
                string resPath = importFrom.GetResourcePath(indexInfo);
                if (!Directory.Exists(resPath) && indexInfo.ResourceType != ResourceType.EBook)
                {
                    LogUtil.Log.Error(string.Format("导入资源失败, ID: {0}, Title: {1}，源文件不存在: {2}", indexInfo.ID, indexInfo.Title, resPath));
                    continue;
                }
                try
                {
                    // The destination is built from the same ResourceIndex under this helper's
                    // root, so source and destination share their relative layout.
                    string destPath = GetResourcePath(indexInfo);
                    if (!Directory.Exists(destPath))
                        Directory.CreateDirectory(destPath);
                    if (indexInfo.ResourceType == ResourceType.EBook)
                    {
                        CopyDirectory(resPath, destPath);
                    }
                    // Runs after the copy so the copied cards in the destination are renamed; the
                    // source package keeps its .card files.
                    RenameCard(destPath);
                    LocalResourceProxy resProxy = GetResourceProxy(indexInfo.Category);
                    // The index record is saved only after the files were copied and renamed; an
                    // exception earlier in the try skips the save and the loop moves to the next
                    // entry.
                    resProxy.SaveResourceIndexInfo(indexInfo.ID, indexInfo);
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(string.Format("导入资源失败, ID: {0}, Title: {1}", indexInfo.ID, indexInfo.Title), ex);
                    continue;
                }
            }

            {
                // Non-EBook entries need no files here, so an entry fails only if the proxy save
                // throws.
                var resouceList = resourceList.Where(item => !(item.ResourceType == ResourceType.EBook)).ToList();
                foreach (ResourceIndex indexInfo in resouceList)
                {
                    try
                    {
                        LocalResourceProxy resProxy = GetResourceProxy(indexInfo.Category);
                        resProxy.SaveResourceIndexInfo(indexInfo.ID, indexInfo);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log.Error(string.Format("导入资源失败, ID: {0}, Title: {1}", indexInfo.ID, indexInfo.Title), ex);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Looks only one level deep: files directly inside each immediate subfolder of
        /// packagePath. Files at the top of packagePath itself and in deeper folders are not
        /// touched.
        /// </summary>
        private void RenameCard(string packagePath)
        {
            if (!Directory.Exists(packagePath))
                return;
            string[] paths = Directory.GetDirectories(packagePath);
            foreach (string path in paths)
            {
                try
                {
                    //将卡片的后缀又.card 改为 .scard
                    string[] cardPaths = Directory.GetFiles(path);
                    // The array is taken before any rename, so moving files does not change the
                    // set being iterated.
                    for (int i = 0, length = cardPaths.Length; i < length; i++)
                    {
                        if (Path.GetExtension(cardPaths[i]).ToLower().Equals(".card"))
                        {
                            //修改为 .scard
                            string fileName = Path.GetFileName(cardPaths[i]);
                            StringBuilder newname = new StringBuilder();
                            // Keeps everything before the last ".card", e.g. "page1.card" becomes
                            // "page1.scard" in the same folder.
                            newname.Append(fileName.Substring(0, fileName.LastIndexOf(".card")));
                            newname.Append(".scard");
                            string directoryName = Path.GetDirectoryName(cardPaths[i]);
                            string newPath = Path.Combine(directoryName, newname.ToString());
                            // File.Move throws if the target name already exists; the catch below
                            // then ends the work for this subfolder, and its remaining files are
                            // not renamed.
                            File.Move(cardPaths[i], newPath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(string.Format("将卡片的后缀又.card 改为 .scard Error[{0}].", ex.Message));
                }
            }
        }

        /// <summary>
        /// Each book is copied as a whole folder, and its JSON resource tree is taken from the
        /// source helper's EBook proxy. The installed "Ebooks" list is updated once at the end, and
        /// only with the books whose import succeeded.
        /// </summary>
        public void ImportEBookFile(List<BookIndex> bookList, LocalResourceHelper importFrom)
        {
            List<string> addedBooks = new List<string>();

            foreach (BookIndex book in bookList)
            {
                // Both paths come from GetBookPath, i.e. root\ebook\<code>, on each helper's own
                // root.
                string resPath = importFrom.GetBookPath(book.Code);
                if (!Directory.Exists(resPath))
                {
                    LogUtil.Log.Error(string.Format("导入电子书资源失败, ID: {0}, Title: {1}，源文件不存在: {2}", book.ID, book.Title, resPath));
                    continue;
                }
                try
                {
                    string destPath = GetBookPath(book.Code);
                    if (!Directory.Exists(destPath))
                        Directory.CreateDirectory(destPath);

                    CopyDirectory(resPath, destPath);

                    // The tree is saved through the proxy for the book's own category, while it is
                    // read from the source's EBook proxy.
                    LocalResourceProxy resProxy = GetResourceProxy(book.Category);
                    string jsonBookIndex = importFrom.GetResourceProxy(ResourceCategory.EBook).GetResourceTree(book.Code);
                    resProxy.SaveResourceTree(book.Code, jsonBookIndex);

                    // Added only after the copy and tree save succeed, so failed books never reach
                    // the list update.
                    addedBooks.Add(book.Code);
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(string.Format("导入资源失败, ID: {0}, Title: {1}", book.ID, book.Title), ex);
                    continue;
                }
            }
            // Called even when nothing succeeded; with an empty list UpdateEBookListTree adds
            // nothing but still reads and rewrites the stored list.
            UpdateEBookListTree(addedBooks, null);
        }

        /// <summary>
        /// Deletes in two passes over one query result. First the index records of non-EBook
        /// resources are removed; then, for EBook resources, the folder is deleted and afterwards
        /// the index record. A failure on one item is logged and the rest continue.
        /// </summary>
        public void DeleteResources(Dictionary<string, string[]> queryConditions, ResourceCategory category)
        {
            List<ResourceIndex> resList = QueryResourceList(queryConditions, category);
            LocalResourceProxy resProxy = GetResourceProxy(category);

            //如果是卡片或课件，先删除数据库中的索引，然后删除本地文件夹
            foreach (ResourceIndex indexinfo in resList)
            {
                try
                {
                    // A null ResourceFile becomes an empty string before the proxy sees it. This
                    // runs for every item, EBook ones included, because both loops share the same
                    // objects.
                    if (string.IsNullOrEmpty(indexinfo.ResourceFile))
                    {
                        indexinfo.ResourceFile = string.Empty;
                    }
                    if (indexinfo.ResourceType != ResourceType.EBook)
                    {
                        resProxy.DeleteResource(indexinfo);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(string.Format("删除资源失败, ID: {0}, Title: {1}", indexinfo.ID, indexinfo.Title), ex);
                    continue;
                }
            }

            foreach (var item in resList)
            {
                try
                {
                    if (item.ResourceType == ResourceType.EBook)
                    {
                        // The folder is located from the index's category, book, unit, course and
                        // package. It is deleted before the record, so a delete that throws keeps
                        // the record.
                        string dir = GetResourcePath(item);
                        if (Directory.Exists(dir))
                            CommonFunction.DeleteDir(dir);
                        resProxy.DeleteResource(item);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(string.Format("删除资源失败, ID: {0}, Title: {1}", item.ID, item.Title), ex);
                    continue;
                }
            }
        }

        public void DeleteEBook(Dictionary<string, string[]> queryConditions)
        {
            // Works from the cached installed library, not from a fresh disk scan, so the
            // conditions are matched as in QueryEBookList.
            List<BookIndex> bookList = QueryEBookList(queryConditions);
            List<string> deleteBooks = new List<string>();
            LocalResourceProxy resProxy = GetResourceProxy();
            foreach (var item in bookList)
            {
                string path = GetBookPath(item.Code);
                try
                {
                    // The code is recorded before the folder delete, so a book whose delete throws
                    // is still dropped from the stored "Ebooks" list.
                    deleteBooks.Add(item.Code);
                    CommonFunction.DeleteDir(path);
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(string.Format("删除电子书资源失败, ID: {0}, Title: {1}", item.ID, item.Title), ex);
                    continue;
                }
            }
            // Only removals are passed; the stored list is rewritten in one call after all folders
            // were handled.
            UpdateEBookListTree(null, deleteBooks);
        }

        public string GetBookPath(string bookCode)
        {
            // E.g. code "MATH01" gives root\ebook\MATH01; this is also the folder layout that
            // GetInstalledEBookLibInfo scans.
            return Path.Combine(resourcePath, "ebook", bookCode);
        }

        /// <summary>
        /// The result ends in a backslash and uses backslash separators. EBook maps to the "local"
        /// folder, e.g. root\local\MATH01\; other categories use the name from
        /// ResourcePath.GetCategoryName.
        /// </summary>
        public string GetResourceBookPath(ResourceCategory category, string bookCode)
        {
            if (category == ResourceCategory.EBook)
            {
                return Path.Combine(resourcePath, string.Format(@"{0}\{1}\", "local", bookCode));
            }
            else
            {
                return Path.Combine(resourcePath, string.Format(@"{0}\{1}\", ResourcePath.GetCategoryName(category), bookCode));
            }
        }

        /// <summary>
        /// Appends each non-empty part as its own folder, in a fixed order. Example: Unit "U1",
        /// Course "C2", PackageCode "P3", Code "X" on a non-EBook resource gives
        /// root\&lt;category&gt;\&lt;book&gt;\U1\C2\P3\X\; an EBook resource stops at P3\, because
        /// its Code is left out.
        /// </summary>
        public string GetResourcePath(ResourceIndex resourceIndex)
        {
            string path = GetResourceBookPath(resourceIndex.Category, resourceIndex.Book.Code);

            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(resourceIndex.Unit))
                sb.Append(resourceIndex.Unit).Append("\\");
            if (!string.IsNullOrEmpty(resourceIndex.Course))
                sb.Append(resourceIndex.Course).Append("\\");
            if (!string.IsNullOrEmpty(resourceIndex.PackageCode))
                sb.Append(resourceIndex.PackageCode).Append("\\");
            if (resourceIndex.ResourceType != ResourceType.EBook && !string.IsNullOrEmpty(resourceIndex.Code))
                sb.Append(resourceIndex.Code).Append("\\");

            return Path.Combine(path, sb.ToString());
        }

        #region #Private methods

        /// <summary>
        /// Makes sure the target library has the book's grade, subject, volume and publisher,
        /// copying each from the source library by ID. It then adds the book and hangs its code
        /// under grade &gt; subject &gt; volume &gt; publisher in the target's directory tree. It
        /// returns null as soon as any of the four is missing from the source, and the book itself
        /// is not added then.
        /// </summary>
        private BookDirectoryPublisher CheckAddBookDirectory(BookLibraryInfo sourceLibrary, BookLibraryInfo targetLibrary, BookIndex bookIndex)
        {
            Grade grade = targetLibrary.Grades.Find(item => item.ID == bookIndex.Grade);

            if (grade == null)
            {
                grade = sourceLibrary.Grades.Find(item => item.ID == bookIndex.Grade);
                if (grade == null)
                    return null;

                // The source object is added as is, so the source and target libraries hold the
                // same Grade instance; the same holds for the subject, volume and publisher added
                // below.
                targetLibrary.Grades.Add(grade);
            }

            Subject subject = targetLibrary.Subjects.Find(item => item.ID == bookIndex.Subject);

            if (subject == null)
            {
                subject = sourceLibrary.Subjects.Find(item => item.ID == bookIndex.Subject);
                if (subject == null)
                    return null;

                targetLibrary.Subjects.Add(subject);
            }

            Volumn volumn = targetLibrary.Volumns.Find(item => item.ID == bookIndex.Volumn);

            if (volumn == null)
            {
                volumn = sourceLibrary.Volumns.Find(item => item.ID == bookIndex.Volumn);
                if (volumn == null)
                    return null;

                targetLibrary.Volumns.Add(volumn);
            }

            Publisher publisher = targetLibrary.Publishers.Find(item => item.ID == bookIndex.Publisher);

            if (publisher == null)
            {
                publisher = sourceLibrary.Publishers.Find(item => item.ID == bookIndex.Publisher);
                if (publisher == null)
                    return null;

                targetLibrary.Publishers.Add(publisher);
            }

            // Books are matched by ID here but by Code in the directory tree below, so a second
            // book with the same code and a new ID is added to Books while its code appears once.
            BookIndex book = targetLibrary.Books.Find(item => item.ID == bookIndex.ID);

            if (book == null)
            {
                targetLibrary.Books.Add(bookIndex);
            }

            // Directory nodes are created as needed, level by level, with only their ID set, so
            // reaching one book creates at most one node per level.
            BookDirectoryGrade bdGrade = targetLibrary.BookDirectory.Find(item => item.ID == bookIndex.Grade);
            if (bdGrade == null)
            {
                bdGrade = new BookDirectoryGrade();
                bdGrade.ID = bookIndex.Grade;
                targetLibrary.BookDirectory.Add(bdGrade);
            }

            BookDirectorySubject bdSubject = bdGrade.Subjects.Find(item => item.ID == bookIndex.Subject);
            if (bdSubject == null)
            {
                bdSubject = new BookDirectorySubject();
                bdSubject.ID = bookIndex.Subject;
                bdGrade.Subjects.Add(bdSubject);
            }

            BookDirectoryVolumn bdVolumn = bdSubject.Volumns.Find(item => item.ID == bookIndex.Volumn);
            if (bdVolumn == null)
            {
                bdVolumn = new BookDirectoryVolumn();
                bdVolumn.ID = bookIndex.Volumn;
                bdSubject.Volumns.Add(bdVolumn);
            }

            BookDirectoryPublisher bdPublisher = bdVolumn.Publishers.Find(item => item.ID == bookIndex.Publisher);
            if (bdPublisher == null)
            {
                bdPublisher = new BookDirectoryPublisher();
                bdPublisher.ID = bookIndex.Publisher;
                bdVolumn.Publishers.Add(bdPublisher);
            }

            if (!bdPublisher.Books.Contains(bookIndex.Code))//图书中目录中包含了存放该书的书架，该代码防止次出现重复的书架
            {
                bdPublisher.Books.Add(bookIndex.Code);
            }

            return bdPublisher;
        }

        /// <summary>
        /// Reads the JSON list stored under the "Ebooks" tree of the default EBook proxy, adds and
        /// removes codes, and saves it back. Either list may be null. If nothing is stored, nothing
        /// is created, and the change is lost apart from an info log.
        /// </summary>
        private void UpdateEBookListTree(List<string> toAdd, List<string> toRemove)
        {
            LocalResourceProxy resProxy = GetResourceProxy();

            string ebookListJson = resProxy.GetResourceTree("Ebooks");
            if (string.IsNullOrEmpty(ebookListJson))
            {
                LogUtil.Log.Info("从数据库获取已安装电子书列表为空");
                return;
            }
            try
            {
                EBooks book = SerializeUtil.DeserializeFromJSON<EBooks>(ebookListJson);

                //Add books
                if (toAdd != null && toAdd.Count > 0)
                {
                    foreach (var item in toAdd)
                    {
                        // Codes already present are not added again, so importing a book twice
                        // leaves one entry.
                        if (!book.Books.Contains(item))
                        {
                            book.Books.Add(item);
                        }
                    }
                }
                //Delete books
                if (toRemove != null && toRemove.Count > 0)
                {
                    // Walks backwards so that RemoveAt does not shift the indexes still to be
                    // visited; a forward loop would skip the entry after each removal.
                    for (int i = book.Books.Count - 1; i > -1; i--)
                    {
                        string bookId = book.Books[i];
                        if (toRemove.Contains(bookId))
                        {
                            book.Books.RemoveAt(i);
                        }
                    }
                }
                string objs = SerializeUtil.SerializeToJSON(book);
                resProxy.SaveResourceTree("Ebooks", objs);
            }
            catch (Exception ex)
            {
                // Deserializing, changing and saving share this one try, so any failure leaves the
                // stored list as it was and is only logged.
                LogUtil.Log.Error("反序列化电子书列表 JSON 失败!", ex);
            }
        }

        /// <summary>
        /// Called fresh by each library builder. It returns null if the JSON cannot be read;
        /// otherwise the returned catalogue also contains books that have their own .tree file but
        /// are missing from the structure tree.
        /// </summary>
        private BookLibraryInfo GetFullBookLibrary()
        {
            // This is the first point where the EBook proxy may be created with the
            // resourcePath\ebook location; the "bbt20_bookstructure" tree is read through it.
            LocalResourceProxy resProxy = GetEBookTreeResourceProxy(ResourceCategory.EBook);
            string bookLibJson = resProxy.GetResourceTree("bbt20_bookstructure");
            try
            {
                BookLibraryInfo bookLib = SerializeUtil.DeserializeFromJSON<BookLibraryInfo>(bookLibJson);
                // The lookup runs before returning, so any book it finds is part of the catalogue
                // that callers match against.
                CheckBookLibrary(GetEbookCodes(), ref bookLib);
                return bookLib;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(string.Format("本地数据库资源树反序列化异常错误，json数据为：{0}", bookLibJson), ex);
                return null;
            }
        }

        /// <summary>
        /// Every path first fetches the EBook tree proxy. Only EBook gets a manager with no remote
        /// proxy; any other category needs its cached proxy to be a RemotalResourceProxy.
        /// </summary>
        private BookLibraryManager GetBookLibManager(ResourceCategory category)
        {
            BookLibraryManager bookLibManager = null;
            string strCategory = ResourcePath.GetCategoryName(category);
            IResourceIO resIO = null;

            LocalResourceProxy localResProxy = GetEBookTreeResourceProxy(ResourceCategory.EBook);
            if (category != ResourceCategory.EBook)
            {
                resIO = GetResourceProxy(category);
                if (!(resIO is RemotalResourceProxy))
                    throw new ArgumentException("Invalid category: " + strCategory);
                // Any category other than EBook must resolve to a RemotalResourceProxy, else
                // ArgumentException.
                bookLibManager = new BookLibraryManager(localResProxy, (RemotalResourceProxy)resIO, false);
            }
            else
            {
                bookLibManager = new BookLibraryManager(localResProxy, null, false);
            }
            return bookLibManager;
        }

        /// <summary>
        /// Books the manager cannot load are logged one by one, and the next code is tried; bookLib
        /// is changed in place.
        /// </summary>
        private void CheckBookLibrary(List<string> books, ref BookLibraryInfo bookLib)
        {
            try
            {
                if (books != null && bookLib != null)
                {
                    foreach (string code in books)
                    {
                        if (!ExistsBook(code, bookLib))
                        {
                            try
                            {
                                // A new manager is built for each missing code, each with the same
                                // EBook tree proxy.
                                Book book = GetBookLibManager(ResourceCategory.EBook).GetBookInfo(code, false, false);
                                bookLib.Books.Add(book.IndexInfo);
                            }
                            catch (Exception ex)
                            {
                                LogUtil.Log.Error("CheckBookLibrary GetBookInfo Error.", ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("CheckBookLibrary Error.", ex);
            }
        }

        /// <summary>
        /// Collects book codes from the "resourcetree" folder under the EBook proxy's location. A
        /// missing folder gives an empty list; an error while listing gives the codes gathered so
        /// far.
        /// </summary>
        private List<string> GetEbookCodes()
        {
            List<string> codelist = new List<string>();
            try
            {
                string resourcetreePath = Path.Combine(GetEBookTreeResourceProxy(ResourceCategory.EBook).ResourceLocation, "resourcetree");
                if (Directory.Exists(resourcetreePath))
                {
                    DirectoryInfo di = new DirectoryInfo(resourcetreePath);
                    FileInfo[] infos = di.GetFiles();
                    foreach (FileInfo _info in infos)
                    {
                        // The extension check ignores case, but the structure file is excluded
                        // only when its name is exactly "bbt20_bookstructure.tree".
                        if (_info.Extension.ToLower().Equals(".tree") && !_info.Name.Equals("bbt20_bookstructure.tree"))
                        {
                            // Names are lowercased before ".tree" is removed, e.g. "Math01.tree"
                            // gives "math01".
                            string _code = _info.Name.ToLower().Replace(".tree", "");
                            codelist.Add(_code);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("GetEbookCodes Error.", ex);
            }
            return codelist;
        }

        /// <summary>
        /// Starts as true, so an empty code, a null library or an exception all count as "exists",
        /// and CheckBookLibrary does not try to fetch such a book.
        /// </summary>
        private bool ExistsBook(string bookCode, BookLibraryInfo bookLib)
        {
            bool result = true;
            try
            {
                if (!string.IsNullOrEmpty(bookCode) && bookLib != null)
                {
                    // Code matching is ordinal and case-sensitive, the same as in the other
                    // lookups in this class.
                    BookIndex index = bookLib.Books.Find(item => item.Code == bookCode);
                    if (index != null)
                        result = true;
                    else
                        result = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("ExistsBook(string bookCode) Error.", ex);
            }
            return result;
        }

        /// <summary>
        /// Maps one row by column name; the reader must be positioned on a row and include every
        /// column listed. A missing column or a non-numeric ResourceType or Usage throws.
        /// </summary>
        private ResourceIndex DatReaderToIndex(SQLiteDataReader dataReader)
        {
            ResourceIndex resIndex = new ResourceIndex();

            resIndex.ID = dataReader["ID"].ToString();
            resIndex.Code = dataReader["Code"].ToString();
            resIndex.PackageCode = dataReader["PackageCode"].ToString();
            resIndex.Version = dataReader["Version"].ToString();
            resIndex.CreateTime = dataReader["CreateTime"].ToString();
            resIndex.LastModified = dataReader["LastModified"].ToString();
            // ResourceType and Usage are stored as integers and cast straight to the enums,
            // without checking the range.
            resIndex.ResourceType = (ResourceType)Convert.ToInt32(dataReader["ResourceType"]);
            resIndex.Usage = (ResourceUsage)Convert.ToInt32(dataReader["Usage"]);
            resIndex.Title = dataReader["Title"].ToString();
            resIndex.Keywords = dataReader["Keywords"].ToString();
            resIndex.Author = dataReader["Author"].ToString();

            // The book's grade, subject, volume, publisher and code are written onto the index's
            // existing Book object rather than a new one.
            resIndex.Book.Grade = dataReader["Grade"].ToString();
            resIndex.Book.Subject = dataReader["Subject"].ToString();
            resIndex.Book.Volumn = dataReader["Volumn"].ToString();
            resIndex.Book.Publisher = dataReader["Publisher"].ToString();
            resIndex.Book.Code = dataReader["Book"].ToString();
            resIndex.Unit = dataReader["Unit"].ToString();
            resIndex.Course = dataReader["Course"].ToString();
            // An empty or NULL Size becomes 0; any other value must convert to an Int32.
            resIndex.Size = string.IsNullOrEmpty(dataReader["Size"].ToString()) ? 0 : Convert.ToInt32(dataReader["Size"]);
            resIndex.Description = dataReader["Description"].ToString();

            return resIndex;
        }

        /// <summary>
        /// Copies Src into Dst recursively, overwriting files that already exist. A file that fails
        /// to copy is logged and skipped, while a failure to list a folder propagates to the
        /// caller. Dst must not be empty.
        /// </summary>
        private static void CopyDirectory(string Src, string Dst)
        {
            // The trailing separator lets the child paths below be built by plain string
            // concatenation.
            if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
                Dst += Path.DirectorySeparatorChar;
            if (!Directory.Exists(Dst)) Directory.CreateDirectory(Dst);
            String[] Files = Directory.GetFileSystemEntries(Src);
            foreach (string Element in Files)
            {
                // 子目录 
                if (Directory.Exists(Element))
                    CopyDirectory(Element, Dst + Path.GetFileName(Element));
                // 文件  
                else
                {
                    try
                    {
                        File.Copy(Element, Dst + Path.GetFileName(Element), true);
                    }
                    catch (Exception exception)
                    {
                        LogUtil.Log.Error(exception);
                    }
                }

            }
        }

        #endregion
    }
}
