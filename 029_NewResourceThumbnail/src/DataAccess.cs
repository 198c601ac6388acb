/*
 * Keeps one shared set of teaching-material data: book libraries for each resource category,
 * availability flags, display names from configuration, and a local thumbnail cache. The Instance
 * getter creates the single object and reads the availability flags once. Each library is loaded
 * from ResourceAccess on its first read and then cached. GetBooks picks a library by category and
 * filters its books by grade, subject and volume IDs. DownloadThumbnail and DelThumbCache share
 * one folder layout under ResourcesPath/thumb, with one subfolder for each category and one file
 * named by resource ID. The remaining helpers map book codes, resource types and file extensions
 * to model values.
 */
using Model;
using ResourceIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using WhiteboardModel;

namespace NewResourceThumbnail
{
    /// <summary>
    /// 数据访问类
    /// </summary>
    public class DataAccess
    {

        #region 常量

        /// <summary>
        /// The four IDs below mark built-in functional entries. IsOperationPassageLink checks an
        /// index against exactly these values, and each one has a display name read from
        /// configuration further down.
        /// </summary>
        public const string IMPORT_NEW_RESOURCE_ID = "IMPORT_NEW_RESOURCE_ID";
        public const string READTRACKPASSAGE_ID = "IMPORT_READTRACKPASSAGE_ID";
        public const string KUDOU_ID = "KUDOU_ID";
        public const string MediaRetrieval_ID = "MediaRetrieval_ID";

        #endregion

        #region 字段

        /// <summary>
        /// These availability flags are set only inside the Instance getter, on its first access.
        /// Until then they stay false, and so does any flag whose check has not yet run when an
        /// earlier check throws; ResourceExist reports these values.
        /// </summary>
        private static bool _isPresetResorucesExist = false;
        private static bool _isSchoolResourceDisplay = false;
        private static bool _isRegionalResorucesDisplay = false;
        private static bool _isProvinceResourceDisplay = false;

        /// <summary>
        /// Empty ID shared by the three "all" placeholders. GetBooks treats an empty ID as no
        /// filter, so passing WholeGrade.ID, WholeSubject.ID or WholeVolumn.ID means every grade,
        /// subject or volume.
        /// </summary>
        private string _wholeID = string.Empty;
        private Grade _wholeGrade;
        private Subject _wholeSubject;
        private Volumn _wholeVolumn;
        private BookIndex _emptyBookIndex;
        private Unit _emptyUnit;
        /// <summary>
        /// Singleton backing field; only the Instance getter assigns it.
        /// </summary>
        private static DataAccess _dataAccessInstance;
        private List<ResourceIndex> DownLoadingList = new List<ResourceIndex>();
        #endregion

        #region 属性

        /// <summary>
        /// Placeholder meaning all grades. It is created on the first read and reused, so every
        /// read returns the same object.
        /// </summary>
        public Grade WholeGrade
        {
            get
            {
                if (_wholeGrade == null)
                {
                    _wholeGrade = new Grade()
                    {
                        ID = _wholeID,
                        Name = "全部年级",
                    };
                }

                return _wholeGrade;
            }
        }

        /// <summary>
        /// Same lazy pattern as WholeGrade, for the all-subjects placeholder.
        /// </summary>
        public Subject WholeSubject
        {
            get
            {
                if (_wholeSubject == null)
                {
                    _wholeSubject = new Subject()
                    {
                        ID = _wholeID,
                        Name = "全部学科",
                    };
                }

                return _wholeSubject;
            }
        }

        /// <summary>
        /// Same lazy pattern, for the all-volumes placeholder.
        /// </summary>
        public Volumn WholeVolumn
        {
            get
            {
                if (_wholeVolumn == null)
                {
                    _wholeVolumn = new Volumn()
                    {
                        ID = _wholeID,
                        Name = "全部册别",
                    };
                }

                return _wholeVolumn;
            }
        }

