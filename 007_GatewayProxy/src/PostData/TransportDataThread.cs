/*
 * Runs a single HTTP request with the given method against url and stores the status and the UTF-8
 * text of the reply in Result. ThreadStart queues SendPostRequest on the thread pool, while
 * GetResultStringAsync runs it on the caller's thread and returns Result. SendPostRequest signs
 * every request that is not a login and checks that the host and port answer. It then adds nonce
 * and extra headers and sends a form body only for a POST with data. Whether it succeeds or fails,
 * it sets ThreadStateCode and raises ThreadFinished.
 */
using GatewayProxy.Interface;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Utils;

namespace GatewayProxy.PostData
{
    public class TransportDataThread : TaskThread
    {
        /// <summary>
        /// This field is static, so one retry count applies to every instance. It is passed to
        /// UADHelper.TryConnectServer before each request.
        /// </summary>
        public static int PingRetryTime = 1;
        int mPingTimeOut = 0;

        public int PingTimeOut
        {
            set { mPingTimeOut = value; }
            get { return mPingTimeOut; }
        }

        #region 参数
        public event Action<TaskThread> ThreadFinished;

        string url = string.Empty;
        HttpMethod httpMethod = HttpMethod.POST;
        Hashtable paras = null;
        #endregion

        internal TransportDataThread(string url, HttpMethod httpMethod, Hashtable paras, int pingTimeout)
        {
            this.url = url;
            this.paras = paras;
            this.httpMethod = httpMethod;
            PingTimeOut = pingTimeout;
        }

        #region 重写方法
        /// <summary>
        /// 同步发送请求并返回结果。
        /// </summary>
        /// <returns>请求结果。</returns>
        public TaskResult GetResultStringAsync()
        {
            SendPostRequest(null);
            return Result;
        }

        public override void ThreadStart()
        {
            // UnsafeQueueUserWorkItem does not flow the caller's execution context to the pool
            // thread. ThreadCancel and ThreadSuspend do nothing, so a queued request cannot be
            // stopped through this class.
            System.Threading.ThreadPool.UnsafeQueueUserWorkItem(new WaitCallback(SendPostRequest), null);
        }


        public override void ThreadSuspend()
        {
        }

        public override void ThreadCancel()
        {
        }
        #endregion

