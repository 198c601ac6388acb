/*
 * Records application activity over IPC remoting. UserTracking is the client-side singleton: each
 * public call is wrapped as a CallingRequest stamped with the current time and handed to a
 * UserTrackingProxy. On a pool thread it connects to the remote UserTrackServerObject and gives
 * that object to the proxy. The server object keeps one session in static fields shared by all its
 * instances: SessionStart creates the session id, most other calls are dropped while it is empty,
 * and SessionEnd for PlatformFramework clears it. Every server write carries a client serial built
 * on first use from product settings, a dongle serial and WMI hardware data gathered by
 * ComputerInfo, which also registers the product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelroFen.RemotingBase;
using System.Threading;
using Model;
using Newtonsoft.Json;
using Utils;
using System.Configuration;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;

namespace UserTrackService
{
    /// <summary>
    /// Remoting server for tracking calls. Session, user and context live in static fields, so
    /// every instance on the server side reads and writes the same session; only the UserTrackingDB
    /// is per instance.
    /// </summary>
    [Serializable]
    public class UserTrackServerObject : MarshalByRefObject, IUserTracking
    {
        /// <summary>
        /// Current user name. SessionLogin sets it and a logout clears it, as does SessionEnd for
        /// PlatformFramework. FeatureTrack and TrackFile records include it.
        /// </summary>
        private static String _userName = "";
        /// <summary>
        /// Grade, subject and book code context. SessionStart blanks all three before applying its
        /// non-empty arguments. SessionSwitch only overwrites with non-empty arguments, so passing
        /// empty strings keeps the previous context.
        /// </summary>
        private static String _grade = "";
        private static String _subject = "";
        private static String _bookCode = "";
        /// <summary>
        /// An empty value means there is no session, and most recording methods then return 0 or do
        /// nothing. SessionStart creates a GUID string only when this is empty, so later
        /// SessionStart calls join the same session until SessionEnd for PlatformFramework clears
        /// it.
        /// </summary>
        private static String _sessionId = "";
        /// <summary>
        /// Cache for the client serial. The ClientSN getter fills it by calling
        /// RegisterProductInfo.
        /// </summary>
        private static String _clientSN = "";
        /// <summary>
        /// Start time of the first SessionStart; DateTime.MinValue means it is unset. It is written
        /// only while unset and serves as the last fallback start time in SessionSwitch.
        /// </summary>
        private static DateTime _sessionStartTime = DateTime.MinValue;

        /// <summary>
        /// Start time per application. SessionStart sets it for the starting application, and
        /// SessionSwitch sets the target application's entry to the switch end time. SessionSwitch
        /// reads it when the caller passes DateTime.MinValue as the start time.
        /// </summary>
        private static Dictionary<EnumApplicationId, DateTime> dictSessionStartTime = new Dictionary<EnumApplicationId, DateTime>();

        /// <summary>
        /// Names shared with the client: UserTracking.RegisterClientChannel uses the port and
        /// channel name, and ConnectService looks up the service name to build the object URI.
        /// </summary>
        public const string USERTRACK_PORT = "BBT_USERTRACK_PORT";
        public const string USERTRACK_CHANNEL_NAME = "BBT_USERTRACK_IPC";
        public const string USERTRACK_SERVICE_NAME = "BBT_USERTRACK_SERVICE";

        UserTrackingDB _userTrackDB = null;
        public UserTrackServerObject()
        {
            _userTrackDB = new UserTrackingDB();
        }

        /// <summary>
        /// Returning null gives this remoting object an unlimited lease, so the remoting runtime
        /// does not disconnect it while clients still hold proxies to it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Records a feature action under the current session and user. The result is the database
        /// result, or 0 when there is no session or when an exception is caught and logged.
        /// </summary>
        public int FeatureTrack(EnumApplicationId applicationID, string module, string action, string data, DateTime timeStamp)
        {
            try
            {
                LogUtil.Log.Debug(string.Format("FeatureTrack, applicationID: {0}, module: {1}, action: {2}, data: {3}", applicationID, module, action, data));
                if (string.IsNullOrEmpty(_sessionId))
                {
                    return 0;
                }
                return DbConnection.FeatureTrack(ClientSN, _sessionId, applicationID, _userName, module, action, data, timeStamp);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
            return 0;
        }

        /// <summary>
        /// Opens a session, or joins the current one, for an application and records the start. It
        /// returns the database result, or 1 if an exception is caught.
        /// </summary>
        public int SessionStart(EnumApplicationId applicationID, string grade, string subject,
            string bookCode, string data, DateTime startTime)
        {
            try
            {
                // The session id is reused when one already exists, so several applications
                // starting in turn share one session.
                if (string.IsNullOrEmpty(_sessionId))
                {
                    Guid sessionId = Guid.NewGuid();
                    _sessionId = sessionId.ToString();
                }

                DateTime fromAppStartTime = startTime;

                // Only the first start time is kept here; later starts update just the
                // per-application dictionary.
                if (_sessionStartTime == DateTime.MinValue)
                {
                    _sessionStartTime = fromAppStartTime;
                }

                dictSessionStartTime[applicationID] = fromAppStartTime;
                // The context is blanked before the arguments are applied. Example: the previous
                // grade is "3" and this call passes a null grade, so _grade becomes empty rather
                // than staying "3".
                _bookCode = _subject = _grade = string.Empty;
                if (!string.IsNullOrEmpty(grade))
                {
                    _grade = grade;
                }

                if (!string.IsNullOrEmpty(subject))
                {
                    _subject = subject;
                }

                if (!string.IsNullOrEmpty(bookCode))
                {
                    _bookCode = bookCode;
                }
                LogUtil.Log.Debug(string.Format("SessionStart, clientSN: {0}, sessionId: {1}, applicationID: {2}, grade: {3}, subject: {4}, StartTime: {5}， data: {6}", ClientSN, _sessionId, applicationID, grade, subject, startTime.ToString(), data));
                // The database receives the cleaned fields (_grade, _subject, _bookCode), but the
                // raw startTime argument.
                return DbConnection.SessionStart(ClientSN, _sessionId, applicationID, _grade, _subject, _bookCode, data, startTime);


            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
                return 1;
            }
        }

        /// <summary>
        /// Records a login or logout for the current session. Nothing happens when there is no
        /// session.
        /// </summary>
        public void SessionLogin(EnumApplicationId applicationID, string userName, bool loginOut, DateTime timeStamp)
        {

            if (string.IsNullOrEmpty(_sessionId))
            {
                return;
            }

            LogUtil.Log.Debug(string.Format("SessionLogin, applicationID: {0}, userName: {1}", applicationID, userName));

            // A logout clears the stored user but still writes a record, using the userName
            // argument as passed.
            if (loginOut)
            {
                //logout时，登出用户名
                _userName = "";
            }
            else
            {
                // A login with an empty name is logged and returns without writing anything and
                // without changing _userName.
                if (string.IsNullOrEmpty(userName))
                {
                    LogUtil.Log.Debug("SessionLogin, Invalid userName: " + userName);
                    return;
                }
                _userName = userName;
            }

            // The record uses the userName argument, not _userName.
            DbConnection.SessionLogin(ClientSN, _sessionId, applicationID, userName, timeStamp);
        }


        /// <summary>
        /// Records a move from one application to another, with the time spent in the source
        /// application. Nothing happens without a session.
        /// </summary>
        public void SessionSwitch(EnumApplicationId fromApplicationID, EnumApplicationId toApplicationId,
            string grade, string subject, string bookCode, DateTime fromAppStartTime, DateTime fromAppEndTime)
        {
            if (string.IsNullOrEmpty(_sessionId))
            {
                return;
            }

            // When the caller does not know the start time, the source application's own start is
            // tried first, then PlatformFramework's, then the session's first start. Example:
            // fromApplicationID was started at 09:00 by SessionStart, so fromAppStartTime becomes
            // 09:00.
            if (fromAppStartTime == DateTime.MinValue)
            {
                if (dictSessionStartTime.ContainsKey(fromApplicationID))
                {
                    fromAppStartTime = dictSessionStartTime[fromApplicationID];
                }
                else if (dictSessionStartTime.ContainsKey(EnumApplicationId.PlatformFramework))
                {
                    fromAppStartTime = dictSessionStartTime[EnumApplicationId.PlatformFramework];
                }
                else
                {
                    fromAppStartTime = _sessionStartTime;
                }
            }
            

            // If no start time can be found, the switch is not recorded and the context is left
            // unchanged.
            if (fromAppStartTime == DateTime.MinValue)
            {
                return;
            }

            if (!string.IsNullOrEmpty(grade))
            {
                _grade = grade;
            }

            if (!string.IsNullOrEmpty(subject))
            {
                _subject = subject;
            }

            if (!string.IsNullOrEmpty(bookCode))
            {
                _bookCode = bookCode;
            }

            LogUtil.Log.Debug(string.Format("SessionSwitch, fromApplicationID: {0}, toApplicationId: {1}, fromAppStartTime: {2}, fromAppEndTime:{3} ", fromApplicationID, toApplicationId, fromAppStartTime.ToString(), fromAppEndTime.ToString()));

            // The target application's start time is set to this switch's end time. A later switch
            // away from it with DateTime.MinValue then measures from here.
            dictSessionStartTime[toApplicationId] = fromAppEndTime;
            // The session row's context is updated with the merged values before the switch itself
            // is recorded.
            DbConnection.UpdateSessionStart(ClientSN, _sessionId,  _grade, _subject,  _bookCode);
            DbConnection.SessionSwitch(ClientSN, _sessionId, fromApplicationID, toApplicationId,
                _grade, _subject, _bookCode, fromAppStartTime, fromAppEndTime);

        }

        /// <summary>
        /// Records the end of an application and then picks a follow-up by application. The end
        /// record is written before any check of the session id.
        /// </summary>
        public void SessionEnd(EnumApplicationId applicationID, DateTime endTime)
        {
            LogUtil.Log.Debug(string.Format("SessionEnd, applicationID: {0}, DateTime :{1}", applicationID, endTime.ToString()));
            DbConnection.SessionEnd(ClientSN, _sessionId, applicationID, endTime);

            // Ending BaseFramework is treated as a switch back to Desktop. DateTime.MinValue makes
            // SessionSwitch resolve the start time from the dictionary, and the end time is now.
            if (applicationID == EnumApplicationId.BaseFramework)
            {
                SessionSwitch(applicationID, EnumApplicationId.Desktop,
                     "", "", "", DateTime.MinValue, DateTime.Now);
            }
            else if (applicationID == EnumApplicationId.PlatformFramework)
            {
                // Ending PlatformFramework closes the session, so the next SessionStart creates a
                // new GUID. _sessionStartTime and the per-application dictionary are not reset.
                _sessionId = string.Empty;
                _userName = string.Empty;
            }
            else if (!DbConnection.ContainsSessionEnd(ClientSN, _sessionId))
            {
                SessionSwitch(applicationID, EnumApplicationId.Desktop,
                   "", "", "", DateTime.MinValue, DateTime.Now);
            }
        }

        /// <summary>
        /// Records a use of an indexed resource. It returns 0 without a session and otherwise the
        /// database result.
        /// </summary>
        public int FileUsage(EnumApplicationId applicationID, string module, ResourceIndex fileIndexInfo, int operation, DateTime timeStamp)
        {
            if (string.IsNullOrEmpty(_sessionId))
            {
                return 0;
            }

            LogUtil.Log.Debug(string.Format("FileUsage, applicationID: {0}, module: {1}, fileId: {2}, fileType: {3}, fileUsage: {4}",
             applicationID, module, fileIndexInfo.ID, fileIndexInfo.ResourceType, fileIndexInfo.Usage));

            return DbConnection.FileUsage(ClientSN, _sessionId, applicationID,
                module, fileIndexInfo, operation, timeStamp);
        }


        /// <summary>
        /// Same as FileUsage, but the file is described by separate id, location, extension and
        /// usage values instead of a ResourceIndex. Both overloads go to DbConnection.FileUsage.
        /// </summary>
        public int FileUsage2(EnumApplicationId applicationID, string module, string fileId, string fileLocation,
            string fileExtension, ResourceUsage fileUsage, int operation, DateTime timeStamp)
        {
            if (string.IsNullOrEmpty(_sessionId))
            {
                return 0;
            }

            LogUtil.Log.Debug(string.Format("FileUsage2, applicationID: {0}, module: {1}, fileId: {2}, fileType: {3}, fileUsage: {4}",
             applicationID, module, fileId, fileLocation, fileUsage));

            return DbConnection.FileUsage(ClientSN, _sessionId, applicationID,
                module, fileId,
                fileLocation, fileExtension, fileUsage, operation, timeStamp); ;
        }

        /// <summary>
        /// Records a client exception under the session. The debug log shows only its stack trace.
        /// </summary>
        public int Exception(EnumApplicationId applicationID, Exception exception, DateTime timeStamp)
        {
            if (string.IsNullOrEmpty(_sessionId))
            {
                return 0;
            }

            LogUtil.Log.Debug(string.Format("Exception, applicationID: {0}, stackTrace: {1}", applicationID, exception.StackTrace));

            return DbConnection.Exception(ClientSN, _sessionId, applicationID, exception, timeStamp);

        }

        /// <summary>
        /// Records a file event together with the current user name. It returns 0 without a
        /// session.
        /// </summary>
        public int TrackFile(EnumApplicationId applicationID, string fileLocation, string fileType, string data, DateTime timeStamp)
        {
            if (string.IsNullOrEmpty(_sessionId))
            {
                return 0;
            }
            LogUtil.Log.Debug(string.Format("TrackFile, applicationID: {0}, fileLocation: {1}, fileType: {2}", applicationID, fileLocation, fileType));
            return DbConnection.TrackFile(ClientSN, _sessionId, _userName, applicationID, fileLocation, fileType, data, timeStamp);
        }
        /// <summary>
        /// 获取数据库示例
        /// </summary>
        private UserTrackingDB DbConnection
        {
            get
            {
                return this._userTrackDB;
            }
        }

        /// <summary>
        /// 获取加密过的电脑信息
        /// </summary>
        private string ClientSN
        {
            // Computes the client serial on first use. If registration fails, the value stays
            // empty, that empty value is returned, and the next access tries again and logs the
            // failure again.
            get
            {
                if (string.IsNullOrEmpty(_clientSN))
                {
                    lock (_clientSN)
                    {
                        // RegisterProductInfo fills _clientSN as a side effect and also writes the
                        // product registration to the database each time it runs.
                        RegisterProductInfo();

                        if (string.IsNullOrEmpty(_clientSN))
                        {
                            LogUtil.Log.Debug("Get production information failed!");
                        }
                    }
                }
                return _clientSN;
            }
        }
        /// <summary>
        /// 注册产品信息
        /// </summary>
        private int RegisterProductInfo()
        {
            // Builds the client serial from product settings and hardware identifiers, then
            // registers the product, hardware and software lists. It returns the database result,
            // or 0 after logging an exception.
            try
            {
                int dongleSN = 0;
                // If the x86 Program Files path comes back empty, the plain Program Files folder
                // is used as the base for the ini path.
                string programFileX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                if (string.IsNullOrEmpty(programFileX86))
                {
                    programFileX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                }

                string iniFile = Path.Combine(programFileX86, "lorriRo_IUTS", "IUTS", "productinfo.ini");
                // The product object is loaded from the ini file. Its ID, version and branch are
                // then overwritten from code and from the app settings.
                ProductInfo pro = ProductInfo.GetProductInfoInstance(iniFile);
                LogUtil.Log.Debug("配置地址:" + iniFile);
                pro.ProductID = "bbt";
                pro.ProductVersion = ConfigurationManager.AppSettings["ProductVersion"];
                pro.ProductBranch = ConfigurationManager.AppSettings["ProductBranch"];
                // An empty branch setting defaults to "std". A missing key gives null, which this
                // check does not replace.
                if (pro.ProductBranch == "")
                {
                    pro.ProductBranch = "std";
                }

                // The dongle serial is logged together with the Province and School values read
                // from the ini file.
                dongleSN = MelroFen.Common.DongleUtil.GetSerialNum();
                LogUtil.Log.Debug(string.Format("加密狗ID:{0};省份:{1};{2}", dongleSN, pro.Province, pro.School));
                pro.DongleSN = dongleSN.ToString();

                ComputerInfo info = new ComputerInfo();
                info.RetrieveComputerInfo();

                ComputerSoftwareInfo softInfo = new ComputerSoftwareInfo();
                softInfo.RetrieveSoftwareList();


                string ipmac = "";
                // Only the first IP-enabled adapter's MAC is used, and it is empty when no adapter
                // is found.
                if (info.NetworkCards.Count > 0)
                {
                    ipmac = info.NetworkCards[0].Mac;
                }

                // The serial has the form ProductID + version + branch + "-" + MD5Helper.Encrypt
                // of (CPU serial + disk serial + MAC). Example: version "2.0" and branch "std"
                // give "bbt2.0std-" followed by the encrypted text.
                _clientSN = string.Format("{0}{1}{2}-{3}", pro.ProductID, pro.ProductVersion, pro.ProductBranch, MD5Helper.Encrypt(info.CPU.SN + info.HardDisk.SN + ipmac));

                return DbConnection.RegisterProduct(_clientSN, pro, info, softInfo);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("DckGetSerialNum Failed!", ex);
            }
            return 0;
        }

        /// <summary>
        /// A no-op that clients call to check that the remote object answers.
        /// </summary>
        public void Hello()
        {
            //Empty
        }


    }

    /// <summary>
    /// 用户行为跟踪类
    /// </summary>
    public class UserTracking : IDisposable
    {

        /// <summary>
        /// A timer that pings the service every two minutes. CreateDaemon creates it.
        /// </summary>
        System.Timers.Timer daemonTimer;
        /// <summary>
        /// Lazily created shared instance returned by Instance.
        /// </summary>
        private static UserTracking _instance;
        /// <summary>
        /// Remoting proxy to UserTrackServerObject. ConnectService sets it, and DisconnectService
        /// clears it.
        /// </summary>
        private IUserTracking _remoteObject; //远程对象
        private RegisterChannel _clientChannel { get; set; }
        /// <summary>
        /// Request queue that the public tracking methods feed. ConnectService gives it the remote
        /// object once Hello succeeds.
        /// </summary>
        private UserTrackingProxy _utp = new UserTrackingProxy();

        /// <summary>
        /// Lock used by GetUserTrackObject so that only one connection attempt runs at a time.
        /// </summary>
        private object _syncObject = new object();
        /// <summary>
        /// The connection runs on a pool thread, so the constructor does not wait through the up to
        /// 20-second retry loops in ConnectService. The proxy is started right away and receives
        /// the remote object later.
        /// </summary>
        public UserTracking()
        {
            Connected = false;

            ThreadPool.QueueUserWorkItem((o) =>
            {
                GetUserTrackObject();
                CreateDaemon();
            });

            _utp.Run();

        }

        /// <summary>
        /// Creates the instance on first access and returns the same one afterwards.
        /// </summary>
        public static UserTracking Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserTracking();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Set to true only after a Hello call succeeds in ConnectService, and reset to false by
        /// DisconnectService.
        /// </summary>
        public bool Connected { get; set; }

        /// <summary>
        /// Disposes the proxy and the channel and clears the remote references.
        /// </summary>
        public void Dispose()
        {
            DisconnectService();
        }

        /// <summary>
        /// Queues a FeatureTrack request with the arguments in the server method's parameter order
        /// and DateTime.Now as the timestamp. Exceptions are swallowed and the result is 0 whether
        /// or not the call succeeds.
        /// </summary>
        public int FeatureTrack(EnumApplicationId applicationID, string module, string action, string data)
        {
            try
            {
                _utp.AddTrackRequest(new CallingRequest("FeatureTrack",
                    applicationID, module, action, data, DateTime.Now));
            }
            catch (Exception )
            {
            }
            return 0;
        }

        /// <summary>
        /// Queues a SessionStart request stamped with the current time. Errors are ignored and 0 is
        /// returned.
        /// </summary>
        public int SessionStart(EnumApplicationId applicationID, string grade, string subject,
            string bookCode, string data)
        {
            try
            {

                _utp.AddTrackRequest(new CallingRequest("SessionStart",
                    applicationID, grade, subject, bookCode, data, DateTime.Now));
            }
            catch (Exception )
            {
            }
            return 0;
        }

        /// <summary>
        /// Queues a login or logout request stamped with the current time.
        /// </summary>
        public void SessionLogin(EnumApplicationId applicationID, string userName, bool loginOut)
        {
            try
            {
                _utp.AddTrackRequest(new CallingRequest("SessionLogin", applicationID, userName, loginOut, DateTime.Now));
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Sends DateTime.MinValue as the start time so the server looks it up from its dictionary,
        /// with the current time as the end.
        /// </summary>
        public void SessionSwitch(EnumApplicationId fromApplicationID, EnumApplicationId toApplicationId, string grade, string subject, string bookCode)
        {
            try
            {

                _utp.AddTrackRequest(new CallingRequest("SessionSwitch",
                    fromApplicationID, toApplicationId, grade, subject, bookCode, DateTime.MinValue, DateTime.Now));
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Queues the end of the application, stamped with the current time.
        /// </summary>
        public void SessionEnd(EnumApplicationId applicationID)
        {
            try
            {
                _utp.AddTrackRequest(new CallingRequest("SessionEnd",
                    applicationID, DateTime.Now));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Queues an indexed resource usage request. It returns 0.
        /// </summary>
        public int FileUsage(EnumApplicationId applicationID, string module, ResourceIndex fileIndexInfo, int operation)
        {
            try
            {
                _utp.AddTrackRequest(new CallingRequest("FileUsage",
                     applicationID, module, fileIndexInfo, operation, DateTime.Now));
            }
            catch (Exception )
            {
            }
            return 0;
        }
        /// <summary>
        /// Queues a usage request with separate file fields. It returns 0.
        /// </summary>
        public int FileUsage2(EnumApplicationId applicationID, string module, string fileId, string fileLocation,
            string fileExtension, ResourceUsage fileUsage, int operation)
        {
            try
            {
                _utp.AddTrackRequest(new CallingRequest("FileUsage2",
                    applicationID, module, fileId, fileLocation, fileExtension, fileUsage, operation, DateTime.Now));
            }
            catch (Exception )
            {
            }
            return 0;
        }


        /// <summary>
        /// Queues the exception object together with the application id. It returns 0.
        /// </summary>
        public int Exception(EnumApplicationId applicationID, Exception exception)
        {
            try
            {
                _utp.AddTrackRequest(new CallingRequest("Exception",
                     applicationID, exception, DateTime.Now));
            }
            catch (Exception )
            {
            }
            return 0;
        }


        /// <summary>
        /// Queues a file record. The server attaches the user name to it.
        /// </summary>
        public int TrackFile(EnumApplicationId applicationID, string fileLocation, string fileType, string data)
        {
            try
            {
                _utp.AddTrackRequest(new CallingRequest("TrackFile",
                    applicationID, fileLocation, fileType, data, DateTime.Now));
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// 取UserTrackServerObject
        /// </summary>
        /// <returns></returns>
        private IUserTracking GetUserTrackObject()
        {
            try
            {
                if (_remoteObject == null)
                {
                    lock (_syncObject)
                    {
                        if (_remoteObject != null)
                        {
                            return _remoteObject;
                        }
                        ConnectService();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
            return _remoteObject;
        }

        /// <summary>
        /// 断开服务连接
        /// </summary>
        private void DisconnectService()
        {
            try
            {
                this._utp.Dispose();
                if (_clientChannel != null)
                {
                    _clientChannel.Dispose();
                    LogUtil.Log.Debug("Service ClientChannel Disposed!");
                }
                Connected = false;
                _remoteObject = null;
                _utp.RemoteObject = null;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("DisconnectService error:", ex);
            }
        }

        /// <summary>
        /// 创建通信信道
        /// </summary>
        private void RegisterClientChannel()
        {
            try
            {
                if (_clientChannel == null)
                {
                    _clientChannel = new RegisterChannel();
                    _clientChannel.IpcPort = UserTrackServerObject.USERTRACK_PORT;
                    _clientChannel.ChannelRegister(ChannelRegisterType.Client,
                        ChannelType.IPC, UserTrackServerObject.USERTRACK_CHANNEL_NAME);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
        }

        /// <summary>
        /// 连接UserTrackService远程对象
        /// </summary>
        private void ConnectService()
        {
            try
            {
                int count = 20;
                bool CreateChannel = false;
                while (!CreateChannel && count > 0)
                {
                    //创建信道失败时，重试20秒
                    try
                    {
                        RegisterClientChannel();
                        CreateChannel = true;
                        break;
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log.Debug("Create ClientChannel failed:", ex);
                        _clientChannel = null;
                        --count;
                        Thread.Sleep(1000);
                    }
                }

                //UserTrackServerObject
                string uri = _clientChannel.GetServerUri(UserTrackServerObject.USERTRACK_SERVICE_NAME);
                // Activator.GetObject only builds a proxy and does not contact the server. The
                // Hello loop below is what shows whether the service answers.
                _remoteObject = Activator.GetObject(typeof(UserTrackServerObject), uri) as IUserTracking;

                count = 20;
                while (count > 0)
                {
                    //连接远程对象
                    try
                    {
                        _remoteObject.Hello();
                        Connected = true;
                        break;
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log.Debug(ex);
                        --count;
                        Thread.Sleep(1000);
                    }
                }

                // When every Hello call failed, _remoteObject still holds the proxy, but the
                // request proxy is not given it.
                if (Connected)
                {
                    this._utp.RemoteObject = this._remoteObject;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("ConnectService: failed!", ex);
            }
        }

        /// <summary>
        /// 检测连接状态
        /// </summary>
        private void CheckServiceConnection()
        {
            try
            {
                if (_remoteObject != null)
                {
                    _remoteObject.Hello();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("CheckServiceConnection exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Starts the timer that calls CheckServiceConnection. Elapsed runs on a pool thread.
        /// </summary>
        private void CreateDaemon()
        {
            try
            {
                daemonTimer = new System.Timers.Timer();
                // 2 × 60 × 1000 = 120000 ms, which is two minutes.
                daemonTimer.Interval = 2 * 60 * 1000; //间隔2分钟
                daemonTimer.Elapsed += (sender, e) =>
                {
                    CheckServiceConnection();
                };
                daemonTimer.Start();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
        }
    }

    /// <summary>
    /// 电脑详细信息
    /// </summary>
    [Serializable]
    public class ComputerInfo
    {
        /// <summary>
        /// CPU信息
        /// <para>主频,核数</para>
        /// </summary>
        public CPUInfo CPU { get; set; }
        /// <summary>
        /// 本机网卡信息
        /// </summary>
        public List<NetworkCardInfo> NetworkCards { get; set; }
        /// <summary>
        /// 本机声卡信息
        /// </summary>
        public List<SoundCardInfo> SoundkCard { get; set; }
        /// <summary>
        /// 本机显卡信息
        /// </summary>
        public List<VideoAdaptorInfo> VideoAdaptor { get; set; }
        /// <summary>
        /// 本机硬盘信息
        /// </summary>
        public HardDiskInfo HardDisk { get; set; }
		/// <summary>
        /// 操作系统
        /// </summary>
        public SystemInfomation SystemInfo { get; set; }

        /// <summary>
        /// Fills every section through WMI. Each getter catches its own exceptions, so one failing
        /// query leaves that section partial or empty but does not stop the others.
        /// </summary>
        public void RetrieveComputerInfo()
        {
            CPU = GetCPUInfo();
            NetworkCards = GetNetworkCardInfo();
            SoundkCard = GetSoundCardInfo();
            VideoAdaptor = GetVideoAdaptorInfo();
            HardDisk = HardDiskInfo();
            SystemInfo = GetSystemInfo();
        }

        /// <summary>
        /// Serializes the collected data as JSON with Json.NET.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>  
        /// 获取系统信息  
        /// </summary>  
        /// <returns></returns>  
        private SystemInfomation GetSystemInfo()
        {
            // Reads the first Win32_ComputerSystem and Win32_ComputerSystemProduct instances.
            // Exceptions are logged, and whatever fields were set before the failure are kept.
            SystemInfomation info = new SystemInfomation();
            try
            {
                ManagementObject mo = GetManagementObject("Win32_ComputerSystem");
                //获取计算机名
                info.Name = GetManagementInfo(mo, "Name", mo.ToString());
                info.Domain = GetManagementInfo(mo, "Domain");
                info.PhysicalMem = GetManagementInfo(mo, "TotalPhysicalMemory");
                info.LogonUser = GetManagementInfo(mo, "UserName");

                ManagementObject mo1 = GetManagementObject("Win32_ComputerSystemProduct");
                info.HardwareModel = GetManagementInfo(mo1, "Version");
                info.Vendor = GetManagementInfo(mo1, "Vendor");

                // Only the first Win32_PhysicalMemory instance is read, so this is the capacity of
                // a single module.
                info.MemCapacity = GetManagementInfo("Win32_PhysicalMemory", "Capacity");
                info.OS = "WIN";
                // This overwrites the "WIN" value set just before, so OS ends up as the OSVersion
                // string.
                info.OS = Environment.OSVersion.VersionString;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
            return info;
        }

        /// <summary>
        /// 获取本机硬盘信息
        /// </summary>
        /// <returns></returns>
        private HardDiskInfo HardDiskInfo()
        {
            // Reads the first Win32_DiskDrive instance. Partitions becomes -1 when it cannot be
            // parsed.
            HardDiskInfo info = new HardDiskInfo();
            try
            {
                ManagementObject mo = GetManagementObject("Win32_DiskDrive");
                info.Partitions = GetManagementInfoInt(mo, "Partitions");
                info.SN = GetManagementInfo(mo, "SerialNumber");
                if (String.IsNullOrEmpty(info.SN))
                {
                    // An empty drive serial falls back to the first Win32_PhysicalMedia serial.
                    info.SN = GetLogicalHardDiskSN();
                }
                info.Size = GetManagementInfo(mo, "Size");
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }

            return info;

        }

        /// <summary>
        /// 获取本地逻辑磁盘硬盘序列号
        /// </summary>
        /// <returns></returns>
        private String GetLogicalHardDiskSN()
        {
            // Returns the trimmed serial of the first Win32_PhysicalMedia instance, or an empty
            // string when there is none or an error occurs.
            string Serial = "";
            try
            {
                ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_PhysicalMedia");

                foreach (ManagementObject mo in mSearcher.Get())
                {
                    Serial = mo["serialnumber"].ToString().Trim();
                    break;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
            return Serial;
        }

        /// <summary>
        /// 获取显卡信息
        /// </summary>
        /// <returns></returns>
        private List<VideoAdaptorInfo> GetVideoAdaptorInfo()
        {
            // Adds one entry per Win32_VideoController instance.
            List<VideoAdaptorInfo> list = new List<VideoAdaptorInfo>();
            try
            {
                ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_VideoController");
                ManagementObjectCollection mObject = mSearcher.Get();
                VideoAdaptorInfo video;
                foreach (ManagementObject mo in mObject)
                {
                    video = new VideoAdaptorInfo();
                    video.Color = GetManagementInfo(mo, "CurrentNumberOfColors");
                    video.Name = GetManagementInfo(mo, "Name", mo.ToString());
                    // The resolution is built as width + 'x' + height, for example "1920x1080".
                    // When both values are missing, the result is just "x".
                    video.Resolution = GetManagementInfo(mo, "CurrentHorizontalResolution") + 'x' + GetManagementInfo(mo, "CurrentVerticalResolution");
                    video.Stat = GetManagementInfo(mo, "Status");
                    video.VP = GetManagementInfo(mo, "VideoProcessor");
                    list.Add(video);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
            return list;
        }

        /// <summary>
        /// 获取声卡信息
        /// </summary>
        /// <returns></returns>
        private List<SoundCardInfo> GetSoundCardInfo()
        {
            // Adds one entry per Win32_SoundDevice instance, with its name and status.
            List<SoundCardInfo> list = new List<SoundCardInfo>();
            try
            {
                ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_SoundDevice");
                ManagementObjectCollection mObject = mSearcher.Get();
                SoundCardInfo sound;
                foreach (ManagementObject mo in mObject)
                {
                    sound = new SoundCardInfo();
                    sound.Name = GetManagementInfo(mo, "Name", mo.ToString());
                    sound.Stat = GetManagementInfo(mo, "Status");
                    list.Add(sound);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
            return list;
        }

        /// <summary>
        /// 获取本机网卡信息
        /// </summary>
        /// <returns></returns>
        private List<NetworkCardInfo> GetNetworkCardInfo()
        {
            List<NetworkCardInfo> list = new List<NetworkCardInfo>();
            try
            {
                ManagementObjectSearcher mSearcher;//检索管理操作对象的属性和方法或从系统检索管理信息集合
                // Only adapters with IP enabled are listed. RegisterProductInfo uses the first of
                // them for the client serial.
                mSearcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 1");
                ManagementObjectCollection mObject = mSearcher.Get();
                NetworkCardInfo network;

                foreach (ManagementObject mo in mObject)
                {
                    network = new NetworkCardInfo();
                    network.IP = GetIpAddress(mo);
                    network.Mac = GetManagementInfo(mo, "MacAddress");
                    // IsNetworkAlive takes no adapter argument, so every adapter gets the same
                    // machine-wide connection flags.
                    network.Status = IsNetWorkAlive().Item2;
                    list.Add(network);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
            return list;
        }

        /// <summary>
        /// 获取CPU信息
        /// </summary>
        /// <returns></returns>
        private CPUInfo GetCPUInfo()
        {
            // Reads only the first Win32_Processor instance. Address width defaults to 32, and
            // core and logical processor counts default to 1, when they cannot be parsed.
            CPUInfo info = new CPUInfo();
            try
            {
                ManagementObjectSearcher mSearcher = new ManagementObjectSearcher("select * from Win32_Processor");

                ManagementObject mo = mSearcher.Get().OfType<ManagementBaseObject>().Select(obj => { return obj; }).FirstOrDefault() as ManagementObject;
                
                info.AW = GetManagementInfoInt(mo, "AddressWidth",32);
                info.Name = GetManagementInfo(mo, "Name", mo.ToString());
                info.NumOfCore = GetManagementInfoInt(mo, "NumberOfCores",1);
                info.NumOfProcessor = GetManagementInfoInt(mo, "NumberOfLogicalProcessors", 1);
                info.SN = GetManagementInfo(mo, "ProcessorId");
                if (String.IsNullOrEmpty(info.SN))
                {
                    // An empty ProcessorId falls back to GetCPUSN.
                    info.SN = GetCPUSN();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
            return info;
        }

        /// <summary>
        /// 获取CPU序列号
        /// </summary>
        /// <returns></returns>
        private String GetCPUSN()
        {
            // Goes through every processor and keeps the last ProcessorId. It has no handler of
            // its own, so errors reach the catch in GetCPUInfo.
            ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_Processor");
            String Serial = String.Empty;
            foreach (ManagementObject mo in mSearcher.Get())
            {
                Serial = mo["ProcessorId"].ToString();
            }
            return Serial;
        }

        #region private

        /// <summary>
        /// 获取ManagementObject对象
        /// </summary>
        /// <param name="key">ManagementObjectSearcher搜索的关键项</param>
        /// <returns></returns>
        private ManagementObject GetManagementObject(string key)
        {
            // Queries every instance of the given WMI class and returns the first one, or null
            // when there is none.
            ManagementObjectSearcher mSearcher = new ManagementObjectSearcher("select * from " + key);
            var q = mSearcher.Get().OfType<ManagementBaseObject>().Select(obj => { return obj; }).FirstOrDefault();
            return q as ManagementObject;
        }

        /// <summary>
        /// 获取ManagementObject对象的某个字段的值
        /// </summary>
        /// <param name="section">ManagementObject对象的key</param>
        /// <param name="key">获取某个字段的Ket</param>
        /// <returns></returns>
        private string GetManagementInfo(string section, string key)
        {
            // Shortcut that reads a property from the first instance of the named WMI class.
            ManagementObject mo = GetManagementObject(section);
            return GetManagementInfo(mo, key);
        }

        /// <summary>
        /// 获取ManagementObject对象的某个字段的值
        /// </summary>
        /// <param name="mo"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetManagementInfo(ManagementObject mo, string key, string defVal = "")
        {
            // Any failure gives defVal: a null object, an unknown property, or a null value whose
            // ToString throws.
            try
            {
                object obj = mo[key];
                return obj.ToString();
            }
            catch (Exception)
            {
                return defVal;
            }
        }

        /// <summary>
        /// 获取ManagementObject对象的某个字段的值
        /// </summary>
        /// <param name="mo"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private int GetManagementInfoInt(ManagementObject mo, string key, int defVal = -1)
        {
            // Parses the property as an int. Example: "4" gives 4, while a missing value gives ""
            // and therefore defVal.
            string valStr = GetManagementInfo(mo, key);
            int val;
            if (int.TryParse(valStr, out val))
            {
                return val;
            }
            return defVal;
        }

        /// <summary>
        /// 获取IP地址
        /// </summary>
        /// <param name="mo"></param>
        /// <returns></returns>
        private string GetIpAddress(ManagementObject mo)
        {
            try
            {
                // IPAddress is a string array on Win32_NetworkAdapterConfiguration. If it is null
                // or empty, an empty string is returned.
                string[] ips = mo["IPAddress"] as string[];

                if (ips == null || ips.Length == 0)
                {
                    return string.Empty;
                }

                StringBuilder sb = new StringBuilder();

                // Each address gets a version prefix, and the addresses are joined with tabs, with
                // no tab after the last one.
                for (int i = 0, q = ips.Length; i < q; i++)
                {
                    sb.Append(GetIpVersion(ips[i]));
                    if (i != q - 1)
                    {
                        sb.Append("\t");
                    }
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(string.Format("{0} {1}\r\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace), ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取IP版本
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        private string GetIpVersion(string ipAddress)
        {
            if (ipAddress.Length > 15)//判断是否是IP6版本
            {
                return "IPV6:" + ipAddress;
            }
            return "IPV4:" + ipAddress;
        }

        /// <summary>
        /// Native call into the Windows System Event Notification API. It reports whether the
        /// machine has a network connection and fills in connection-type flags.
        /// </summary>
        [DllImport("sensapi.dll")]
        private static extern bool IsNetworkAlive(out int connectionDescription);

        /// <summary>
        /// Packs the native result and its flags into a tuple. GetNetworkCardInfo uses only the
        /// flags (Item2).
        /// </summary>
        private static Tuple<bool, int> IsNetWorkAlive()
        {
            int desc;
            bool isAlive = IsNetworkAlive(out desc);
            return new Tuple<bool, int>(isAlive, desc);
        }
        #endregion
    }
    /// <summary>
    /// CPU信息
    /// </summary>
    [Serializable]
    public class CPUInfo
    {
        /// <summary>
        /// CPU名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// CPUSN序列号
        /// </summary>
        public string SN { get; set; }
        /// <summary>
        /// CPU 地址位宽
        /// </summary>
        public int AW { get; set; }
        /// <summary>
        /// CPU 核心数
        /// </summary>
        public int NumOfCore { get; set; }
        /// <summary>
        /// CPU 线程数
        /// </summary>
        public int NumOfProcessor { get; set; }
    }
    /// <summary>
    /// 网卡信息
    /// </summary>
    [Serializable]
    public class NetworkCardInfo
    {
        /// <summary>
        /// IP地址
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// 网卡地址
        /// </summary>
        public string Mac { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }
    }
    /// <summary>
    /// 声卡信息
    /// </summary>
    [Serializable]
    public class SoundCardInfo
    {
        /// <summary>
        /// 产品名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string Stat { get; set; }

    }
    /// <summary>
    /// 显卡信息
    /// </summary>
    [Serializable]
    public class VideoAdaptorInfo
    {
        /// <summary>
        /// 显示器名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string Stat { get; set; }
        /// <summary>
        /// 显卡芯片描述
        /// </summary>
        public string VP { get; set; }
        /// <summary>
        /// 显示器分辨率
        /// </summary>
        public string Resolution { get; set; }
        /// <summary>
        /// 色彩分辨率
        /// </summary>
        public string Color { get; set; }
    }

    /// <summary>
    /// 硬盘信息
    /// </summary>
    [Serializable]
    public class HardDiskInfo
    {
        /// <summary>
        /// 硬盘序列号
        /// </summary>
        public string SN { get; set; }
        /// <summary>
        /// 硬盘大小
        /// </summary>
        public string Size { get; set; }
        /// <summary>
        /// 硬盘的分区数
        /// </summary>
        public int Partitions { get; set; }
    }
    /// <summary>
    /// 操作系统
    /// </summary>
    [Serializable]
    public class SystemInfomation
    {
        /// <summary>
        /// 计算机名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 厂商
        /// </summary>
        public string Vendor { get; set; }
        /// <summary>
        /// 硬件模块
        /// </summary>
        public string HardwareModel { get; set; }
        /// <summary>
        /// 域名
        /// </summary>
        public string Domain { get; set; }
        /// <summary>
        /// 登录用户名
        /// </summary>
        public string LogonUser { get; set; }
        /// <summary>
        /// 内存容量
        /// </summary>
        public string MemCapacity { get; set; }
        /// <summary>
        /// 物理内存大小
        /// </summary>
        public string PhysicalMem { get; set; }
        /// <summary>
        /// 操作系统
        /// </summary>
        public string OS { get; set; }
    }


}