        /// <summary>
        /// Blank book index with empty ID and Code, created once and shared by every caller, so a
        /// change made by one caller is seen by all.
        /// </summary>
        public BookIndex EmptyBookIndex
        {
            get
            {
                if (_emptyBookIndex == null)
                {
                    _emptyBookIndex = new BookIndex()
                    {
                        ID = string.Empty,
                        Code = string.Empty,
                    };
                }

                return _emptyBookIndex;
            }
        }

        /// <summary>
        /// Blank unit, created lazily and shared in the same way as EmptyBookIndex.
        /// </summary>
        public Model.Unit EmptyUnit
        {
            get
            {
                if (_emptyUnit == null)
                {
                    _emptyUnit = new Unit()
                    {
                        Code = string.Empty,
                        UnitCode = string.Empty,
                        Name = string.Empty,
                    };
                }

                return _emptyUnit;
            }
        }

        /// <summary>
        /// Creates the single instance on first access, subscribes to book-info completion and
        /// reads the four availability flags. Later reads return the cached object and repeat none
        /// of these steps.
        /// </summary>
        public static DataAccess Instance
        {
            get
            {
                if (_dataAccessInstance == null)
                {
                    _dataAccessInstance = new DataAccess();

                    // The handler is attached only once, because this block runs only while the
                    // instance is still null.
                    ResourceAccess.BookInfoAsyncCompletedHandler += new Action<Book, ResourceCategory>(BookInfoAsyncCompleted);
                    // The four checks run in order inside one try block. If one throws, the error
                    // is logged, flags already set keep their values, the rest stay false, and the
                    // instance is still returned.
                    try
                    {
                        _isPresetResorucesExist = ResourceAccess.ResourceExist(ResourceCategory.mileFen);
                        _isSchoolResourceDisplay = ResourceAccess.IsSchoolBasedResourcesAvailable();
                        _isRegionalResorucesDisplay = ResourceAccess.IsRegionalResourcesAvailable();
                        _isProvinceResourceDisplay = ResourceAccess.IsProvincesResourcesAvailable();
                    }
                    catch(Exception ex)
                    {
                        Logger.Log.Error(String.Format("_isPresetResorucesExist = ResourceAccess.ResourcesExist(ResourceCategory.mileFen) Error[{0}].",ex.Message));
                    }
                }

                return _dataAccessInstance;
            }
        }

        private static void BookInfoAsyncCompleted(Book book, ResourceCategory category)
        {
        }

        #region 教材资料库
        /// <summary>
        /// Private-drive library, loaded from ResourceAccess on the first read and cached. Only the
        /// private setter can replace it.
        /// </summary>
        private BookLibraryInfo _bookLibrary;
        public BookLibraryInfo BookLibrary
        {
            get
            {
                if (_bookLibrary == null)
                {
                    _bookLibrary = ResourceAccess.GetBookLibraryInfo(Model.ResourceCategory.NetDrive, true);
                }
                return _bookLibrary;
            }
            private set
            {
                _bookLibrary = value;
            }
        }
        #endregion

        /// <summary>
        /// Null means not yet loaded. After the first read the field holds either the configured
        /// text or an empty string, so a failed lookup is not retried.
        /// </summary>
        private static string _IMPORT_NEW_RESOURCE_NAME = null;
        /// <summary>
        /// 新增资源名称
        /// </summary>
        public static string IMPORT_NEW_RESOURCE_NAME
        {
            get
            {
                if (_IMPORT_NEW_RESOURCE_NAME == null)
                {
                    try
                    {
                        // Calling ToString on a null result throws, which reaches the catch below
                        // and caches an empty string.
                        _IMPORT_NEW_RESOURCE_NAME = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "improt_new_resources").ToString();
                    }
                    catch (Exception ex)
                    {
                        _IMPORT_NEW_RESOURCE_NAME = string.Empty;
                        Logger.Log.Error(String.Format("DataAccess::IMPORT_NEW_RESOURCE_NAME Error[{0}].", ex.Message));
                    }
                }
                return _IMPORT_NEW_RESOURCE_NAME;
            }
        }

