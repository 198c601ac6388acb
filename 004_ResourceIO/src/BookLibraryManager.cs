/*
 * Manages the textbook library tree and the structure record of each book, reading them from a
 * local store and, when a remote proxy is given, from the server. BookLibraryManager caches one
 * BookLibraryInfo. GetBookLibraryInfo fills it from the cached or local tree, then either fetches
 * the server tree synchronously or, once the update interval has passed, starts a
 * BookLibrarySyncTask thread. That task downloads the server tree and compares each book index
 * with the local copy by ID and version. It calls back into OnBookInfoAsyncCompletedHandler for
 * each book to refresh and into OnBookLibraryUpdatedHandler once at the end; these replace the
 * cache, reapply resource counts, save to the local store and raise the ResourceAccess events.
 * Resource counts roll up from book codes to publisher, volume, subject and grade nodes, and down
 * from units to courses within a single book.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Utils;
using Model;
using GatewayProxy;
using System.Threading;
using System.Collections.Concurrent;

namespace ResourceIO
{
    /// <summary>
    /// 只针对课本的资源管理器，课本包含课本资源文件与课本的教师用书资源文件。
    /// </summary>
    public class BookLibraryManager
    {
        //课本资源管理接口
        private LocalResourceProxy localEbookResProxy;
        /// <summary>
        /// May be null. GetBookLibraryInfo then takes the local-only path, and GetBookInfo and
        /// GetRemoteBookInfo stop before any remote lookup.
        /// </summary>
        private RemotalResourceProxy remoteResProxy;

        /// <summary>
        /// Cached library tree. Once it is non-null, GetBookLibraryInfo returns it without
        /// reloading. Only the first GetBookLibraryInfo call, OnBookLibraryUpdatedHandler and
        /// SaveBookLibraryInfo assign it.
        /// </summary>
        private Model.BookLibraryInfo bookLibraryInfo;

        /// <summary>
        /// When true, data fetched from the server is written to the local store, and the timed
        /// background refresh in GetBookLibraryInfo is allowed to start.
        /// </summary>
        private bool autoSyncWithServer;

        /// <summary>
        /// 资源访问模块，设置全局共享的同一个本地数据库访问客户端实例，在进程中作为单例模式使用。
        /// </summary>
        /// <param name="localEbookResourceIO">课本的本地数据库访问代理实例</param>
        /// <param name="remoteResourceIO">课本的远程数据库访问代理实例</param>
        /// <param name="autoSyncWithServer">是否将从远程服务器获取的数据同步到本地的标志</param>
        public BookLibraryManager(LocalResourceProxy localEbookResourceIO, RemotalResourceProxy remoteResourceIO, bool autoSyncWithServer)
        {
            this.localEbookResProxy = localEbookResourceIO;
            this.remoteResProxy = remoteResourceIO;
            this.autoSyncWithServer = autoSyncWithServer;
        }

        /// <summary>
        /// Static, so it is shared by every manager instance. GetBookLibraryInfo sets it after
        /// starting a background task, and OnBookLibraryUpdatedHandler clears it. The task calls
        /// that handler once whether or not its fetch succeeded, so a failed fetch does not block
        /// later refreshes.
        /// </summary>
        static bool runningBookLibSyncTask = false;

        /// <summary>
        /// Asynchronous调用服务端服务结束后的回调函数.用来在调用GetBookLibraryInfo()这种异步方法后用来获得回调结果
        /// </summary>
        /// <param name="bookLibraryInfo"></param>
        public void OnBookLibraryUpdatedHandler(Model.BookLibraryInfo bookLibraryInfo)
        {
            //只考虑服务器获取数据的情况，添加远程的资源统计
            if (bookLibraryInfo != null)
            {
                // The cache is replaced before the statistics call because
                // AddBookResourceStatistics works only on this field and returns early while it is
                // null.
                this.bookLibraryInfo = bookLibraryInfo;

                // Counts come from the remote proxy here, since this handler only runs for server
                // fetches.
                Dictionary<string, int> bookResStat = this.remoteResProxy.GetBooksResourceStatistics();
                AddBookResourceStatistics(bookResStat);

                //如果是首次获取数据则将数据保存到本地数据库
                if (autoSyncWithServer)
                {
                    LogUtil.Log.Info("从远程获取资源目录完成，准备同步到本地数据库");
                    string data = SerializeUtil.SerializeToJSON(bookLibraryInfo);
                    // Stored under the same key that GetLocalBookLibraryInfo reads from the local
                    // proxy, so the next start-up loads this tree without the server.
                    localEbookResProxy.SaveResourceTree("bbt20_bookstructure", data);
                }

                //从远程服务端获取完成资源树后，通知ResourceAccess实例发送消息通知课本资源管理界面--资源目录已构建完成
                if (ResourceAccess.OnBookLibraryUpdatedHandler != null)
                {
                    // The remote category is passed along so subscribers can tell which resource
                    // source produced the tree.
                    ResourceAccess.OnBookLibraryUpdatedHandler(bookLibraryInfo, this.remoteResProxy.Category);
                }
            }
            else
            {
                // A null argument means the server fetch failed or was empty. The previous cached
                // tree is kept and only its counts are refreshed from the server.
                this.AddBookResourceStatistics(this.remoteResProxy.GetBooksResourceStatistics());
            }

            //设置bookLibraryInfo同步任务停止
            runningBookLibSyncTask = false;
        }

        /// <summary>
        /// Asynchronous调用服务端服务结束后的回调函数.用来在调用GetBookInfo方法后.执行sycn方法来获取book.
        /// </summary>
        /// <param name="book"></param>
        public void OnBookInfoAsyncCompletedHandler(Model.Book book)
        {
            // Invoked on the sync task's thread for each book the task decides to refresh. The
            // task checks for null before calling, so book.ID is safe to read on that path.
            LogUtil.Log.Info("从远程获取课本目录完成，准备同步到本地数据库, ID: " + book.ID);

            //获取完成后先触发事件,通知界面组件
            if (ResourceAccess.BookInfoAsyncCompletedHandler != null)
            {
                // The event fires before SaveBookInfo, so a subscriber that reads the local store
                // at this moment still finds the previous record.
                ResourceAccess.BookInfoAsyncCompletedHandler(book, this.remoteResProxy.Category);
            }

            //将从远程获取的数据保存到本地数据库
            if (autoSyncWithServer)
            {
                this.SaveBookInfo(book);
            }
        }

        /// <summary>
        /// 课本目录加上课本资源统计，对于课本来说，即给课本章节加上资源数.
        /// </summary>
        /// <param name="bookResStat"></param>
        public void AddBookResourceStatistics(Dictionary<string, int> bookResStat)
        {
            // With no tree there is nothing to annotate, and the existing counts are left
            // untouched.
            if (this.bookLibraryInfo == null)
            {
                return;
            }
            // An empty or missing statistics map also returns before the reset, so the previous
            // counts survive rather than being zeroed.
            if (bookResStat == null || bookResStat.Count == 0)
            {
                return;
            }
            // Every count below is accumulated with +=, so this reset runs first on each call to
            // avoid adding onto the totals of an earlier pass.
            this.bookLibraryInfo.ResetResStatistics();

            // Walks the directory grade → subject → volume → publisher → book codes. Each book's
            // count is added to the matching directory node at every level and to the flat
            // Grade/Subject/Volumn/Publisher entries found by the same ID.
            foreach (BookDirectoryGrade bdg in this.bookLibraryInfo.BookDirectory)
            {
                // Find returns null when the flat list has no entry with this ID; those nulls are
                // checked before each increment below.
                Model.Grade g = this.bookLibraryInfo.Grades.Find(o => o.ID == bdg.ID);
                foreach (BookDirectorySubject bds in bdg.Subjects)
                {
                    Subject sbj = this.bookLibraryInfo.Subjects.Find(o => o.ID == bds.ID);
                    foreach (BookDirectoryVolumn bdv in bds.Volumns)
                    {
                        Volumn vol = this.bookLibraryInfo.Volumns.Find(o => o.ID == bdv.ID);
                        foreach (BookDirectoryPublisher bdp in bdv.Publishers)
                        {
                            Publisher p = this.bookLibraryInfo.Publishers.Find(o => o.ID == bdp.ID);
                            // Three ascending enumerators are built: the publisher's book codes,
                            // all book indexes by Code, and the statistics by key. Each lookup
                            // then scans forward until it reaches a value not less than the code.
                            IEnumerator<string> bookCodeEnumerator = bdp.Books.OrderBy(bookCode => bookCode).GetEnumerator();
                            IEnumerator<BookIndex> bookIndexEnumerator = this.bookLibraryInfo.Books.OrderBy(o => o.Code).GetEnumerator();
                            IEnumerator<KeyValuePair<string, int>> resCountIndexEnumerator = bookResStat.OrderBy(o => o.Key).GetEnumerator();
                            while (bookCodeEnumerator.MoveNext())
                            {
                                string bookCode = bookCodeEnumerator.Current;
                                // The empty body only advances. It stops on the first index whose
                                // Code is greater than or equal to bookCode, or when the list runs
                                // out.
                                while (bookIndexEnumerator.MoveNext() && bookIndexEnumerator.Current.Code.CompareTo(bookCode) < 0)
                                {
                                }

                                // Same forward scan over the statistics. It breaks on the first
                                // key not less than bookCode, so Current is either that key or the
                                // last one examined.
                                while (resCountIndexEnumerator.MoveNext())
                                {
                                    var kvp = resCountIndexEnumerator.Current;
                                    if (kvp.Key.CompareTo(bookCode) >= 0)
                                    {
                                        break;
                                    }
                                }
                                int resCount = 0;
                                // Only an exact key match yields a count. For example, with stats
                                // {"A1":3,"B2":5} and bookCode "B2", the scan passes A1, stops on
                                // B2, and resCount becomes 5; for "B1" it stops on B2 and resCount
                                // stays 0.
                                KeyValuePair<string, int> kvp2 = resCountIndexEnumerator.Current;
                                if (kvp2.Key == bookCode)
                                {
                                    resCount = resCountIndexEnumerator.Current.Value;
                                }

                                // The scan may stop on a larger code, so the index is updated only
                                // when its Code equals bookCode.
                                if (bookIndexEnumerator.Current.Code == bookCode)
                                {
                                    bookIndexEnumerator.Current.ResourceCount = resCount;
                                }

                                if (g != null)
                                {
                                    g.ResCount += resCount;
                                }
                                if (sbj != null)
                                {
                                    sbj.ResCount += resCount;
                                }
                                if (vol != null)
                                {
                                    vol.ResCount += resCount;
                                }
                                if (p != null)
                                {
                                    p.ResCount += resCount;
                                }

                                // The directory nodes themselves are never null here, so they
                                // always receive the count, even when the flat lookups above found
                                // nothing.
                                bdp.ResCount += resCount;
                                bdv.ResCount += resCount;
                                bds.ResCount += resCount;
                                bdg.ResCount += resCount;


                                // Fresh enumerators make each code's search start from the lowest
                                // entry. Both scans call MoveNext before comparing, so reusing
                                // them would step past the element they stopped on.
                                bookIndexEnumerator = this.bookLibraryInfo.Books.OrderBy(o => o.Code).GetEnumerator();
                                resCountIndexEnumerator = bookResStat.OrderBy(o => o.Key).GetEnumerator();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 得到课本的章节对应的资源列表，对于课本来说，即给课本章节加上资源数.
        /// </summary>
        /// <param name="remoteBook"></param>
        public void AddBookUnitResourceStat(Book remoteBook)
        {
            // A null book is ignored; callers pass the result of a remote fetch that may be null.
            if (remoteBook == null)
            {
                return;
            }

            // The remote proxy is preferred; the local proxy is used only when the manager has no
            // remote proxy.
            var resourceIO = this.remoteResProxy as IResourceIO ?? this.localEbookResProxy as IResourceIO;
            var bookCode = remoteBook.IndexInfo.Code;
            // Used as a nested map from unit code to course code to count.
            var resourceStatistics = resourceIO.GetBookDirectoryResourceStatistics(bookCode);

            foreach (var unit in remoteBook.Units)
            {
                // Units without an entry keep whatever ResCount they already had.
                if (resourceStatistics.ContainsKey(unit.UnitCode))
                {
                    var totalCount = 0;
                    var courseStatistics = resourceStatistics[unit.UnitCode];
                    // Courses without an entry keep their ResCount and add nothing to the unit
                    // total.
                    foreach (var course in unit.Courses)
                    {
                        if (courseStatistics.ContainsKey(course.Code))
                        {
                            var count = courseStatistics[course.Code];
                            course.ResCount = count;
                            totalCount += count;
                        }
                        // Assigned inside the course loop as a running total. For courses counting
                        // 2 and 3, the unit reads 2 and then 5. A unit with no courses keeps its
                        // old count.
                        unit.ResCount = totalCount;
                    }
                }
            }
        }

        /// <summary>
        /// 获取本地或者远程课本资源目录，对远程来说，返回按id通过web service 异步调用的结果，配合GetBookLibraryInfoAsync返回空结果初始化.
        /// </summary>
        /// <returns></returns>
        public Model.BookLibraryInfo GetBookLibraryInfo(bool calcResCount = true)
        {
            // All the work happens only while the cache is empty; later calls skip straight to the
            // final return.
            if (this.bookLibraryInfo == null)
            {
                Dictionary<string, int> bookResStat = null;

                Model.BookLibraryInfo localBookLibraryInfo = GetLocalBookLibraryInfo();
                this.bookLibraryInfo = localBookLibraryInfo; //先将local bookLibraryInfo赋给公共bookLibraryInfo，否则add count的时候方法里面会return bookLibraryInfo=null

                //根据远程或本地当前的状态构建不同课本资源管理器
                if (this.remoteResProxy == null)
                {
                    //构建单机版课本资源管理器,从本地数据库中获取课本结构定义，并更新资源量
                    bookResStat = localEbookResProxy.GetBooksResourceStatistics();
                    // calcResCount lets callers skip the roll-up walk when counts are not needed.
                    if (calcResCount)
                    {
                        this.AddBookResourceStatistics(bookResStat);
                    }
                    // Local-only mode returns here and never reads or writes update.ini.
                    return this.bookLibraryInfo;
                }
                else if (this.bookLibraryInfo == null) // 由网络获取时为空则有可能是第一次获取，进行同步方式的首次获取
                {
                    //首次初始化从远程服务器获取课本资源目录树定义 
                    BookLibrarySyncTask syncTask = new BookLibrarySyncTask(this.remoteResProxy, this.bookLibraryInfo, "1");
                    // A blocking fetch on the calling thread, reached when no cached or local tree
                    // exists. The task gets "1" as the last-modified value and no handlers, and no
                    // thread is started. A null result leaves the cache null, and the statistics
                    // call then returns at once.
                    this.bookLibraryInfo = syncTask.GetServerBookLibraryInfo();

                    bookResStat = this.remoteResProxy.GetBooksResourceStatistics();
                    AddBookResourceStatistics(bookResStat);

                    //如果是首次获取数据则将数据保存到本地数据库
                    if (autoSyncWithServer)
                    {
                        // The update time is recorded before saving, so the next timed refresh is
                        // measured from this first fetch.
                        CreateUpdateRecord();

                        LogUtil.Log.Info("首次从远程获取资源目录，准备同步到本地数据库");
                        string data = SerializeUtil.SerializeToJSON(bookLibraryInfo);
                        // This passes the field, which is the freshly fetched tree with counts
                        // applied.
                        localEbookResProxy.SaveResourceTree("bbt20_bookstructure", data);
                    }
                }
                else
                {
                    //非首次初始化本地课本资源目录树定义，到了更新周期时异步方式获取
                    bool isUpdateDay = IsBooklibraryUpdateDay();
                    //没有正在运行的同步任务时，异步调用BookLibrarySyncTask实例去服务端获取课本资源目录树定义
                    if (!runningBookLibSyncTask && autoSyncWithServer && isUpdateDay)
                    {
                        // Recorded before the task starts, so the interval restarts from now even
                        // if the background fetch later fails.
                        CreateUpdateRecord();
                        // Counts cached by the remote proxy are applied right away, so the
                        // returned tree shows counts before the background refresh finishes. If
                        // the cache is empty, counts wait for OnBookLibraryUpdatedHandler.
                        string bookResStatStr = this.remoteResProxy.GetCachedResourceTree("bbt20_bookstructure_stat");
                        if (!string.IsNullOrEmpty(bookResStatStr))
                        {
                            bookResStat = SerializeUtil.DeserializeFromJSON<Dictionary<string, int>>(bookResStatStr);
                            if (calcResCount)
                            {
                                this.AddBookResourceStatistics(bookResStat);
                            }
                        }
                        // The local tree's LastModified value is handed to the server request, and
                        // both callbacks are wired so per-book results and the final tree flow
                        // back into this manager.
                        BookLibrarySyncTask syncTask = new BookLibrarySyncTask(this.remoteResProxy, this.bookLibraryInfo, this.bookLibraryInfo.LastModified);
                        syncTask.OnBookLibraryUpdatedHandler = OnBookLibraryUpdatedHandler;
                        syncTask.BookInfoAsyncCompletedHandler = OnBookInfoAsyncCompletedHandler;
                        syncTask.Start();
                        // Set after Start; OnBookLibraryUpdatedHandler clears it when the task
                        // ends.
                        runningBookLibSyncTask = true;
                    }
                    else
                    {
                        // Outside an update window, or while a task is running, counts are
                        // refreshed from the server synchronously and the cached tree is returned
                        // as is.
                        bookResStat = this.remoteResProxy.GetBooksResourceStatistics();
                        if (calcResCount)
                        {
                            this.AddBookResourceStatistics(bookResStat);
                        }
                    }
                }
            }

            // May still be null when neither the local store nor the server produced a tree.
            return this.bookLibraryInfo;
        }

        /// <summary>
        /// 是否设置了资源更新的日期判断 当当前时间大于设置的时间的时候缓存更新
        /// </summary>
        private bool IsBooklibraryUpdateDay()
        {
            // Returns true when the cached tree file is missing, update.ini is missing or
            // unreadable, or the last record plus the configured cycle is already in the past.
            bool flag = false;
            try
            {
                string resourceFile = System.IO.Path.Combine(DirectoryStructure.ResourcesPath, "ebook\\resourcetree\\bbt20_bookstructure.tree");
                if (System.IO.File.Exists(resourceFile))
                {
                    //判断是否强制更新
                    string updatePath = System.IO.Path.Combine(DirectoryStructure.ResourcesPath, "ebook\\resourcetree_update\\");
                    string iniPath = System.IO.Path.Combine(updatePath, "update.ini");
                    if (!System.IO.File.Exists(iniPath))
                    {
                        return true;
                    }
                    string lastUpdateStr = System.IO.File.ReadAllText(iniPath);
                    // DateTime.Parse uses the current culture, matching the
                    // DateTime.Now.ToString() written by CreateUpdateRecord on the same machine.
                    System.DateTime lastCreateTime = System.DateTime.Parse(lastUpdateStr);
                    var LibraryUpdateCycle = ApplicationConfig.BookLibraryUpdateCycle;
                    // The cycle is in hours. For example, a record of 08:00 with a cycle of 12
                    // makes the refresh due after 20:00 the same day.
                    if (System.DateTime.Compare(lastCreateTime.AddHours(LibraryUpdateCycle), System.DateTime.Now) < 0)
                    {
                        flag = true;
                    }
                }
                else
                {
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.StackTrace.ToString(), ex);
                // Any failure, such as an unparsable date, counts as due, so a broken record
                // triggers a refresh instead of blocking it.
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 创建更新
        /// </summary>
        private void CreateUpdateRecord()
        {
            try
            {
                string updatePath = System.IO.Path.Combine(DirectoryStructure.ResourcesPath, "ebook\\resourcetree_update\\");
                if (!System.IO.Directory.Exists(updatePath))
                {
                    System.IO.Directory.CreateDirectory(updatePath);
                }
                string iniPath = System.IO.Path.Combine(updatePath, "update.ini");
                // Overwrites the previous record. IsBooklibraryUpdateDay compares against only
                // this single timestamp.
                System.IO.File.WriteAllText(iniPath, System.DateTime.Now.ToString());
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.StackTrace.ToString(), ex);
            }
        }

        /// <summary>
        /// 获取本地的资源目录
        /// </summary>
        /// <returns></returns>
        public Model.BookLibraryInfo GetLocalBookLibraryInfo()
        {
            string rt = "";
            try
            {
                // The remote proxy's cached tree takes priority over the local database.
                if (this.remoteResProxy != null)
                {
                    rt = this.remoteResProxy.GetCachedResourceTree("bbt20_bookstructure");
                }

                if (string.IsNullOrEmpty(rt))
                {
                    rt = this.localEbookResProxy.GetResourceTree("bbt20_bookstructure");
                }
                //如果从本地数据库获取课本资源目录树定义失败，返回错误或者空值
                if (string.IsNullOrEmpty(rt))
                {
                    // Returning null makes GetBookLibraryInfo treat the library as never fetched
                    // and go to the server synchronously.
                    LogUtil.Log.Error("从本地数据库获取资源树定义错误，数据为空");
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("从本地数据库获取资源树定义异常错误", ex);
                return null;
            }
            // Deserialization sits outside the try, so malformed JSON reaches the caller as an
            // exception instead of a null.
            Model.BookLibraryInfo localBookLibraryInfo = SerializeUtil.DeserializeFromJSON<Model.BookLibraryInfo>(rt);
            return localBookLibraryInfo;
        }

        /// <summary>
        /// 该方法用于强制从服务端同步资源目录数据,用于sp悬挂课本的时候的主动调用实现
        /// </summary>
        public void SyncBookLibraryInfo(bool sync = false)
        {
            // Passes an empty last-modified value and wires only the library callback.
            // BookInfoAsyncCompletedHandler stays null, so per-book results are fetched but not
            // saved through this path.
            BookLibrarySyncTask syncTask = new BookLibrarySyncTask(this.remoteResProxy, this.bookLibraryInfo, "");
            syncTask.OnBookLibraryUpdatedHandler = OnBookLibraryUpdatedHandler;
            if (sync)
            {
                // With sync true, the whole fetch, compare and callback run on the calling thread
                // before the method returns.
                syncTask.Run();
            }
            else
            {
                // Unlike GetBookLibraryInfo, this does not set runningBookLibSyncTask, although
                // the callback clears it when done.
                syncTask.Start();
            }
        }

        /// <summary>
        /// 保存资源树
        /// </summary>
        /// <param name="bookLibraryInfo"></param>
        public void SaveBookLibraryInfo(Model.BookLibraryInfo bookLibraryInfo)
        {
            try
            {
                string data = SerializeUtil.SerializeToJSON(bookLibraryInfo);
                localEbookResProxy.SaveResourceTree("bbt20_bookstructure", data);
                // The cache is replaced only after the save succeeds; if serialization or saving
                // throws, the old tree stays cached.
                this.bookLibraryInfo = bookLibraryInfo;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("保存资源树发生异常！", ex);
            }
        }

        /// <summary>
        /// 找出所有已安装课本，仅加载document.xml和info.xml信息.
        /// </summary>
        /// <returns></returns>
        public List<Model.Book> GetInstalledBookList()
        {
            List<Model.Book> installedBooks = new List<Model.Book>();

            string bookPath = GetEBookPath();
            if (!Directory.Exists(bookPath))
            {
                return installedBooks;
            }
            DirectoryInfo rootDir = new DirectoryInfo(bookPath);
            // Lists both folders and plain files at the top level only.
            FileSystemInfo[] infos = rootDir.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly);
            // Oldest last-write time first, which fixes the order of the returned list.
            var sortedBookDir = from f in infos orderby f.LastWriteTime select f;

            foreach (FileSystemInfo f in sortedBookDir)
            {
                string bookCode = f.Name;
                // An entry counts as an installed book only if it holds <code>.book or <code>.xml
                // named after itself. Plain files never match and are skipped.
                if (!File.Exists(Path.Combine(f.FullName, bookCode + ".book"))
                    && !File.Exists(Path.Combine(f.FullName, bookCode + ".xml")))
                    continue;

                try
                {
                    // Default arguments: local store first, no unit statistics.
                    Model.Book book = this.GetBookInfo(bookCode);
                    if (book != null)
                    {
                        installedBooks.Add(book);
                    }
                    else
                    {
                        LogUtil.Log.Error(string.Format("编码为{0}的课本信息并没有安装", bookCode));
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one book is logged and the loop continues with the rest.
                    LogUtil.Log.Error(string.Format("获取课本目录信息出错：{0}", bookCode), ex);
                }

            }
            return installedBooks;
        }

        /// <summary>
        /// 根据课本编码获取课本，根据目录读取课本的目录结构并填入资源数.
        /// </summary>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        public Book GetBookInfo(string bookCode, bool fillResStatistics = false, bool onlyReadByTreeFile = false)
        {
            //先访问本地数据库
            string rt = onlyReadByTreeFile? localEbookResProxy.GetResourceTreeByTreeFile(bookCode) : localEbookResProxy.GetResourceTree(bookCode);
            //如果本地数据库没有课本结构信息，尝试从远程服务端获取课本结构信息,获取成功后应该写入本地数据库的缓存，以便大家共享
            if (string.IsNullOrEmpty(rt))
            {
                // Without a local record and without a server there is nothing to return.
                if (this.remoteResProxy == null)
                {
                    return null;
                }
                var remoteBook = this.remoteResProxy.GetBookInfo(bookCode);
                // Runs before the null check; AddBookUnitResourceStat returns immediately for a
                // null book.
                if (fillResStatistics)
                {
                    AddBookUnitResourceStat(remoteBook);
                }
                if (remoteBook != null)
                {
                    // Only a published structure is saved locally and returned whole.
                    if (remoteBook.bookDirectoryState == Book.BookDirectoryState.published)
                    {
                        if (autoSyncWithServer)
                        {
                            this.SaveBookInfo(remoteBook);
                        }
                        return remoteBook;
                    }
                    // An unpublished book is returned with its directories and units removed, so
                    // callers get index data only and nothing is cached.
                    remoteBook.BookDirectories = null;
                    remoteBook.Units = null;
                }
                return remoteBook;
            }

            //进行反序列化
            try
            {
                // Deserialization failures land in the outer catch, which deletes the local
                // record.
                Book book = SerializeUtil.DeserializeFromJSON<Book>(rt);
                // Local books get their folder, category and thumbnail paths filled in from the
                // ebook root and the code, since these are not taken from the stored JSON.
                book.FilePath = Path.Combine(GetEBookPath(), bookCode);
                book.IndexInfo.Category = ResourceCategory.EBook;
                book.IndexInfo.Thumbnail = Path.Combine(book.FilePath, bookCode + "_Thumbnail.jpg");
                if (fillResStatistics)
                {
                    // Statistics errors are caught separately so they cannot reach the outer catch
                    // and delete a valid local record.
                    try
                    {
                        AddBookUnitResourceStat(book);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log.Error(string.Format("编码为 {0} 的课本 AddBookUnitResourceStat Error.", bookCode), ex);
                    }
                }
                return book;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(string.Format("编码为 {0} 的课本结构 json 信息错误, 可能数据损坏, 尝试删除本地数据", bookCode), ex);
                // The corrupt record is removed so that the next call falls through to the server
                // fetch path.
                this.localEbookResProxy.DeleteResourceTree(bookCode);
                return null;
            }
        }

        /// <summary>
        /// 根据课本编码获取课本，根据目录读取课本的目录结构并填入资源数.
        /// </summary>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        public Book GetRemoteBookInfo(string bookCode, bool fillResStatistics = false)
        {
            //如果远程服务端获取课本结构信息
            if (this.remoteResProxy == null)
            {
                return null;
            }
            // Unlike GetBookInfo, this never consults or writes the local store.
            var remoteBook = this.remoteResProxy.GetBookInfo(bookCode);
            if (fillResStatistics)
            {
                AddBookUnitResourceStat(remoteBook);
            }
            if (remoteBook != null)
            {
                if (remoteBook.bookDirectoryState == Book.BookDirectoryState.published)
                {
                    return remoteBook;
                }
            }
            // Null covers a missing server, a missing book and any unpublished structure.
            return null;
        }

        /// <summary>
        /// 保存课本资源树到本地数据库作为缓存，以方便不连接服务器时也可以使用课本资源
        /// </summary>
        /// <param name="bookInfo"></param>
        public void SaveBookInfo(Book bookInfo)
        {
            //如果课本的guid没有生成，需要生成一个guid,否则服务器端引用该guid的资源时会导致外键相关的问题
            if (bookInfo.ID == Guid.Empty.ToString())
            {
                // An empty GUID string is replaced before saving, so every stored record carries a
                // real ID.
                bookInfo.ID = Guid.NewGuid().ToString();
            }

            //同时要copy课本的缩略图功过到相应的目录下以方便显示时快速访问课本缩略图
            if (File.Exists(bookInfo.IndexInfo.Thumbnail))
            {
                // The book folder is created under the ebook root only when a thumbnail file
                // exists; otherwise only the JSON record is saved.
                string localBookPath = Path.Combine(GetEBookPath(), bookInfo.IndexInfo.Code);
                if (!Directory.Exists(localBookPath))
                {
                    Directory.CreateDirectory(localBookPath);
                }
                string bookFile = Path.Combine(bookInfo.FilePath, bookInfo.IndexInfo.Code + ".book"); ;
                string newBookFile = Path.Combine(localBookPath, bookInfo.IndexInfo.Code + ".book");
                // An existing .book file in the target folder is never overwritten.
                if (!File.Exists(newBookFile) && File.Exists(bookFile))
                {
                    File.Copy(bookFile, newBookFile);
                }

                string thumbnail = Path.Combine(localBookPath, bookInfo.IndexInfo.Code + "_Thumbnail.jpg");
                // The thumbnail is not copied when the source already is the target path
                // (case-insensitive); otherwise it is copied with overwrite.
                if (!thumbnail.Equals(bookInfo.IndexInfo.Thumbnail, StringComparison.CurrentCultureIgnoreCase))
                {
                    File.Copy(bookInfo.IndexInfo.Thumbnail, thumbnail, true);
                }
            }

            string data = SerializeUtil.SerializeToJSON(bookInfo);
            // The record is keyed by the book code, which is the same key GetBookInfo reads.
            localEbookResProxy.SaveResourceTree(bookInfo.IndexInfo.Code, data);
        }

        /// <summary>
        /// 删除本地资源目录
        /// </summary>
        /// <param name="bookCode"></param>
        public void DeleteBookInfo(string bookCode)
        {
            // The stored record is removed first, so the book disappears from lookups even if the
            // folder deletion below fails.
            localEbookResProxy.DeleteResourceTree(bookCode);
            string bookPath = Path.Combine(GetEBookPath(), bookCode);
            if (Directory.Exists(bookPath))
            {
                try
                {
                    // Mounting is paused around the deletion. The finally block resumes it even
                    // when DeleteDir throws.
                    DokanLib.MountedResourceItem.PauseMount(bookPath);
                    CommonFunction.DeleteDir(bookPath);
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(ex);
                }
                finally
                {
                    DokanLib.MountedResourceItem.ResumeMount();
                }
            }
        }

        private string GetEBookPath()
        {
            // Combining a single path returns that path unchanged, so this is the local proxy's
            // ResourceLocation.
            return Path.Combine(new string[] { this.localEbookResProxy.ResourceLocation });
        }
    }

    /// <summary>
    /// 同步资源目录的任务，用于部分工作单元成功不中断并发访问.
    /// </summary>
    class BookLibrarySyncTask
    {
        /// <summary>
        /// Created only by Start; Run can also be called directly on the caller's thread.
        /// </summary>
        private Thread _Worker;
        /// <summary>
        /// Sent as-is to the remote GetResourceTree request.
        /// </summary>
        private string _LastModifyTime;

        private RemotalResourceProxy _RemoteResouceProxy;
        /// <summary>
        /// May be null, in which case SyncBookInfo treats every server book as new.
        /// </summary>
        private Model.BookLibraryInfo _LocalBookLibraryInfo;


        public BookLibrarySyncTask(RemotalResourceProxy remoteResouceProxy, Model.BookLibraryInfo localBookLibraryInfo, string lastModifyTime)
        {
            this.OnBookLibraryUpdatedHandler = null;
            this.BookInfoAsyncCompletedHandler = null;
            this._RemoteResouceProxy = remoteResouceProxy;
            this._LocalBookLibraryInfo = localBookLibraryInfo;
            this._LastModifyTime = lastModifyTime;
        }

        /// <summary>
        /// Called for each book SyncBookInfo decides to refresh; left null, books are fetched but
        /// nothing is done with them.
        /// </summary>
        public Action<Model.Book> BookInfoAsyncCompletedHandler { get; set; }
        /// <summary>
        /// Called once at the end of Run, with the fetched tree or null.
        /// </summary>
        public Action<Model.BookLibraryInfo> OnBookLibraryUpdatedHandler { get; set; }

        public void Start()
        {
            this._Worker = new Thread(new ThreadStart(this.Run));
            // The thread is started and not joined; results arrive only through the two callbacks.
            this._Worker.Start();
        }

        public void Run()
        {
            Model.BookLibraryInfo remoteBookLibraryInfo = null;
            try
            {
                // Errors thrown while comparing books are caught below, so the final callback
                // still runs.
                remoteBookLibraryInfo = this.GetServerBookLibraryInfo();
                if (remoteBookLibraryInfo != null)
                {
                    this.SyncBookInfo(remoteBookLibraryInfo, this._LocalBookLibraryInfo);
                }
                else
                {
                    LogUtil.Log.Error("从远程获取资源目录错误，获取数据为空");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("同步资源树，从远程获取资源树异常错误", ex);
            }

            // Invoked even when the fetch failed, passing null. The manager's handler relies on
            // this call to clear its running flag.
            if (this.OnBookLibraryUpdatedHandler != null)
            {
                this.OnBookLibraryUpdatedHandler(remoteBookLibraryInfo);
            }
        }

        /// <summary>
        /// 从服务端获取课本资源目录.
        /// </summary>
        /// <returns></returns>
        public Model.BookLibraryInfo GetServerBookLibraryInfo()
        {
            Model.BookLibraryInfo remoteBookLibraryInfo = null;
            try
            {
                // An empty reply or invalid JSON both result in null.
                string rt = this._RemoteResouceProxy.GetResourceTree(_LastModifyTime);
                if (!string.IsNullOrEmpty(rt))
                {
                    remoteBookLibraryInfo = SerializeUtil.DeserializeFromJSON<Model.BookLibraryInfo>(rt);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("远程获取的资源目录不是有效的 json 格式", ex);
            }
            return remoteBookLibraryInfo;
        }

        /// <summary>
        /// 同步课本结构
        /// </summary>
        /// <param name="remoteBookLibraryInfo"></param>
        /// <param name="localBookLibraryInfo"></param>
        private void SyncBookInfo(Model.BookLibraryInfo remoteBookLibraryInfo, Model.BookLibraryInfo localBookLibraryInfo)
        {
            // Installed books are read once, before the loop, and consulted for every outdated
            // index.
            var installedBooks = ResourceAccess.GetInstalledBookList();
            foreach (Model.BookIndex index in remoteBookLibraryInfo.Books)
            {
                //遍历远程资源目录，选择与本地不同的记录，与同步时间比较发现更新同步,之前安装过的是否全部同步
                LogUtil.Log.Debug(string.Format("检查服务端课本 {0} 和本地数据是否匹配", index.Code));

                // exists records whether a local index has the same ID. isSynced starts true and
                // is cleared when the book must not be refreshed.
                bool exists = false;
                bool isSynced = true;
                Model.Book remoteBook = null;

                if (localBookLibraryInfo != null)
                {
                    foreach (Model.BookIndex indexTmp in localBookLibraryInfo.Books)
                    {
                        // Books are matched by ID, not by code.
                        if (indexTmp.ID == index.ID)
                        {
                            exists = true;
                            // A newer server version is the only case that fetches the structure
                            // inside this loop.
                            if (indexTmp.Version < index.Version)
                            {
                                //如果课本已安装，则bookLibraryInfo不会更新
                                if (installedBooks != null)
                                {
                                    foreach (Model.Book installedBook in installedBooks)
                                    {
                                        // An installed ebook with the same code is not refreshed
                                        // here.
                                        if (installedBook.IndexInfo.Code == indexTmp.Code)
                                        {
                                            LogUtil.Log.Debug(string.Format("编码为[{0}]的课本[{1}]已经安装为电子书，将不更新，运行新安装包更新", indexTmp.Code, indexTmp.Title));
                                            isSynced = false;
                                            break;
                                        }
                                    }
                                }

                                //获取大的课本结构,标记课本结构获取的标志
                                remoteBook = this._RemoteResouceProxy.GetBookInfo(index.Code);
                                // A structure in the none state is not refreshed either, though
                                // the fetched book is kept in remoteBook.
                                if (remoteBook != null && remoteBook.bookDirectoryState == Book.BookDirectoryState.none)
                                {
                                    isSynced = false;
                                }
                                // Leaves the local scan once the matching index has been handled.
                                break;
                            }

                            //本地已经获取了课本结构，则这个部分不用更新了，直接不执行BookInfoAsyncCompletedHandler这个事件
                            Model.Book localBook = ResourceAccess.GetBookInfo(ResourceCategory.EBook, index.Code, false, true);
                            // With the same or an older server version, the book is refreshed only
                            // when the local tree file has no record for it.
                            if (localBook != null)
                            {
                                isSynced = false;
                            }
                            break;
                        }

                    }
                }

                if (!exists)
                {
                    LogUtil.Log.Debug(string.Format("服务端课本{0}在本地不存在，准备同步到本地", index.Title));
                }
                // Refreshes new books and matched books still marked true. For example, an
                // unmatched ID is always fetched, while a matched ID with an equal version and an
                // existing local record is skipped.
                if (isSynced || !exists)
                {
                    LogUtil.Log.Debug(string.Format("服务端课本{0}结构准备同步到本地", index.Title));
                    //获取并保存课本的目录结构
                    try
                    {
                        // Reuses the book already fetched for a version change instead of
                        // requesting it again.
                        if (remoteBook == null)
                        {
                            remoteBook = this._RemoteResouceProxy.GetBookInfo(index.Code);
                        }

                        if (remoteBook != null)
                        {
                            //获取完成后先触发事件,以备回调中判断相应的课本是否是已经更新
                            if (this.BookInfoAsyncCompletedHandler != null)
                            {
                                // The callback receives only non-null books; in the manager it
                                // raises the UI event and saves the record.
                                this.BookInfoAsyncCompletedHandler(remoteBook);
                            }
                        }
                        else
                        {
                            LogUtil.Log.Warn(string.Format("服务端没有{0}的课本结构定义", index.Code));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one book is logged and the loop moves on to the next index.
                        LogUtil.Log.Error(string.Format("同步课本{0}到本地异常错误", index.Code), ex);
                    }
                }
            }
        }
    }
}