        /// <summary>
        /// 发起POST网络请求
        /// </summary>
        private void SendPostRequest(object state)
        {
            ThreadStateCode = TaskErrorCode.Start_Ok;
            MemoryStream buf = null;
            Stream reqStream = null;
            Stream streamResponse = null;
            StreamReader sr = null;
            HttpWebRequest request = null;
            HttpWebResponse loWebResponse = null;
            try
            {

                // A malformed url throws here, before any header work, and ends as Net_Error. Its
                // host and port feed the reachability check below.
                Uri urlTemp = new Uri(url);
                request = (HttpWebRequest)WebRequest.Create(url);

                //签名
                string secretKey;  //密钥
                // Every task type except Login gets the APPKEY and Authorization headers. A
                // missing TaskType key also counts as signed.
                if (!paras.Contains("TaskType") || (TaskType)paras["TaskType"] != TaskType.Login)
                {
                    // A null paras, or a TaskType entry whose value is not a TaskType, throws in
                    // the condition above and ends as Net_Error.
                    secretKey = HttpWebResponseUtility.GetSecretKey(url);
                    request.Headers.Add("APPKEY", HttpWebResponseUtility.AppKey);
                    request.Headers.Add("Authorization", secretKey);
                }

                // The reachability check runs before any request I/O. On failure, the throw is
                // caught below and the task ends as Net_Error.
                if (!UADHelper.TryConnectServer(PingRetryTime, urlTemp.Host, urlTemp.Port))
                {
                    Utils.LogUtil.Log.Error(string.Format("无法连接通服务器{0}:{1}端口，传输数据失败！", urlTemp.Host, urlTemp.Port));
                    throw new Exception(string.Format("和服务器{0}:{1}端口连接失败!", urlTemp.Host, urlTemp.Port));
                }

                request.Method = httpMethod.ToString();
                request.Headers.Add("Accept-Encoding", "gzip,deflate");
                request.Headers.Add("NONCE", HttpWebResponseUtility.nonce);
                // Zero length is what a GET and a POST without form data send. It is replaced
                // below when a body is written.
                request.ContentLength = 0;
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                if (httpMethod == HttpMethod.POST)
                {
                    // A TaskType entry, when present, is posted as a form field too, since
                    // GetPostData sends every non-null entry.
                    string postData = GetPostData(paras);
                    if (!string.IsNullOrEmpty(postData))
                    {
                        byte[] byteArray = null;

                        byteArray = Encoding.UTF8.GetBytes(postData);

                        request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
                        request.ContentLength = byteArray.Length;

                        reqStream = request.GetRequestStream();
                        reqStream.WriteTimeout = UADControl.HttpTimeOut;
                        reqStream.Write(byteArray, 0, byteArray.Length);
                    }
                }

                // Adds further headers taken from paras through UADHelper.
                UADHelper.AddHttpHeader(request.Headers, paras);

                // A non-success HTTP status makes GetResponse throw a WebException, so Result
                // holds only replies that GetResponse returned normally.
                loWebResponse = (HttpWebResponse)request.GetResponse();
                streamResponse = loWebResponse.GetResponseStream();
                int count;
                byte[] buftemp = new byte[2048];
                buf = new MemoryStream();
                while ((count = streamResponse.Read(buftemp, 0, buftemp.Length)) != 0)
                {
                    buf.Write(buftemp, 0, count);
                }
                buf.Flush();

                //decode
                string contentReceived = Encoding.UTF8.GetString(buf.ToArray());

                // The reply is decoded as UTF-8. An empty body is only logged and still becomes a
                // Success result with empty text.
                if (string.IsNullOrEmpty(contentReceived))
                {
                    Utils.LogUtil.Log.Warn("从服务端获取数据为空");
                }

                // Result is assigned only here, so a failed run leaves whatever Result held
                // before.
                Result = new TaskResult(loWebResponse.StatusCode, contentReceived);

                ThreadStateCode = TaskErrorCode.Success;

            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(ex.StackTrace, ex);
                ThreadStateCode = TaskErrorCode.Net_Error;
            }
            finally
            {

                if (buf != null) buf.Close();
                if (sr != null) sr.Close();
                if (streamResponse != null) streamResponse.Close();
                if (reqStream != null) reqStream.Close();
                if (loWebResponse != null) loWebResponse.Close();
                if (request != null) request.Abort();
            }

            // Raised after cleanup on both success and Net_Error. When started through
            // ThreadStart, it runs on a pool thread.
            if (ThreadFinished != null)
            {
                ThreadFinished(this);
            }

        }


        /// <summary>
        /// 转换post键值对为转换后的格式。
        /// </summary>
        /// <param name="paras">post键值对。</param>
        /// <returns>转换后的格式。</returns>
        private string GetPostData(Hashtable paras)
        {
            // A null or empty paras gives an empty string, which makes SendPostRequest skip the
            // body entirely.
            if (paras == null || paras.Keys.Count == 0)
            {
                return string.Empty;
            }

            string result = string.Empty;

            IDictionaryEnumerator en = paras.GetEnumerator();

            while (en.MoveNext())
            {
                object obj = en.Value;
                if (obj != null)
                {
                    //POST Escape "+" to "%2b"
                    string postValue = obj.ToString();
                    // The value is form-encoded: "+" becomes "%2b", so form decoding does not read
                    // it as a space, and "&", "=" and "%" stay inside the value.
                    postValue = System.Web.HttpUtility.UrlEncode(postValue);
                    result += string.Format("&{0}={1}", en.Key.ToString(), postValue);
                }
            }
            // Drops the leading "&": {k="a&b"} gives "k=a%26b". With several keys, order follows
            // Hashtable enumeration.
            return result.Length > 0 ? result.Substring(1, result.Length - 1) : result;
        }
    }
}
