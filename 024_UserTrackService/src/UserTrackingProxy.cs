/*
 * Forwards user-tracking calls to a remote IUserTracking object, either directly or through a
 * queue drained in the background. Callers enqueue CallingRequest objects that name a method and
 * its arguments. PersisAllRequests removes them one at a time under a lock on the queue, finds the
 * named public method on this proxy by reflection and invokes it, and that method in turn calls
 * RemoteObject. Run starts a thread-pool loop that drains the queue every five seconds, and
 * Dispose drains it once more. Each forwarding method catches and logs failures of the remote
 * call, returning -1 where it has a result.
 */
using System;
using System.Collections.Generic;
using Model;
using System.Collections;
using System.Reflection;
using Utils;
using System.Threading;

namespace UserTrackService
{
    public class UserTrackingProxy : IUserTracking, IDisposable
    {
        /// <summary>
        /// Must be set before queued requests are processed. While it is null, PersisAllRequests
        /// returns without touching the queue, so requests pile up, and direct calls log a
        /// null-reference failure and return -1 or nothing.
        /// </summary>
        private IUserTracking _remoteObject = null;

        public IUserTracking RemoteObject
        {
            get { return _remoteObject; }
            set { _remoteObject = value; }
        }

        Queue<CallingRequest> _callingRequests = new Queue<CallingRequest>();

        public void AddTrackRequest(CallingRequest callingRequest)
        {
            lock (_callingRequests)
            {
                _callingRequests.Enqueue(callingRequest);
            }
        }

        /// <summary>
        /// Maps method names to the MethodInfo found on this.GetType(). A name with no matching
        /// public method is cached as null, so later requests for it are skipped without another
        /// lookup.
        /// </summary>
        Hashtable _htMethodCache = new Hashtable();

        public void Run()
        {
            // The loop never ends, so it holds one pool thread for the life of the process. Each
            // pass sleeps five seconds before draining.
            ThreadPool.QueueUserWorkItem(new WaitCallback(o => 
                {
                    while (true)
                    {
                        Thread.Sleep(5 * 1000);                       
                        PersisAllRequests();                      
                    }
                }));            
        }

        public void Dispose()
        {           
            // Flushes whatever is queued at this moment. It does not stop the loop started by Run.
            PersisAllRequests();       
        }

        public void PersisAllRequests()
        {
            try
            {
                if (_remoteObject == null)
                {
                    return;
                }

                while (true)
                {
                    CallingRequest request;
                    // Only the dequeue is locked, so producers can keep adding while a request is
                    // being sent. The loop ends when the queue is found empty.
                    lock (_callingRequests)
                    {
                        if (_callingRequests.Count == 0)
                        {
                            break;
                        }
                        request = _callingRequests.Dequeue();
                    }

                    var methodInfo = (MethodInfo)null;
                    if (_htMethodCache.ContainsKey(request.Method))
                    {
                        methodInfo = _htMethodCache[request.Method] as MethodInfo;
                    }
                    else
                    {
                        methodInfo = this.GetType().GetMethod(request.Method);
                        _htMethodCache[request.Method] = methodInfo;
                    }

                    if (methodInfo != null)
                    {
                        // Params are passed by position, so they must match the target's parameter
                        // count and types. Otherwise Invoke throws, the outer catch logs it, this
                        // request is lost and the rest stay queued for the next pass. Return
                        // values of the int methods are discarded here.
                        methodInfo.Invoke(this, request.Params);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(ex);
            }
        }

        #region IUserTracking 成员

        public int FeatureTrack(EnumApplicationId applicationID, string module, string action, string data, DateTime timeStamp)
        {
            try
            {
                // Returns the remote result. Any exception, including one from a null
                // RemoteObject, is logged and turned into -1, so callers cannot tell the cause
                // from the value.
                return _remoteObject.FeatureTrack(applicationID, module, action, data, timeStamp);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("UserTracking FeatureTrack error: ", ex);
                return -1;
            }
        }

        public int SessionStart(EnumApplicationId applicationID, string grade, string subject, string bookCode, string data, DateTime startTime)
        {
            try
            {
                return _remoteObject.SessionStart(applicationID, grade, subject, bookCode, data, startTime);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("UserTracking SessionStart error: ", ex);
                return -1;
            }
        }

        public void SessionLogin(EnumApplicationId applicationID, string userName, bool loginOut, DateTime timeStamp)
        {
            try
            {
                // The void forwarders log and swallow failures, giving the caller no signal.
                _remoteObject.SessionLogin(applicationID, userName, loginOut, timeStamp);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("UserTracking SessionLogin error: ", ex);
            }
        }

        public void SessionSwitch(EnumApplicationId fromApplicationID, EnumApplicationId toApplicationId, string grade, string subject, string bookCode, DateTime fromAppStartTime, DateTime fromAppEndTime)
        {
            try
            {
                _remoteObject.SessionSwitch(fromApplicationID, toApplicationId, grade, subject, bookCode, fromAppStartTime, fromAppEndTime);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("UserTracking SessionSwitch error: ", ex);
            }
        }

        public void SessionEnd(EnumApplicationId applicationID, DateTime endTime)
        {
            try
            {
                _remoteObject.SessionEnd(applicationID, endTime);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("UserTracking SessionEnd error: ", ex);
            }
        }

        public int FileUsage(EnumApplicationId applicationID, string module, ResourceIndex fileIndexInfo, int operation, DateTime timeStamp)
        {
            try
            {
                return _remoteObject.FileUsage(applicationID, module, fileIndexInfo, operation, timeStamp);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("UserTracking FileUsage error: ", ex);
                return -1;
            }
        }

        public int FileUsage2(EnumApplicationId applicationID, string module, string fileId, string fileLocation, string fileExtension, ResourceUsage fileUsage, int operation, DateTime timeStamp)
        {
            try
            {
                return _remoteObject.FileUsage2(applicationID, module, fileId,fileLocation,fileExtension,fileUsage, operation, timeStamp);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("UserTracking FileUsage error: ", ex);
                return -1;
            }
        }

        public int Exception(EnumApplicationId applicationID, Exception exception, DateTime timeStamp)
        {
            try
            {
                return  _remoteObject.Exception(applicationID, exception, timeStamp);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("UserTracking Exception error: ", ex);
                return -1;
            }
        }

        public int TrackFile(EnumApplicationId applicationID, string fileLocation, string fileType, string data, DateTime timeStamp)
        {
            try
            {
                return _remoteObject.TrackFile(applicationID, fileLocation, fileType, data, timeStamp);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug("UserTracking TrackFile error: ", ex);
                return -1;
            }
        }

        #endregion

        #region IUserTracking 成员


        /// <summary>
        /// Has an empty body, so a queued "Hello" request is invoked and does nothing.
        /// </summary>
        public void Hello()
        {
        }

        #endregion
    }

    public class CallingRequest
    {
        /// <summary>
        /// Method must equal the name of a public method on UserTrackingProxy. For example, new
        /// CallingRequest("SessionEnd", appId, endTime) later runs SessionEnd(appId, endTime).
        /// Passing no arguments gives an empty Params array.
        /// </summary>
        public CallingRequest(string method, params object[] param)
        {
            this.Method = method;
            this.Params = param;
        }

        public string Method { get; set; }

        public object[] Params { get; set; }

    }

}