        /// <summary>
        /// Loaded and cached the same way as IMPORT_NEW_RESOURCE_NAME, from a different
        /// configuration key.
        /// </summary>
        private static string _READTRACKPASSAGE_NAME = null;
        /// <summary>
        /// 资源名称
        /// </summary>
        public static string READTRACKPASSAGE_NAME
        {
            get
            {
                if (_READTRACKPASSAGE_NAME == null)
                {
                    try
                    {
                        _READTRACKPASSAGE_NAME = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "readTrack").ToString();
                    }
                    catch (Exception ex)
                    {
                        _READTRACKPASSAGE_NAME = string.Empty;
                        Logger.Log.Error(String.Format("DataAccess::READTRACKPASSAGE_NAME Error[{0}].", ex.Message));
                    }
                }
                return _READTRACKPASSAGE_NAME;
            }
        }

        /// <summary>
        /// Same lazy, cache-on-failure pattern as the other configured names.
        /// </summary>
        private static string _KUDOU_NAME = null;
        /// <summary>
        /// 资源名称
        /// </summary>
        public static string KUDOU_NAME
        {
            get
            {
                if (_KUDOU_NAME == null)
                {
                    try
                    {
                        _KUDOU_NAME = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "kudou").ToString();
                    }
                    catch (Exception ex)
                    {
                        _KUDOU_NAME = string.Empty;
                        Logger.Log.Error(String.Format("DataAccess::KUDOU_NAME Error[{0}].", ex.Message));
                    }
                }
                return _KUDOU_NAME;
            }
        }

        /// <summary>
        /// Same lazy, cache-on-failure pattern as the other configured names.
        /// </summary>
        private static string _MediaRetrieval_NAME = null;
        /// <summary>
        /// 资源名称
        /// </summary>
        public static string MediaRetrieval_NAME
        {
            get
            {
                if (_MediaRetrieval_NAME == null)
                {
                    try
                    {
                        _MediaRetrieval_NAME = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "mediaRetrieval").ToString();
                    }
                    catch (Exception ex)
                    {
                        _MediaRetrieval_NAME = string.Empty;
                        Logger.Log.Error(String.Format("DataAccess::MediaRetrieval_NAME Error[{0}].", ex.Message));
                    }
                }
                return _MediaRetrieval_NAME;
            }
        }

        /// <summary>
        /// 校本资源库。
        /// 与私人资源(NetDrive)采用同样格式，复用同样模块，复用同样过滤器
        /// </summary>
        private BookLibraryInfo _schoolLibrary;
        /// <summary>
        /// Loaded on the first read and cached. Setting null through the public setter makes the
        /// next read fetch the library again.
        /// </summary>
        public BookLibraryInfo SchoolBookLibrary
        {
            get
            {
                if (_schoolLibrary == null)
                {
                    _schoolLibrary = ResourceAccess.GetBookLibraryInfo(ResourceCategory.School, true);
                }
                return _schoolLibrary;
            }
            set
            {
                _schoolLibrary = value;
            }
        }

        /// <summary>
        /// 校外资源库。
        /// 格式包含了相应过滤器的信息
        /// </summary>
        private BookLibraryInfo _remoteLibrary;
        /// <summary>
        /// Same lazy load and reload-on-null behaviour as SchoolBookLibrary, for the Remote
        /// category.
        /// </summary>
        public BookLibraryInfo RemoteLibrary
        {
            get
            {
                if (_remoteLibrary == null)
                {
                    _remoteLibrary = ResourceAccess.GetBookLibraryInfo(ResourceCategory.Remote, true);
                }
                return _remoteLibrary;
            }
            set
            {
                _remoteLibrary = value;
            }
        }

        /// <summary>
        /// 省市自治县资源
        /// </summary>
        private BookLibraryInfo _provinceLibrary;
        /// <summary>
        /// Same lazy load and reload-on-null behaviour, for the Provinces category.
        /// </summary>
        public BookLibraryInfo ProvinceLibrary
        {
            get
            {
                if (_provinceLibrary == null)
                {
                    _provinceLibrary = ResourceAccess.GetBookLibraryInfo(ResourceCategory.Provinces, true);
                }
                return _provinceLibrary;
            }
            set
            {
                _provinceLibrary = value;
            }
        }

        /// <summary>
        /// 地区资源
        /// </summary>
        private BookLibraryInfo _regionalLibrary;
        /// <summary>
        /// Same lazy load and reload-on-null behaviour, for the Regional category.
        /// </summary>
        public BookLibraryInfo RegionalLibrary
        {
            get
            {
                if (_regionalLibrary == null)
                {
                    _regionalLibrary = ResourceAccess.GetBookLibraryInfo(ResourceCategory.Regional, true);
                }
                return _regionalLibrary;
            }
            set
            {
                _regionalLibrary = value;
            }
        }

        /// <summary>
        /// 预设资源资料库
        /// </summary>
        private BookLibraryInfo _PresetResourcesLibrary;
        /// <summary>
        /// Both branches load the private-drive library. When the preset package is absent, its
        /// Books list is replaced with an empty one, so GetBooks for the preset category returns no
        /// books.
        /// </summary>
        public BookLibraryInfo PresetResourcesLibrary
        {
            get
            {
                if (_PresetResourcesLibrary == null)
                {
                    // Existence is checked again here instead of using the flag cached by
                    // Instance, so the result reflects the state at the time of this first read.
                    if (ResourceAccess.ResourceExist(ResourceCategory.mileFen))
                    {
                        _PresetResourcesLibrary = ResourceAccess.GetBookLibraryInfo(ResourceCategory.NetDrive, true);
                    }
                    else
                    {
                        //预设资源包不存在时，显示为空
                        _PresetResourcesLibrary = ResourceAccess.GetBookLibraryInfo(ResourceCategory.NetDrive, true);
                        // This assignment replaces the Books list on the returned library object,
                        // so anyone holding that object sees an empty list.
                        _PresetResourcesLibrary.Books = new List<BookIndex>();
                    }
                }

                return _PresetResourcesLibrary;
            }
            set
            {
                _PresetResourcesLibrary = value;
            }
        }

        #endregion

        #region 方法


        /// <summary>
        /// Removes one cached thumbnail. The folder names must match the ones DownloadThumbnail
        /// writes to, and the file name is the resource ID with no extension. Example: a Remote
        /// index with ID "abc" maps to ResourcesPath/thumb/remote/abc.
        /// </summary>
        public void DelThumbCache(ResourceIndex index)
        {
            string basePath = Path.Combine(DirectoryStructure.ResourcesPath, "thumb");
            string nPath = Path.Combine(basePath, "netDrive");
            string rPath = Path.Combine(basePath, "remote");
            string sPath = Path.Combine(basePath, "school");
            string pPath = Path.Combine(basePath, "province");
            string regionPath = Path.Combine(basePath, "region");
            string imageFile = string.Empty;
            switch (index.Category)
            {
                case ResourceCategory.NetDrive:
                    imageFile = Path.Combine(nPath, index.ID);
                    break;
                case ResourceCategory.Remote:
                    imageFile = Path.Combine(rPath, index.ID);
                    break;
                case ResourceCategory.Provinces:
                    imageFile = Path.Combine(pPath, index.ID);
                    break;
                case ResourceCategory.Regional:
                    imageFile = Path.Combine(regionPath, index.ID);
                    break;
                case ResourceCategory.School:
                    imageFile = Path.Combine(sPath, index.ID);
                    break;
                // For any other category the path stays empty. File.Exists returns false for an
                // empty path, so nothing is deleted.
                default:
                    break;
            }
            if (File.Exists(imageFile))
            {
                try
                {
                    // A failed delete is logged and swallowed, so callers never get an exception
                    // from this step.
                    File.Delete(imageFile);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(String.Format("DelThumbCache Error[{0}].", ex.Message));
                }
            }
        }
        /// <summary>
        /// 下载素材、资源库、校本资源,教材、试卷的缩略图
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public String DownloadThumbnail(ResourceIndex index)
        {
            // Returns the local path of the saved thumbnail, or String.Empty when any step throws.
            // Errors are logged and not rethrown.
            try
            {
                string url = string.Empty;
                // Private-drive items take their address from the School category; every other
                // category passes its own category. Both calls use the same fixed arguments, 120
                // and 90.
                if (index.Category == ResourceCategory.NetDrive)
                {
                    url = ResourceAccess.GetRemotalThumbnailAddress(index.ID, ResourceCategory.School, false, 120, 90);
                }
                else
                {
                    url = ResourceAccess.GetRemotalThumbnailAddress(index.ID, index.Category, false, 120, 90);
                }

                //将缩略图保存到本地，保存到热点资源根目录的thumb目录下
                string thumbPath = Path.Combine(DirectoryStructure.ResourcesPath, "thumb");
                // Every category folder is created on each call, not only the one this index
                // needs. This keeps the layout that DelThumbCache builds its paths against.
                if (!Directory.Exists(thumbPath))
                {
                    Directory.CreateDirectory(thumbPath);
                }
                string nPath = Path.Combine(thumbPath, "netDrive");
                if (!Directory.Exists(nPath))
                {
                    Directory.CreateDirectory(nPath);
                }
                string rPath = Path.Combine(thumbPath, "remote");
                if (!Directory.Exists(rPath))
                {
                    Directory.CreateDirectory(rPath);
                }
                string pPath = Path.Combine(thumbPath, "province");
                if (!Directory.Exists(pPath))
                {
                    Directory.CreateDirectory(pPath);
                }
                string regionPath = Path.Combine(thumbPath, "region");
                if (!Directory.Exists(regionPath))
                {
                    Directory.CreateDirectory(regionPath);
                }
                string sPath = Path.Combine(thumbPath, "school");
                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                }
                string imageFile = string.Empty;
                switch (index.Category)
                {
                    case ResourceCategory.NetDrive:
                        imageFile = Path.Combine(nPath, index.ID);
                        break;
                    case ResourceCategory.Remote:
                        imageFile = Path.Combine(rPath, index.ID);
                        break;
                    case ResourceCategory.Regional:
                        imageFile = Path.Combine(regionPath, index.ID);
                        break;
                    case ResourceCategory.Provinces:
                        imageFile = Path.Combine(pPath, index.ID);
                        break;
                    case ResourceCategory.School:
                        imageFile = Path.Combine(sPath, index.ID);
                        break;
                    // For any category not listed, imageFile stays empty and the download fails on
                    // the empty path. The catch logs the error and String.Empty is returned.
                    default:
                        break;

                }
                // The file is saved under the resource ID with no extension, replacing any earlier
                // thumbnail with that name.
                WebClient wb = new WebClient();
                wb.DownloadFile(url, imageFile);
                return imageFile;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(String.Format("DataAccess DownloadThumbnail Error[{0}].", ex.Message));
            }
            return String.Empty;
        }

        /// <summary>
        /// 是否是功能性素材，预设资源在这四种情况有单独的内容
        /// 1、新增资料
        /// 2、读书得法
        /// 3、酷读
        /// 4、媒体检索
        /// </summary>
        public Boolean IsOperationPassageLink(ResourceIndex index)
        {
            // A null index gives false. Otherwise the result is true only when the ID equals one
            // of the four constant IDs, compared ordinally and case-sensitively.
            bool isOpenLink = false;

            if (index != null)
            {
                if (index.ID == READTRACKPASSAGE_ID || index.ID == IMPORT_NEW_RESOURCE_ID
                   || index.ID == KUDOU_ID || index.ID == MediaRetrieval_ID)
                {
                    isOpenLink = true;
                }
            }

            return isOpenLink;
        }

        /// <summary>
        /// 依据种别获取资源是否存在
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public bool ResourceExist(ResourceCategory category)
        {
            // Reads the flags cached by the Instance getter instead of asking ResourceAccess
            // again. NetDrive, Remote and any other category fall to default and return false.
            switch (category)
            {
                case ResourceCategory.mileFen:
                    {
                        return _isPresetResorucesExist;
                    }

                case ResourceCategory.School:
                    {
                        return _isSchoolResourceDisplay;
                    }

                case ResourceCategory.Regional:
                    {
                        return _isRegionalResorucesDisplay;
                    }

                case ResourceCategory.Provinces:
                    {
                        return _isProvinceResourceDisplay;
                    }

                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// 依据条件获取教材列表
        /// </summary>
        /// <param name="category"></param>
        /// <param name="gradeId"></param>
        /// <param name="subjectId"></param>
        /// <param name="volumnId"></param>
        /// <returns></returns>
        public List<BookIndex> GetBooks(ResourceCategory category, String gradeId, String subjectId, String volumnId)
        {
            // Picks the source list by category, then filters on whichever of the grade, subject
            // and volume IDs are non-empty. A null or empty ID means no filter on that field.
            List<BookIndex> books = new List<BookIndex>();
            List<BookIndex> filterBooksCopy = new List<BookIndex>();
            //教材、试卷
            switch (category)
            {
                //校本资源
                case ResourceCategory.School:
                    {
                        // Libraries are read through Instance, so each one is loaded lazily on the
                        // first request for its category.
                        filterBooksCopy = Instance.SchoolBookLibrary.Books;
                        break;
                    }
                //省市自治县资源
                case ResourceCategory.Regional:
                    {
                        filterBooksCopy = Instance.RegionalLibrary.Books;
                        break;
                    }
                case ResourceCategory.Remote:
                    {
                        filterBooksCopy = Instance.RemoteLibrary.Books;
                        break;
                    }
                case ResourceCategory.Provinces:
                    {
                        filterBooksCopy = Instance.ProvinceLibrary.Books;
                        break;
                    }
                //预设资源
                case ResourceCategory.mileFen:
                    {
                        filterBooksCopy = Instance.PresetResourcesLibrary.Books;
                        break;
                    }
                // NetDrive and any unlisted category use the private-drive library.
                default:
                    {
                        filterBooksCopy = Instance.BookLibrary.Books;
                        break;
                    }
            }


            // The eight branches cover every combination of empty and non-empty IDs, so books is
            // always assigned. With no filters the library's own list is returned, not a copy, so
            // changing the result changes the cached library; every other branch returns a new
            // list.
            if (String.IsNullOrEmpty(gradeId) && String.IsNullOrEmpty(subjectId) && String.IsNullOrEmpty(volumnId))
            {
                books = filterBooksCopy;
            }
            else if (!String.IsNullOrEmpty(gradeId) && String.IsNullOrEmpty(subjectId) && String.IsNullOrEmpty(volumnId))
            {
                books = filterBooksCopy.Where(item => item.Grade == gradeId).ToList();
            }
            else if (!String.IsNullOrEmpty(gradeId) && !String.IsNullOrEmpty(subjectId) && String.IsNullOrEmpty(volumnId))
            {
                books = filterBooksCopy.Where(item => item.Grade == gradeId && item.Subject == subjectId).ToList();
            }
            else if (!String.IsNullOrEmpty(gradeId) && String.IsNullOrEmpty(subjectId) && !String.IsNullOrEmpty(volumnId))
            {
                books = filterBooksCopy.Where(item => item.Grade == gradeId && item.Volumn == volumnId).ToList();
            }
            else if (!String.IsNullOrEmpty(gradeId) && !String.IsNullOrEmpty(subjectId) && !String.IsNullOrEmpty(volumnId))
            {
                // With all three IDs set, a book must match grade, subject and volume exactly,
                // using ordinal, case-sensitive string equality.
                books = filterBooksCopy.Where(item => item.Grade == gradeId && item.Subject == subjectId && item.Volumn == volumnId).ToList();
            }
            else if (String.IsNullOrEmpty(gradeId) && !String.IsNullOrEmpty(subjectId) && String.IsNullOrEmpty(volumnId))
            {
                books = filterBooksCopy.Where(item => item.Subject == subjectId).ToList();
            }
            else if (String.IsNullOrEmpty(gradeId) && !String.IsNullOrEmpty(subjectId) && !String.IsNullOrEmpty(volumnId))
            {
                books = filterBooksCopy.Where(item => item.Subject == subjectId && item.Volumn == volumnId).ToList();
            }
            else if (String.IsNullOrEmpty(gradeId) && String.IsNullOrEmpty(subjectId) && !String.IsNullOrEmpty(volumnId))
            {
                books = filterBooksCopy.Where(item => item.Volumn == volumnId).ToList();
            }

            return books;
        }

        /// <summary>
        /// 根据教材编码获取年级
        /// </summary>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        public Grade GetGradeByBookCode(string bookCode)
        {
            // The first two characters of the code form the grade ID, so a shorter code makes
            // Substring throw. Example: "010203" gives "01". First throws if no grade in the
            // private-drive library has that ID.
            Grade grade = null;
            string gradeId = bookCode.Substring(0, 2);
            List<Grade> targetGrades = BookLibrary.Grades.Where(item => item.ID == gradeId).ToList();
            grade = targetGrades.First();
            return grade;
        }

        /// <summary>
        /// 根据教材编码获取学科
        /// </summary>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        public Subject GetSubjectByBookCode(string bookCode)
        {
            // Characters three and four form the subject ID, so the code needs at least four
            // characters; "010203" looks up "02". First throws when nothing matches.
            Subject subject = null;
            string subjectId = bookCode.Substring(2, 2);
            List<Subject> targetSubjects = BookLibrary.Subjects.Where(item => item.ID == subjectId).ToList();
            subject = targetSubjects.First();
            return subject;
        }

        /// <summary>
        /// 根据教材编码获取册别
        /// </summary>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        public Volumn GetVolumnByBookCode(string bookCode)
        {
            // Characters five and six form the volume ID, so the code needs at least six
            // characters; "010203" looks up "03". First throws when nothing matches.
            Volumn volumn = null;
            string volumnId = bookCode.Substring(4, 2);
            List<Volumn> targetVolumns = BookLibrary.Volumns.Where(item => item.ID == volumnId).ToList();
            volumn = targetVolumns.First();
            return volumn;
        }

        /// <summary>
        /// Card resources are fetched as objects and every other type as a file under the given
        /// category; both report progress to OnResourceProgressHandler. An exception from either
        /// call is logged and not rethrown.
        /// </summary>
        public void DownLoad(ResourceIndex indexInfo, ResourceCategory category)
        {
            try
            {
                switch (indexInfo.ResourceType)
                {
                    case ResourceType.CARD:
                        ResourceAccess.GetResourceObject(indexInfo, new OnResourceProgress(OnResourceProgressHandler), true, null);
                        break;
                    default:
                        ResourceAccess.GetResourceFile(category, indexInfo.ID, string.Empty, new OnResourceProgress(OnResourceProgressHandler), null, 100);
                        break;
                }

            }
            catch (Exception ex)
            {
                Logger.Log.Error(String.Format("DownLoad 网络资源下载异常,Error[{0}].", ex.Message));
            }
        }

        /// <summary>
        /// Returns null when either argument is empty. Otherwise it starts with a placeholder unit
        /// carrying ucode and the name "Undefined". It replaces that placeholder with the first
        /// unit of the private-drive book whose Code equals ucode. If the book, its units or a
        /// match is missing, the placeholder is returned.
        /// </summary>
        public Model.Unit GetUnit(string bookCode, string ucode)
        {
            Unit unit = null;
            if (!string.IsNullOrEmpty(bookCode) && !string.IsNullOrEmpty(ucode))
            {
                unit = new Unit() { Code = ucode, Name = "Undefined" };
                Book targetBook = ResourceAccess.GetBookInfo(ResourceCategory.NetDrive, bookCode, false, false);
                if (targetBook != null && null != targetBook.Units)
                {
                    List<Unit> targetUnits = targetBook.Units.Where(u => u.Code == ucode).ToList();
                    if (targetUnits.Count > 0)
                    {
                        Unit targeUnit = targetUnits.First();
                        // A null element in the unit list also leaves the placeholder in place.
                        unit = (targeUnit == null) ? unit : targeUnit;
                    }

                }
            }
            return unit;
        }

        /// <summary>
        /// 获取资源后缀
        /// </summary>
        /// <param name="resType">资源类型</param>
        /// <returns></returns>
        public string GetExtension(ResourceType resType)
        {
            // Doc and Document both map to ".doc". Undefined and any type not listed map to an
            // empty string.
            switch (resType)
            {
                case ResourceType.Undefined:
                    return string.Empty;
                case ResourceType.Audio:
                    return ".mp3";
                case ResourceType.Doc:
                    return ".doc";
                case ResourceType.Document:
                    return ".doc";
                case ResourceType.Excel:
                    return ".xls";
                case ResourceType.Flash:
                    return ".swf";
                case ResourceType.Image:
                    return ".jpg";
                case ResourceType.CARD:
                    return ".card";
                case ResourceType.Pages:
                    return ".page";
                case ResourceType.Pdf:
                    return ".pdf";
                case ResourceType.PPT:
                    return ".ppt";
                case ResourceType.Text:
                    return ".txt";
                case ResourceType.Video:
                    return ".avi";
                default:
                    return string.Empty;

            }
        }

        public void OnResourceProgressHandler(string id, int action, int progress, int status, object userData)
        {
            try
            {
                string message = string.Empty;
                switch (status)
                {
                    case 1:
                        progress.ToString();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(String.Format("OnResourceProgressHandler 异常处理错误 DownLoadingThumbPictureList.Remove(pic),Error[{0}].", ex.Message));
            }
        }
        /// <summary>
        /// 获取文件的类别
        /// </summary>
        /// <param name="filePath">文件的路径</param>
        /// <returns>文件类型</returns>
        public FileItemType GetFileExtensionType(string filePath)
        {
            // FileInfo.Extension keeps the leading dot and is lowercased here, so "Report.PDF"
            // becomes ".pdf" and maps to DocPPT. A name with no extension yields an empty string
            // and falls through to Other. FileInfo throws for a null or empty path.
            FileInfo info = new FileInfo(filePath);
            string extension = info.Extension.ToLower();
            switch (extension)
            {
                case ".jpeg":
                case ".jpg":
                case ".bmp":
                case ".png":
                case ".gif":
                    {
                        return FileItemType.Image;
                    }
                case ".txt":
                case ".xls":
                case ".xlsx":
                case ".rtf":
                case ".chm":
                case ".pps":
                case ".ppsx":
                case ".gsp":
                    {
                        return FileItemType.Doc;
                    }
                // PDF is grouped with the presentation types here, not with Doc.
                case ".ppt":
                case ".pptx":
                case ".pdf":
                    {
                        return FileItemType.DocPPT;
                    }

                case ".doc":
                case ".docx":
                    {
                        return FileItemType.DocWord;
                    }

                case ".html":
                case ".mht":
                case ".htm":
                    {
                        return FileItemType.DocHTML;
                    }
                case ".avi":
                case ".wmv":
                case ".mp4":
                case ".3gp":
                case ".rmvb":
                case ".asf":
                case ".mpeg":
                case ".rm":
                case ".mpg":
                case ".mpeg4":
                case ".mov":
                case ".vob":
                case ".mkv":
                    {
                        return FileItemType.Video;
                    }
                case ".flv":
                case ".swf":
                    {
                        return FileItemType.Flash;
                    }
                case ".mp3":
                case ".wma":
                case ".wav":
                case ".ogg":
                case ".ape":
                case ".mid":
                case ".midi":
                    {
                        return FileItemType.Audio;
                    }
                case ".card":
                    {
                        return FileItemType.StandardCard;
                    }
                case ".page":
                    {
                        return FileItemType.Page;
                    }
                case ".zip":
                    {
                        return FileItemType.Zip;
                    }
                case ".rar":
                    {
                        return FileItemType.Rar;
                    }
                // ".iso" is classed as a standard card package, not as an archive like ".zip" or
                // ".rar".
                case ".iso":
                    {
                        return FileItemType.StandardCardPackage;
                    }
                default:
                    {
                        return FileItemType.Other;
                    }
            }
        }

        #endregion
    }
}
