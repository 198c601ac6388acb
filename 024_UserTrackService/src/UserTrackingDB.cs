/*
 * Records product usage in a SQLite data file that sits beside the executing assembly, through one
 * IDBAccess connection held in a static field and shared by every instance. Each write method
 * fills a parameter list obtained from InitParamtersList, runs one of the insert or update
 * statements held in the constants below, reads back the new row id, and clears the list in a
 * finally block. Session rows are inserted with an empty EndTime, then closed or amended later by
 * conditional updates keyed on ClientSN, SessionID and ApplicationID. Writes that span several
 * statements run inside a transaction, and the two that combine several inserts also hold a lock.
 * Read and delete methods build SQL text with single quotes doubled and return DataTables or row
 * counts, while a Status column in the product, hardware and software tables is read at 0 and
 * flipped by the Update...Status methods.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Data.SQLite;

using Utils;
using Model;


namespace UserTrackService
{
    /// <summary>
    /// Holds no per-instance data except a lock object and the file name, so all instances read and
    /// write the same database once the first constructor has opened it.
    /// </summary>
    public class UserTrackingDB
    {
        #region 成员
        /// <summary>
        /// Static, so the first successful constructor opens the connection and every later
        /// instance reuses it; it stays null if opening failed, and the next constructor then tries
        /// again.
        /// </summary>
        private static IDBAccess dbConnection = null;

        private const string DB_PASSWORD = "";

        /// <summary>
        /// Lock taken by FileUsage and RegisterProduct around their transactions; it is an instance
        /// field, so it orders calls made through the same UserTrackingDB object.
        /// </summary>
        private object transactionObj = new object();

        /// <summary>
        /// File name only; the constructor joins it to the directory of the executing assembly.
        /// </summary>
        private string DB_FILE_NAME = "UserTrackData.dat";

        #endregion

        /// <summary>
        /// Insert for one feature event; FeatureTrack fills every parameter, and SessionLogin
        /// reuses it to log login changes.
        /// </summary>
        public const string Insert_FeatureTrack = @"Insert Into FeatureTrack (
                    [ClientSN],
                    [SessionID],
                    [TimeStamp],
                    [ApplicationID],
                    [UserName],
                    [Module],
                    [Action],
                    [Data])
                Values (
                    @ClientSN,
                    @SessionID,
                    @TimeStamp,
                    @ApplicationID,
                    @UserName,
                    @Module,
                    @Action,
                    @Data)";
        /// <summary>
        /// Session insert shared by SessionStart (Operation 1, EndTime left empty) and
        /// SessionSwitch (Operation 3, both times set, Data holding the target application id as
        /// integer text).
        /// </summary>
        public const string Insert_UserSession = @"Insert Into UserSession (
                    [ClientSN],
                    [SessionID],
                    [Operation],
                    [StartTime],
                    [EndTime],
                    [ApplicationID],
                    [Grade],
                    [Subject],
                    [BookCode],
                    [Data])
                Values (
                    @ClientSN,
                    @SessionID,
                    @Operation,
                    @StartTime,
                    @EndTime,
                    @ApplicationID,
                    @Grade,
                    @Subject,
                    @BookCode,
                    @Data)";
        /// <summary>
        /// Usage row whose generated id is reused as the Id of the matching FileIndexInfo row,
        /// which is how the two tables are joined and deleted together.
        /// </summary>
        public const string Insert_FileUsage = @"Insert Into [FileUsage] (
                    [ClientSN],
                    [SessionID],
                    [TimeStamp],
                    [ApplicationID],
                    [Module],
                    [FileId],
                    [FileCategory],
                    [FileType],
                    [FileUsage],
                    [Operation])
                Values (
                    @ClientSN,
                    @SessionID,
                    @TimeStamp,
                    @ApplicationID,
                    @Module,
                    @FileId,
                    @FileCategory,
                    @FileType,
                    @FileUsage,
                    @Operation)";
        /// <summary>
        /// Id is supplied by the caller rather than generated, so each index row carries the id of
        /// the FileUsage row it describes.
        /// </summary>
        public const string Insert_FileIndexInfo = @"Insert Into [FileIndexInfo] (
                    [Id],
                    [Grade],
                    [Subject],
                    [Volumn],
                    [Publisher],
                    [BookCode],
                    [RefField1],
                    [RefField2])
                Values (
                    @Id,
                    @Grade,
                    @Subject,
                    @Volumn,
                    @Publisher,
                    @BookCode,
                    @RefField1,
                    @RefField2)";
        /// <summary>
        /// Product row for one ClientSN; RegisterProduct deletes any earlier rows for that ClientSN
        /// before running this, so a client keeps one current registration.
        /// </summary>
        public const string Insert_ProductInfo = @"Insert Into [ProductInfo] (
                    [ClientSN],
                    [RegisterTime],
                    [FirstUseTime],
                    [ProductID],
                    [ProductVersion],
                    [ProductBranch],
                    [ServerAddress],
                    [Village],
                    [Province],
                    [City],
                    [School],
                    [Class],
                    [Grade])
                Values (
                    @ClientSN,
                    @RegisterTime,
                    @FirstUseTime,
                    @ProductID,
                    @ProductVersion,
                    @ProductBranch,
                    @ServerAddress,
                    @Village,
                    @Province,
                    @City,
                    @School,
                    @Class,
                    @Grade)";
        public const string Insert_HardwareInfo = @"Insert Into [ClientHardwareInfo] (
                    [ClientSN],
                    [DongleSN],
                    [SoftwareSN],
                    [ComputerInfo],
                    [CPUSN],
                    [HarddiskSN],
                    [MACAddr])
                Values (
                    @ClientSN,
                    @DongleSN,
                    @SoftwareSN,
                    @ComputerInfo,
                    @CPUSN,
                    @HarddiskSN,
                    @MACAddr)";
        /// <summary>
        /// One row per installed software item; RegisterProduct runs it once for each list entry.
        /// </summary>
        public const string Insert_SoftwareInfo = @"Insert Into [ClientSoftwareInfo] (
                    [ClientSN],
                    [Software],
                    [InstallPath],
                    [Version])
                Values (
                    @ClientSN,
                    @Software,
                    @InstallPath,
                    @Version)";
        /// <summary>
        /// Only the stack trace of an exception is stored, with the usual session keys and
        /// timestamp.
        /// </summary>
        public const string Insert_ExceptionData = @"Insert Into [ExceptionData] (
                    [ClientSN],
                    [SessionID],
                    [TimeStamp],
                    [ApplicationID],
                    [StackTrace])
                Values (
                    @ClientSN,
                    @SessionID,
                    @TimeStamp,
                    @ApplicationID,
                    @StackTrace)";
        /// <summary>
        /// File record for a session; its Offset column is set later by UpdateUserTrackFile, and
        /// rows of unwanted types are removed by GetFilesInfo.
        /// </summary>
        public const string Insert_TrackFile = @"Insert Into [UserTrackFile] (
                    [ClientSN],
                    [SessionID],
                    [ApplicationID],
                    [UserName],
                    [FileLocation],
                    [FileType],
                    [Data])
                Values (
                    @ClientSN,
                    @SessionID,
                    @ApplicationID,
                    @UserName,
                    @FileLocation,
                    @FileType,
                    @Data)";
        /// <summary>
        /// Sets the user name on every session row matching the three keys; the session inserts do
        /// not set UserName, so this is the only shown write to that column.
        /// </summary>
        public const string Update_UserSession_UserName = "Update [UserSession] Set [UserName] = @UserName Where [ClientSN] = @ClientSN And [SessionID] = @SessionID And [ApplicationID] = @ApplicationID";
        /// <summary>
        /// The EndTime = '' condition touches only rows written by SessionStart, which inserts an
        /// empty EndTime; switch rows already carry an end time and are left alone, and a second
        /// SessionEnd for the same session changes nothing.
        /// </summary>
        public const string Update_UserSession_EndTime = "Update [UserSession] Set [EndTime] = @EndTime Where [ClientSN] = @ClientSN And [SessionID] = @SessionID And [ApplicationID] = @ApplicationID AND [EndTime] = ''";
        /// <summary>
        /// Updates the three book fields only while at least one of them is still empty, and then
        /// overwrites all three together; once all are filled, later calls do nothing.
        /// </summary>
        public const string Update_SessionStart = @"Update 
                [UserSession] 
            Set 
                [Grade] = @Grade , [Subject] = @Subject ,[BookCode] = @BookCode 
            WHERE 
                [ClientSN] = @ClientSN 
            AND 
                [SessionID] = @SessionID
            AND
                [ApplicationID] = @ApplicationID
            AND 
                ([Grade] = '' OR [Subject] = '' OR [BookCode] = '')";


        /// <summary>
        /// Composite format string with the three values inside single-quoted literals, so callers
        /// must pass them through ReplaceQuotes first.
        /// </summary>
        public const string Get_ClientSN = "Select [ClientSN] From [ProductInfo] Where [ProductID]= '{0}' And [ProductVersion] = '{1}' And [ProductBranch] = '{2}'";

        /// <summary>
        /// Opens the shared connection only on first construction; later instances skip both the
        /// file check and the open.
        /// </summary>
        public UserTrackingDB()
        {
            if (dbConnection == null)
            {
                // GetFullPath normalises the assembly location before its directory is taken.
                string entryPath = Path.GetFullPath(Assembly.GetExecutingAssembly().Location);
                // The database sits in the assembly's directory.
                string dbPath = Path.Combine(Path.GetDirectoryName(entryPath), this.DB_FILE_NAME);

                //判断文件是否存在
                if (!File.Exists(dbPath))
                    throw new FileNotFoundException("用户数据库未找到，请重新安装软件！");

                // An open failure is only logged, leaving dbConnection null for the next
                // constructor to retry.
                try
                {
                    dbConnection = new DBAccess(dbPath, UserTrackingDB.DB_PASSWORD);
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Debug("Load UserDataDB Failed!", ex);
                }
            }
        }

        #region Public Methods
        /// <summary>
        /// Returns the ClientSN of the first ProductInfo row matching all three values, or an empty
        /// string when no row matches.
        /// </summary>
        public string GetClientSN(string productId, string productVersion, string productBranch)
        {
            string clientSN = "";

            // Each value has its quotes doubled so a value such as O'Neil becomes O''Neil and
            // stays inside its literal; a null value formats as an empty string.
            string strSql = string.Format(Get_ClientSN, UserTrackingDB.ReplaceQuotes(productId), UserTrackingDB.ReplaceQuotes(productVersion), UserTrackingDB.ReplaceQuotes(productBranch));
            SQLiteDataReader reader = dbConnection.QuerySql(strSql);
            if (reader.Read())
                clientSN = reader["ClientSN"].ToString();

            return clientSN;
        }

        /// <summary>
        /// 记录产品功能使用信息
        /// </summary>
        /// <param name="clientSN">产品序列号</param>
        /// <param name="sessionID">会话ID</param>
        /// <param name="applicationID">应用程序ID</param>
        /// <param name="userName">用户名</param>
        /// <param name="module">模块名</param>
        /// <param name="action">功能操作名</param>
        /// <param name="data">读入的数据</param>
        /// <param name="timeStamp">操作时间戳</param>
        /// <returns>产品功能使用记录ID（0：保存失败）</returns>
        public int FeatureTrack(string clientSN, string sessionID, EnumApplicationId applicationID,
                string userName, string module, string action, string data, DateTime timeStamp)
        {
            // The string returned here is passed to every AddParamter, to ExecuteSql and to
            // ParamtersClear, grouping the parameters for this one statement.
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@SessionID", sessionID, DbType.String);
            // Times are stored as fixed-width text with the year first, so text comparison and
            // ORDER BY follow time order.
            dbConnection.AddParamter(strSql, "@TimeStamp", timeStamp.ToString("yyyy-MM-dd HH:mm:ss"), DbType.String);
            // The application id is stored as the text of the enum's integer value; the other
            // queries compare ApplicationID in that same form.
            dbConnection.AddParamter(strSql, "@ApplicationID", ((int)applicationID).ToString(), DbType.String);
            dbConnection.AddParamter(strSql, "@UserName", userName, DbType.String);
            dbConnection.AddParamter(strSql, "@Module", module, DbType.String);
            dbConnection.AddParamter(strSql, "@Action", action, DbType.String);
            dbConnection.AddParamter(strSql, "@Data", data, DbType.String);

            // Failures are logged and swallowed, so the caller gets 0 instead of an exception.
            try
            {
                dbConnection.ExecuteSql(Insert_FeatureTrack, strSql);
                return dbConnection.GetIdentity();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
            finally
            {
                // Runs on success and failure alike so the parameters of this call never leak into
                // the next statement.
                dbConnection.ParamtersClear(strSql);
            }
            return 0;
        }

        /// <summary>
        /// 记录会话开始时的会话信息
        /// </summary>
        /// <param name="clientSN">产品序列号</param>
        /// <param name="sessionID">会话ID</param>
        /// <param name="applicationID">应用程序ID</param>
        /// <returns>会话使用记录ID（0：保存失败）</returns>
        public int SessionStart(string clientSN, string sessionID, EnumApplicationId applicationID,
                string grade, string subject, string bookCode, string data, DateTime startTime)
        {
            // Opens a session row with Operation 1 and an empty EndTime, which
            // Update_UserSession_EndTime later looks for.
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@SessionID", sessionID, DbType.String);
            dbConnection.AddParamter(strSql, "@Operation", 1, DbType.Int32);
            dbConnection.AddParamter(strSql, "@StartTime", startTime.ToString("yyyy-MM-dd HH:mm:ss"), DbType.String);
            dbConnection.AddParamter(strSql, "@EndTime", "", DbType.String);
            dbConnection.AddParamter(strSql, "@ApplicationID", ((int)applicationID).ToString(), DbType.String);
            dbConnection.AddParamter(strSql, "@Grade", grade, DbType.String);
            dbConnection.AddParamter(strSql, "@Subject", subject, DbType.String);
            dbConnection.AddParamter(strSql, "@BookCode", bookCode, DbType.String);
            dbConnection.AddParamter(strSql, "@Data", data, DbType.String);

            // Like FeatureTrack, a failed insert is logged and reported as 0.
            try
            {
                dbConnection.ExecuteSql(Insert_UserSession, strSql);
                return dbConnection.GetIdentity();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
            return 0;
        }

        /// <summary>
        /// 记录会话登录
        /// </summary>
        /// <param name="clientSN">产品序列号</param>
        /// <param name="sessionID">会话ID</param>
        /// <param name="applicationID">应用程序ID</param>
        /// <param name="userName">用户名</param>
        /// <param name="timeStamp">操作时间戳</param>
        public void SessionLogin(string clientSN, string sessionID, EnumApplicationId applicationID, string userName, DateTime timeStamp)
        {
            // Parameter order differs from the SQL text; binding is by name, so only the names
            // must match.
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@UserName", userName, DbType.String);
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@SessionID", sessionID, DbType.String);
            dbConnection.AddParamter(strSql, "@ApplicationID", ((int)applicationID).ToString(), DbType.String);

            // No catch here, so a failed update propagates to the caller; the parameter list is
            // still cleared.
            try
            {
                dbConnection.ExecuteSql(Update_UserSession_UserName, strSql);

                // An empty or null user name is logged as a logout, any other name as a login,
                // both under the module name LoginChangedClass; FeatureTrack swallows its own
                // errors, so logging never makes this method throw.
                if (string.IsNullOrEmpty(userName))
                {
                    FeatureTrack(clientSN, sessionID, applicationID, userName, EnumApplicationId.LoginChangedClass.ToString(), "登出", "", timeStamp);
                }
                else
                {
                    FeatureTrack(clientSN, sessionID, applicationID, userName, EnumApplicationId.LoginChangedClass.ToString(), "登录", "", timeStamp);
                }
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
        }

        /// <summary>
        /// 记录会话切换
        /// </summary>
        /// <param name="clientSN">产品序列号</param>
        /// <param name="sessionID">会话ID</param>
        /// <param name="toApplicationId">切换目标应用程序ID</param>
        /// <param name="fromApplicationId">切换来源应用程序ID</param>
        /// <param name="fromAppStartTime">切换来源应用程序使用开始时间</param>
        /// <param name="fromAppEndTime">切换来源应用程序使用结束时间</param>
        /// <returns>会话使用记录ID（-1：保存失败）</returns>
        public int SessionSwitch(string clientSN, string sessionID, EnumApplicationId fromApplicationId, EnumApplicationId toApplicationId,
                string grade, string subject, string bookCode, DateTime fromAppStartTime, DateTime fromAppEndTime)
        {
            // Writes a closed session row for the application being left: ApplicationID is the
            // source, both times are set, Operation is 3 and Data holds the target application's
            // integer as text, which ContainsSessionEnd later searches for.
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@SessionID", sessionID, DbType.String);
            dbConnection.AddParamter(strSql, "@Operation", 3, DbType.Int32);
            dbConnection.AddParamter(strSql, "@StartTime", fromAppStartTime.ToString("yyyy-MM-dd HH:mm:ss"), DbType.String);
            dbConnection.AddParamter(strSql, "@EndTime", fromAppEndTime.ToString("yyyy-MM-dd HH:mm:ss"), DbType.String);
            dbConnection.AddParamter(strSql, "@ApplicationID", ((int)fromApplicationId).ToString(), DbType.String);
            dbConnection.AddParamter(strSql, "@Grade", grade, DbType.String);
            dbConnection.AddParamter(strSql, "@Subject", subject, DbType.String);
            dbConnection.AddParamter(strSql, "@BookCode", bookCode, DbType.String);
            dbConnection.AddParamter(strSql, "@Data", ((int)toApplicationId).ToString(), DbType.String);

            // Errors are not caught here, so the caller sees the exception; the list is cleared
            // either way.
            try
            {
                dbConnection.ExecuteSql(Insert_UserSession, strSql);
                return dbConnection.GetIdentity();
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
        }

        /// <summary>
        /// 记录会话结束时间
        /// </summary>
        /// <param name="clientSN">产品序列号</param>
        /// <param name="sessionID">会话ID</param>
        /// <param name="applicationID">应用程序ID</param>
        /// <param name="endTime">会话结束时间</param>
        public void SessionEnd(string clientSN, string sessionID, EnumApplicationId applicationID, DateTime endTime)
        {
            // Fills EndTime on the still-open row of this session and application; rows already
            // closed are excluded by the statement.
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@EndTime", endTime.ToString("yyyy-MM-dd HH:mm:ss"), DbType.String);
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@SessionID", sessionID, DbType.String);
            dbConnection.AddParamter(strSql, "@ApplicationID", ((int)applicationID).ToString(), DbType.String);

            try
            {
                dbConnection.ExecuteSql(Update_UserSession_EndTime, strSql);
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
        }

        /// <summary>
        /// 记录资源使用信息
        /// </summary>
        /// <param name="clientSN">产品序列号</param>
        /// <param name="sessionId">会话ID</param>
        /// <param name="applicationID">应用程序ID</param>
        /// <param name="module">模块名</param>
        /// <param name="fileIndexInfo">资源索引信息</param>
        /// <param name="operation">操作（7：显示/下载/拷贝...）</param>
        /// <param name="timeStamp">操作时间戳</param>
        /// <returns>资源使用记录ID（-1：保存失败）</returns>
        public int FileUsage(string clientSN, string sessionId, EnumApplicationId applicationID,
                string module, ResourceIndex fileIndexInfo, int operation, DateTime timeStamp)
        {
            // Holds the instance lock for the whole transaction so the usage row and its index row
            // are written as a pair.
            lock (transactionObj)
            {
                int index;
                try
                {
                    dbConnection.BeginTransaction();

                    // The generated usage id; a value of 0 or below is returned at once and the
                    // index insert is skipped.
                    index = this.SaveFileUsage(clientSN, sessionId, applicationID, module, fileIndexInfo, operation, timeStamp);
                    if (index <= 0)
                    {
                        LogUtil.Log.Debug("SaveFileUsage failed!");
                        return index;
                    }

                    // Index info is only written when a book is attached, using the usage id so
                    // SelectFileUsage can LEFT JOIN the two rows.
                    if (fileIndexInfo.Book != null)
                        this.SaveFileIndexInfo(index, fileIndexInfo.Book.Grade, fileIndexInfo.Book.Subject, fileIndexInfo.Book.Volumn,
                            fileIndexInfo.Book.Publisher, fileIndexInfo.Book.Code, "", "");

                    dbConnection.CommitTransaction();

                    return index;
                }
                catch (Exception ex)
                {
                    // Any failure in either insert rolls both back and rethrows to the caller.
                    dbConnection.RollbackTransaction();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 记录资源使用信息
        /// </summary>
        /// <param name="clientSN">产品序列号</param>
        /// <param name="sessionID">会话ID</param>
        /// <param name="applicationID">应用程序ID</param>
        /// <param name="module">模块名</param>
        /// <param name="fileId">文件ID）</param>
        /// <param name="fileLocation">文件所在位置</param>
        /// <param name="fileExtension">文件扩展名</param>
        /// <param name="fileUsage">文件使用情况</param>
        /// <param name="operation">操作（7：显示/下载/拷贝...）</param>
        /// <param name="timeStamp">操作时间戳</param>
        /// <returns>资源使用记录ID（-1：保存失败）</returns>
        public int FileUsage(string clientSN, string sessionID, EnumApplicationId applicationID, string module, string fileId,
                string fileLocation, string fileExtension, ResourceUsage fileUsage, int operation, DateTime timeStamp)
        {
            // Wraps the loose file details into a ResourceIndex and delegates to the transactional
            // overload above.
            ResourceIndex idx = new ResourceIndex();
            // A null or empty id is replaced by a fixed id of sixteen dashed zero pairs, so the
            // FileId column never receives an empty value from this overload.
            if (string.IsNullOrEmpty(fileId))
                fileId = "00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00";
            idx.ID = fileId;
            idx.ResourceFile = fileLocation;
            idx.Usage = fileUsage;
            // The resource type is derived from the extension by ResourceIndex; the category is
            // not set here.
            idx.ResourceType = ResourceIndex.GetOriResourceTypeByExt(fileExtension);
            return this.FileUsage(clientSN, sessionID, applicationID, module, idx, operation, timeStamp);
        }

        /// <summary>
        /// Inserts one file record and returns its generated id, or 0 after logging when the insert
        /// fails.
        /// </summary>
        public int TrackFile(string clientSN, string sessionID, string userName, EnumApplicationId applicationID,
                string fileLocation, string fileType, string data, DateTime timeStamp)
        {
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@SessionID", sessionID, DbType.String);
            dbConnection.AddParamter(strSql, "@ApplicationID", ((int)applicationID).ToString(), DbType.String);
            dbConnection.AddParamter(strSql, "@UserName", userName, DbType.String);
            dbConnection.AddParamter(strSql, "@FileLocation", fileLocation, DbType.String);
            dbConnection.AddParamter(strSql, "@FileType", fileType, DbType.String);
            dbConnection.AddParamter(strSql, "@Data", data, DbType.String);

            try
            {
                dbConnection.ExecuteSql(Insert_TrackFile, strSql);
                return dbConnection.GetIdentity();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
            return 0;
        }

        /// <summary>
        /// 记录异常信息
        /// </summary>
        /// <param name="timeStamp">操作时间戳</param>
        public int Exception(string clientSN, string sessionID, EnumApplicationId applicationID, Exception exception, DateTime timeStamp)
        {
            // Stores exception.StackTrace as is; an exception object that was never thrown has a
            // null trace, which is passed to the parameter unchanged.
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@SessionID", sessionID, DbType.String);
            dbConnection.AddParamter(strSql, "@TimeStamp", timeStamp.ToString("yyyy-MM-dd HH:mm:ss"), DbType.String);
            dbConnection.AddParamter(strSql, "@ApplicationID", ((int)applicationID).ToString(), DbType.String);
            dbConnection.AddParamter(strSql, "@StackTrace", exception.StackTrace, DbType.String);

            // Unlike FeatureTrack, a failed insert is not caught and reaches the caller.
            try
            {
                dbConnection.ExecuteSql(Insert_ExceptionData, strSql);
                return dbConnection.GetIdentity();
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
        }

        /// <summary>
        /// 注册产品信息至数据库
        /// </summary>
        /// <param name="clientSN">产品序列号</param>
        /// <param name="productInfo">产品信息</param>
        /// <param name="hardwareInfo">计算机硬件信息</param>
        /// <param name="softwareInfo">计算机软件安装信息</param>
        public int RegisterProduct(string clientSN, ProductInfo productInfo, ComputerInfo hardwareInfo, ComputerSoftwareInfo softwareInfo)
        {
            // Replaces the registration for clientSN as one unit: delete the old product, hardware
            // and software rows, insert the product, then hardware and every software item.
            lock (transactionObj)
            {
                int ret = 0;
                try
                {
                    dbConnection.BeginTransaction();

                    // Clears previous rows first so re-registering the same ClientSN does not
                    // leave duplicates.
                    this.DeleteProductInfo(clientSN);
                    ret = this.SaveProductInfo(clientSN, productInfo);
                    // Hardware and software rows are written only when the product insert produced
                    // a positive id.
                    if (ret > 0)
                    {
                        this.SaveHardwareInfo(clientSN, productInfo.DongleSN, hardwareInfo);

                        // One insert per list entry; an empty list writes no software rows.
                        for (int i = 0; i < softwareInfo.SoftwaresList.Count; i++)
                            this.SaveSoftwareInfo(clientSN, softwareInfo.SoftwaresList[i]);
                    }

                    // The helper methods log and swallow their own failures, so a single failed
                    // helper insert still reaches this commit.
                    dbConnection.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // Errors that escape the helpers are logged and rolled back; ret keeps
                    // whatever id was set before the failure.
                    LogUtil.Log.Debug("注册产品信息失败!", ex);
                    dbConnection.RollbackTransaction();
                }
                return ret;
            }
        }

        /// <summary>
        /// 更新会话开始时的数据
        /// </summary>
        public void UpdateSessionStart(string clientSN, string sessionID, string grade, string subject, string bookCode)
        {
            // Book details are written only to the session row whose ApplicationID is
            // LoginChangedClass, and only while one of its book fields is empty.
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@Grade", grade, DbType.String);
            dbConnection.AddParamter(strSql, "@Subject", subject, DbType.String);
            dbConnection.AddParamter(strSql, "@BookCode", bookCode, DbType.String);
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@SessionID", sessionID, DbType.String);
            dbConnection.AddParamter(strSql, "@ApplicationID", ((int)EnumApplicationId.LoginChangedClass).ToString(), DbType.String);
            try
            {
                dbConnection.ExecuteSql(Update_SessionStart, strSql);
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
        }

        /// <summary>
        /// Returns every exception row of a session as a DataTable named exceptiondata, with cell
        /// values filled from their text form.
        /// </summary>
        public DataTable SelectExceptionData(string sessionID)
        {
            DataTable returnDt = null;
            string strSql = "SELECT * FROM [exceptiondata] WHERE [SessionID] = '" + ReplaceQuotes(sessionID) + "'";
            returnDt = this.ExecuteSelectSql(strSql, "exceptiondata");

            return returnDt;
        }

        /// <summary>
        /// Returns the count from QueryRecordCount for the delete.
        /// </summary>
        public int DeleteExceptionDataBySessionID(string sessionID)
        {
            int returnI = 0;
            string strSql = "DELETE FROM [exceptiondata] WHERE [SessionID]='" + ReplaceQuotes(sessionID) + "'";
            returnI = this.ExecuteSql(strSql);
            return returnI;
        }

        /// <summary>
        /// Returns every feature row of the session in a table named featuretrack.
        /// </summary>
        public DataTable SelectFeatureTrack(string sessionID)
        {
            DataTable returnDt = null;
            string strSql = "SELECT * FROM [featuretrack] WHERE [SessionID] = '" + ReplaceQuotes(sessionID) + "'";
            returnDt = this.ExecuteSelectSql(strSql, "featuretrack");

            return returnDt;
        }

        /// <summary>
        /// Deletes the session's feature rows and returns the count from QueryRecordCount.
        /// </summary>
        public int DeleteFeatureTrackBySessionID(string sessionID)
        {
            int returnI = 0;
            string strSql = "DELETE FROM [featuretrack] WHERE [SessionID]='" + ReplaceQuotes(sessionID) + "'";
            returnI = this.ExecuteSql(strSql);
            return returnI;
        }

        /// <summary>
        /// Finds index rows through the usage rows of the session, because index rows carry no
        /// SessionID of their own.
        /// </summary>
        public DataTable SelectFileIndexInfo(string sessionID)
        {
            DataTable returnDt = null;
            string strSql = "SELECT [fileindexinfo].* FROM [fileindexinfo] WHERE [fileindexinfo].[Id] IN (SELECT [fileusage].[Id] FROM [fileusage] WHERE [fileusage].[SessionID] = '" + ReplaceQuotes(sessionID) + "')";
            returnDt = this.ExecuteSelectSql(strSql, "fileindexinfo");

            return returnDt;
        }

        /// <summary>
        /// Must run before the session's usage rows are deleted; otherwise the subquery finds no
        /// ids and the index rows remain.
        /// </summary>
        public int DeleteFileIndexInfoBySessionID(string sessionID)
        {
            int returnI = 0;
            string strSql = "DELETE FROM [fileindexinfo] WHERE [fileindexinfo].[Id] IN (SELECT [Id] FROM [fileusage] WHERE [SessionID]='" + ReplaceQuotes(sessionID) + "')";
            returnI = this.ExecuteSql(strSql);
            return returnI;
        }

        /// <summary>
        /// LEFT JOIN keeps usage rows without a book; their Grade, Subject, Volumn, Publisher and
        /// BookCode come back empty.
        /// </summary>
        public DataTable SelectFileUsage(string sessionID)
        {
            DataTable returnDt = null;
            string strSql =
                string.Format(@"SELECT [fileusage].*, [fileindexinfo].[Grade], [fileindexinfo].[Subject], [fileindexinfo].[Volumn], [fileindexinfo].[Publisher], [fileindexinfo].[BookCode] FROM [fileusage] LEFT JOIN [fileindexinfo] ON [fileusage].Id = [fileindexinfo].Id WHERE [fileusage].[SessionID] = '{0}'", ReplaceQuotes(sessionID));
            returnDt = this.ExecuteSelectSql(strSql, "fileusage");

            return returnDt;
        }

        /// <summary>
        /// Deletes index rows before usage rows in one transaction, since the index rows are
        /// located through the usage rows; failures are logged and rolled back without rethrowing.
        /// </summary>
        public void DeleteFileUsageBySessionID(string sessionID)
        {
            try
            {
                dbConnection.BeginTransaction();

                dbConnection.ExecuteSql(string.Format("DELETE FROM [fileindexinfo] WHERE [fileindexinfo].[Id] IN (SELECT [Id] FROM [fileusage] WHERE [SessionID]='{0}')", ReplaceQuotes(sessionID)));
                dbConnection.ExecuteSql(string.Format("DELETE FROM [fileusage] WHERE [SessionID]='{0}'", ReplaceQuotes(sessionID)));

                dbConnection.CommitTransaction();
            }
            catch (Exception err)
            {
                LogUtil.Log.Debug(err);

                dbConnection.RollbackTransaction();
            }
        }

        /// <summary>
        /// Selects product rows by SessionID; the product insert above does not write that column.
        /// </summary>
        public DataTable SelectProductInfo(string sessionID)
        {
            DataTable returnDt = null;
            string strSql = "SELECT * FROM [productinfo] WHERE [SessionID] = '" + ReplaceQuotes(sessionID) + "'";
            returnDt = this.ExecuteSelectSql(strSql, "productinfo");

            return returnDt;
        }

        /// <summary>
        /// Deletes product rows by SessionID and returns the count from QueryRecordCount.
        /// </summary>
        public int DeleteProductInfoBySessionID(string sessionID)
        {
            int returnI = 0;
            string strSql = "DELETE FROM [productinfo] WHERE [SessionID]='" + ReplaceQuotes(sessionID) + "'";
            returnI = this.ExecuteSql(strSql);
            return returnI;
        }

        /// <summary>
        /// Returns every session row, of any application and operation, for the given SessionID.
        /// </summary>
        public DataTable SelectUserSession(string sessionID)
        {
            DataTable returnDt = null;
            string strSql = "SELECT * FROM [usersession] WHERE [SessionID] = '" + ReplaceQuotes(sessionID) + "'";
            returnDt = this.ExecuteSelectSql(strSql, "usersession");

            return returnDt;
        }

        /// <summary>
        /// Deletes all session rows for the SessionID and returns the count from QueryRecordCount.
        /// </summary>
        public int DeleteUserSessionBySessionID(string sessionID)
        {
            int returnI = 0;
            string strSql = "DELETE FROM [usersession] WHERE [SessionID]='" + ReplaceQuotes(sessionID) + "'";
            returnI = this.ExecuteSql(strSql);
            return returnI;
        }

        /// <summary>
        /// Lists only LoginChangedClass session rows, oldest first; ApplicationID is compared as
        /// the enum's integer text, matching how it is stored.
        /// </summary>
        public DataTable SelectSessionIDs()
        {
            DataTable returnDt = null;
            string strSql = "SELECT [ClientSN], [SessionID], [StartTime], [EndTime] FROM [usersession] WHERE [ApplicationID] = '" + ((int)EnumApplicationId.LoginChangedClass) + "' ORDER BY StartTime";
            returnDt = this.ExecuteSelectSql(strSql, "usersession");

            return returnDt;
        }

        /// <summary>
        /// Status 0 marks rows not yet flagged by UpdateProductInfoStatus.
        /// </summary>
        public DataTable SelectProductInfoData()
        {
            string strSql = "SELECT * FROM [ProductInfo] WHERE [Status] = 0";
            return this.ExecuteSelectSql(strSql, "ProductInfo");
        }

        /// <summary>
        /// Returns hardware rows still at Status 0.
        /// </summary>
        public DataTable SelectHardwareInfoData()
        {
            string strSql = "SELECT * FROM [ClientHardwareInfo] WHERE [Status] = 0";
            return ExecuteSelectSql(strSql, "ClientHardwareInfo");
        }

        /// <summary>
        /// Returns software rows still at Status 0.
        /// </summary>
        public DataTable SelectSoftwareInfoData()
        {
            string strSql = "SELECT * FROM [ClientSoftwareInfo] WHERE [Status] = 0";
            return ExecuteSelectSql(strSql, "ClientSoftwareInfo");
        }

        /// <summary>
        /// With the default true every row at 0 moves to 1, so SelectSoftwareInfoData stops
        /// returning them; false moves every row at 1 back to 0 so they are returned again.
        /// </summary>
        public int UpdateSoftwareInfoStatus(bool isUploed = true)
        {
            string strSql = "UPDATE [ClientSoftwareInfo] SET [Status] = 1 WHERE [Status] = 0";
            if (!isUploed)
            {
                strSql = "UPDATE [ClientSoftwareInfo] SET [Status] = 0 WHERE [Status] = 1";
            }

            return ExecuteSql(strSql);
        }

        /// <summary>
        /// Same 0-to-1 or 1-to-0 flip as UpdateSoftwareInfoStatus, for ProductInfo, and it also
        /// changes what GetProductInfoCounts reports.
        /// </summary>
        public int UpdateProductInfoStatus(bool isUploed = true)
        {
            string strSql = "UPDATE [ProductInfo] SET [Status] = 1 WHERE [Status] = 0";
            if (!isUploed)
            {
                strSql = "UPDATE [ProductInfo] SET [Status] = 0 WHERE [Status] = 1";
            }

            return ExecuteSql(strSql);
        }

        /// <summary>
        /// Same Status flip for hardware rows.
        /// </summary>
        public int UpdateHardwareInfoStatus(bool isUploed = true)
        {
            string strSql = "UPDATE [ClientHardwareInfo] SET [Status] = 1 WHERE [Status] = 0";
            if (!isUploed)
            {
                strSql = "UPDATE [ClientHardwareInfo] SET [Status] = 0 WHERE [Status] = 1";
            }

            return ExecuteSql(strSql);
        }

        /// <summary>
        /// Both values are numbers, so they are placed in the SQL text without quoting.
        /// </summary>
        public int UpdateUserTrackFile(int id, long offset)
        {
            string strSql = "UPDATE [UserTrackFile] SET [Offset]=" + offset + " WHERE [Id]=" + id;
            return ExecuteSql(strSql);
        }

        /// <summary>
        /// Used for statements whose affected-row count the caller returns.
        /// </summary>
        private int ExecuteSql(string strSql)
        {
            return dbConnection.QueryRecordCount(strSql);
        }

        /// <summary>
        /// Builds a DataTable by hand: one column per reader field with the reader's field type and
        /// name, then one row per record.
        /// </summary>
        private DataTable ExecuteSelectSql(string strSql, string tableName)
        {
            DataTable dt = new DataTable();
            dt.TableName = tableName;
            SQLiteDataReader dtReader = dbConnection.QuerySql(strSql);   //初始化SQLiteDataReader对象

            try
            {
                int fieldCount = dtReader.FieldCount;
                for (int i = 0; i < fieldCount; i++)
                {
                    DataColumn newColumn = new DataColumn();
                    newColumn.DataType = dtReader.GetFieldType(i);
                    newColumn.ColumnName = dtReader.GetName(i);
                    dt.Columns.Add(newColumn);
                }

                while (dtReader.Read())
                {
                    DataRow dr;
                    dr = dt.NewRow();
                    for (int i = 0; i < fieldCount; i++)
                    {
                        // Each cell is assigned its value's text form, and the DataRow converts
                        // that text to the column's type on assignment.
                        dr[i] = dtReader[i].ToString();
                    }
                    dt.Rows.Add(dr);
                    dr = null;
                }
                dtReader.Close();

                return dt;
            }
            catch (Exception ex)
            {
                // Rewraps any failure with the same message and keeps the original as the inner
                // exception.
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Counts product rows still at Status 0, returning 0 if the query yields no row.
        /// </summary>
        public int GetProductInfoCounts()
        {
            string strSql = "SELECT COUNT([ClientSN]) FROM [productinfo] WHERE [Status] = 0";
            SQLiteDataReader productInfoReader = dbConnection.QuerySql(strSql);
            if (productInfoReader.Read())
            {
                return int.Parse(productInfoReader[0].ToString());
            }

            return 0;
        }

        /// <summary>
        /// Returns each tracked file joined to its client's Province, City and School; file types
        /// listed in filetypes are deleted from UserTrackFile and also excluded from the result.
        /// </summary>
        public DataTable GetFilesInfo(string[] filetypes)
        {
            string strSql = "SELECT [UserTrackFile].*, [ProductInfo].[Province], [ProductInfo].[City], [ProductInfo].[School] " +
                "FROM  [UserTrackFile], [ProductInfo] " +
                "WHERE  [UserTrackFile].[ClientSN] =  [ProductInfo].[ClientSN] ";

            string delSql = "DELETE FROM [UserTrackFile] WHERE [UserTrackFile].[FileType] IN ({0})";

            // With an empty array no rows are deleted and no type filter is added.
            if (filetypes.Length > 0)
            {
                string filterSql = "";
                // Builds a quoted comma list; for { "a", "b'c" } it yields 'a','b''c', the last
                // item getting no trailing comma.
                for (int i = 0, l = filetypes.Length; i < l; i++)
                {
                    filterSql += "'" + ReplaceQuotes(filetypes[i]) + "'";
                    if (i != l - 1)
                        filterSql += ",";
                }

                strSql = strSql + string.Format(" AND [UserTrackFile].[FileType] NOT IN ({0})", filterSql);
                // The delete runs before the select, so rows of these types are removed
                // permanently, not just hidden from this result.
                dbConnection.ExecuteSql(string.Format(delSql, filterSql));
            }

            // Grouping by file Id returns each file once even when several ProductInfo rows share
            // its ClientSN.
            strSql = string.Format("{0} {1}", strSql, "GROUP BY [UserTrackFile].[Id]");
            return ExecuteSelectSql(strSql, "UserTrackFile");
        }

        /// <summary>
        /// Deletes one tracked file by Id and returns the count from QueryRecordCount; the backtick
        /// quoting is accepted by SQLite.
        /// </summary>
        public int DeleteFile(string id)
        {
            string strSql = "DELETE FROM `UserTrackFile` WHERE `Id`='" + ReplaceQuotes(id) + "'";
            return ExecuteSql(strSql);
        }

        /// <summary>
        /// Runs SQLite VACUUM, which rebuilds the database file and gives back space freed by
        /// deleted rows.
        /// </summary>
        public void Clean()
        {
            string strSql = "vacuum";
            dbConnection.ExecuteSql(strSql);
        }

        #endregion

        #region private methods
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; null is
        /// returned unchanged.
        /// </summary>
        private static string ReplaceQuotes(string s)
        {
            if (s == null)
                return s;
            return s.Replace("'", "''");
        }

        /// <summary>
        /// Clears all three registration tables for the ClientSN; a failure is logged and swallowed
        /// so RegisterProduct goes on to the inserts.
        /// </summary>
        private void DeleteProductInfo(string clientSN)
        {
            try
            {
                dbConnection.ExecuteSql("DELETE FROM [ProductInfo] WHERE ClientSN='" + ReplaceQuotes(clientSN) + "'");
                dbConnection.ExecuteSql("DELETE FROM [ClientHardwareInfo] WHERE ClientSN='" + ReplaceQuotes(clientSN) + "'");
                dbConnection.ExecuteSql("DELETE FROM [ClientSoftwareInfo] WHERE ClientSN='" + ReplaceQuotes(clientSN) + "'");
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("DeleteProductInfo Failed!", ex);
            }
        }

        /// <summary>
        /// FirstUseTime is the moment of registration, not a value from productInfo; location
        /// fields pass through FilterProductInfo.
        /// </summary>
        private int SaveProductInfo(string clientSN, ProductInfo productInfo)
        {
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@RegisterTime", productInfo.RegisterDate, DbType.String);
            dbConnection.AddParamter(strSql, "@FirstUseTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), DbType.String);
            dbConnection.AddParamter(strSql, "@ProductID", productInfo.ProductID, DbType.String);
            dbConnection.AddParamter(strSql, "@ProductVersion", productInfo.ProductVersion, DbType.String);
            dbConnection.AddParamter(strSql, "@ProductBranch", productInfo.ProductBranch, DbType.String);
            dbConnection.AddParamter(strSql, "@ServerAddress", productInfo.ServerAddress, DbType.String);
            dbConnection.AddParamter(strSql, "@Village", FilterProductInfo(productInfo.Village), DbType.String);
            dbConnection.AddParamter(strSql, "@Province", FilterProductInfo(productInfo.Province), DbType.String);
            dbConnection.AddParamter(strSql, "@City", FilterProductInfo(productInfo.City), DbType.String);
            dbConnection.AddParamter(strSql, "@School", FilterProductInfo(productInfo.School), DbType.String);
            dbConnection.AddParamter(strSql, "@Class", FilterProductInfo(productInfo.Class), DbType.String);
            dbConnection.AddParamter(strSql, "@Grade", FilterProductInfo(productInfo.Grade), DbType.String);

            // Stays 0 when the insert fails, which stops RegisterProduct from writing hardware and
            // software rows.
            int returnI = 0;
            try
            {
                dbConnection.ExecuteSql(Insert_ProductInfo, strSql);
                returnI = dbConnection.GetIdentity();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("SaveProductInfo Failed!", ex);
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
            return returnI;
        }

        /// <summary>
        /// Keeps only the text before the first '|' or '-': "A|B" gives "A", "X-Y|Z" gives "X",
        /// text without either is returned whole, and null or empty gives "".
        /// </summary>
        private string FilterProductInfo(string info)
        {
            if (string.IsNullOrEmpty(info))
                return "";

            string[] sInfo = info.Split(new char[] { '|', '-' });
            return sInfo[0];
        }

        /// <summary>
        /// Null serial numbers and MAC are stored as empty strings; only the first network card is
        /// recorded.
        /// </summary>
        private int SaveHardwareInfo(string clientSN, string dongleSN, ComputerInfo hardwareInfo)
        {
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@DongleSN", dongleSN, DbType.String);
            dbConnection.AddParamter(strSql, "@SoftwareSN", "", DbType.String);
            dbConnection.AddParamter(strSql, "@ComputerInfo", hardwareInfo.ToString(), DbType.String);
            dbConnection.AddParamter(strSql, "@CPUSN", hardwareInfo.CPU.SN == null ? "" : hardwareInfo.CPU.SN, DbType.String);
            dbConnection.AddParamter(strSql, "@HarddiskSN", hardwareInfo.HardDisk.SN == null ? "" : hardwareInfo.HardDisk.SN, DbType.String);
            // With no network card, @MACAddr is never added to the list.
            if (hardwareInfo.NetworkCards.Count > 0)
                dbConnection.AddParamter(strSql, "@MACAddr", hardwareInfo.NetworkCards[0].Mac == null ? "" : hardwareInfo.NetworkCards[0].Mac, DbType.String);

            int returnI = 0;
            try
            {
                dbConnection.ExecuteSql(Insert_HardwareInfo, strSql);
                returnI = dbConnection.GetIdentity();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("SaveHardwareInfo Failed!", ex);
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
            return returnI;
        }

        /// <summary>
        /// Failures are logged and swallowed so one bad item does not stop the loop in
        /// RegisterProduct.
        /// </summary>
        private void SaveSoftwareInfo(string clientSN, SoftwareInfoItem softwareInfo)
        {
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@Software", softwareInfo.Software, DbType.String);
            dbConnection.AddParamter(strSql, "@InstallPath", softwareInfo.InstallPath, DbType.String);
            dbConnection.AddParamter(strSql, "@Version", softwareInfo.Version, DbType.String);

            try
            {
                dbConnection.ExecuteSql(Insert_SoftwareInfo, strSql);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("SaveSoftwareInfo Failed!", ex);
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
        }

        /// <summary>
        /// 保存资源使用情况信息至数据库
        /// </summary>
        private int SaveFileUsage(string clientSN, string sessionID, EnumApplicationId applicationID,
                string module, ResourceIndex fileIndexInfo, int operation, DateTime timeStamp)
        {
            // Category is bound as an integer while type and usage are stored as integer text.
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@ClientSN", clientSN, DbType.String);
            dbConnection.AddParamter(strSql, "@SessionID", sessionID, DbType.String);
            dbConnection.AddParamter(strSql, "@TimeStamp", timeStamp.ToString("yyyy-MM-dd HH:mm:ss"), DbType.String);
            dbConnection.AddParamter(strSql, "@ApplicationID", ((int)applicationID).ToString(), DbType.String);
            dbConnection.AddParamter(strSql, "@Module", module, DbType.String);
            dbConnection.AddParamter(strSql, "@FileId", fileIndexInfo.ID, DbType.String);
            dbConnection.AddParamter(strSql, "@FileCategory", (int)fileIndexInfo.Category, DbType.Int32);
            dbConnection.AddParamter(strSql, "@FileType", ((int)fileIndexInfo.ResourceType).ToString(), DbType.String);
            dbConnection.AddParamter(strSql, "@FileUsage", ((int)fileIndexInfo.Usage).ToString(), DbType.String);
            dbConnection.AddParamter(strSql, "@Operation", operation, DbType.Int32);

            // No catch, so a failure reaches FileUsage, which rolls the transaction back.
            try
            {
                dbConnection.ExecuteSql(Insert_FileUsage, strSql);
                return dbConnection.GetIdentity();
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
        }

        /// <summary>
        /// Id must be the id of an existing FileUsage row; the link between the two tables relies
        /// on it.
        /// </summary>
        private int SaveFileIndexInfo(int Id, string grade, string subject, string volumn, string publisher,
                string bookCode, string refField1, string refField2)
        {
            string strSql = dbConnection.InitParamtersList();
            dbConnection.AddParamter(strSql, "@Id", Id, DbType.Int32);
            dbConnection.AddParamter(strSql, "@Grade", grade, DbType.String);
            dbConnection.AddParamter(strSql, "@Subject", subject, DbType.String);
            dbConnection.AddParamter(strSql, "@Volumn", volumn, DbType.String);
            dbConnection.AddParamter(strSql, "@Publisher", publisher, DbType.String);
            dbConnection.AddParamter(strSql, "@BookCode", bookCode, DbType.String);
            dbConnection.AddParamter(strSql, "@RefField1", refField1, DbType.String);
            dbConnection.AddParamter(strSql, "@RefField2", refField2, DbType.String);

            // Like SaveFileUsage, failures propagate so the enclosing transaction can roll back.
            try
            {
                dbConnection.ExecuteSql(Insert_FileIndexInfo, strSql);
                return dbConnection.GetIdentity();
            }
            finally
            {
                dbConnection.ParamtersClear(strSql);
            }
        }

        /// <summary>
        /// True when a switch row (Operation 3) for this client and session names MaoyanClass as
        /// its target in Data, the form SessionSwitch writes; false when none exists or the query
        /// returns no row.
        /// </summary>
        internal bool ContainsSessionEnd(string ClientSN, string _sessionId)
        {
            string strsql = string.Format(
                @"SELECT 
                        COUNT([Id]) 
                  FROM 
                        [UserSession]
                  WHERE 
                        [ClientSN] = '{0}' AND [SessionID] = '{1}' AND [Operation] = 3 AND [Data] = '{2}'",
                ReplaceQuotes(ClientSN),
                ReplaceQuotes(_sessionId),
                (int)EnumApplicationId.MaoyanClass);

            SQLiteDataReader reader = dbConnection.QuerySql(strsql);
            if (reader.Read())
            {
                if (int.Parse(reader[0].ToString()) > 0)
                    return true;
            }
            return false;
        }
        #endregion
    }
}
