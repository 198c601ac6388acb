/*
 * Sends one URL-encoded form POST to a fixed url and keeps the reply body as text. ThreadStart
 * runs SendPostRequest on a new thread, while GetResultStringAsync runs it on the caller's thread
 * and returns the stored text. SendPostRequest moves ThreadStateCode from Start_Ok to Success or
 * Net_Error, stores the body decoded with Encoding.Default in the result field, and then raises
 * ThreadFinished. GetNonce makes a separate GET to serviceUri plus "getnonce" and returns the
 * protocol data, or an empty string on any failure.
 */
using GatewayProxy.Interface;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections;
using System.Web;

namespace GatewayProxy.PostData
{
    /// <summary>
    /// 以post形式传输协议格式的新线程类，该类未处理返回Error的情况。
    /// </summary>
    public class ProtocolPostDataThread : TaskThread
    {
        /// <summary>
        /// 线程结束时委托。
        /// </summary>
        public event Action<TaskThread> ThreadFinished;

        /// <summary>
        /// 字符串正文
        /// </summary>
        string result;
        /// <summary>
        /// 字符串正文
        /// </summary>
        public string Result
        {
            get { return result; }
            // Assigning null or an empty string forces a full garbage collection. SendPostRequest
            // writes the field directly, so it does not trigger this.
            set
            {
                result = value;
                if (string.IsNullOrEmpty(result))
                {
                    GC.Collect();
                }
            }
        }
        
        private string url = string.Empty;
        
        private string serviceUri = string.Empty;
               
        private Hashtable paras = null;

        private Thread thisThread;

        internal ProtocolPostDataThread(string url, string serviceUri, Hashtable paras)
        {
            this.url = url;
            this.serviceUri = serviceUri;
            this.paras = paras;
        }

        /// <summary>
        /// 同步发送web请求。
        /// </summary>
        /// <returns>返回的字符串正文。</returns>
        public  string GetResultStringAsync()
        {
            SendPostRequest();
            // Returns the field as the request left it. On failure only ThreadStateCode changes,
            // so this is null or whatever an earlier run stored.
            return result;
        }

        /// <summary>
        /// 开始线程。
        /// </summary>
        public override void ThreadStart()
        {
            thisThread = new Thread(new ThreadStart(SendPostRequest));
            // The thread reference is kept so that ThreadCancel can abort this request thread.
            thisThread.Start();
        }

        /// <summary>
        /// 挂起线程（.net 4 fx 已过时）。
        /// </summary>
        public override void ThreadSuspend()
        {
        }

        /// <summary>
        /// 中止线程。
        /// </summary>
        public override void ThreadCancel()
        {
            thisThread.Abort();
        }

        /// <summary>
        /// 手动从服务端获取随机数。
        /// </summary>
        /// <returns></returns>
        private string GetNonce()
        {
            string str = string.Empty;
            System.IO.Stream loStream = null;
            System.IO.StreamReader loReader = null;
            HttpWebResponse loWebResponse = null;
            HttpWebRequest loHttpWebRequest = null;
            try
            {
                // This is a plain GET, and UADControl.HttpTimeOut serves as both the request
                // timeout and the stream read timeout.
                loHttpWebRequest = (HttpWebRequest)WebRequest.Create(serviceUri + "getnonce");
                loHttpWebRequest.Timeout = UADControl.HttpTimeOut;

                loWebResponse = (HttpWebResponse)loHttpWebRequest.GetResponse();
                loStream = loWebResponse.GetResponseStream();

                loStream.ReadTimeout = UADControl.HttpTimeOut;
                // The nonce reply is decoded with Encoding.Default, while request bodies in this
                // class are encoded as UTF-8.
                loReader = new StreamReader(loStream, Encoding.Default);
                str = loReader.ReadToEnd();

                if (string.IsNullOrEmpty(str))
                {
                    Utils.LogUtil.Log.Error("从服务端获取随机数错误，获取数据为空");
                    return "";
                }

                // An empty body, a reply that is not valid protocol, a failed invocation and any
                // exception all return an empty string. Only the log line differs, so callers
                // cannot tell these cases apart by the return value.
                ProtocolObject po = new ProtocolObject(str);
                if (po.IsValidProtocol)
                {

                    if (po.IsInvokeMethodSuccess)
                    {
                        return po.Data;
                    }
                    else
                    {
                        Utils.LogUtil.Log.Error(string.Format("从服务端获取随机数错误，错误码:{0}，错误信息：{1}", po.ErrorCode, po.Data));
                        return "";
                    }
                }
                else
                {
                    Utils.LogUtil.Log.Error(string.Format("从服务端获取随机数错误，数据不是有效的协议格式:{0}", str));
                    return "";
                }

            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("从服务端获取随机数异常错误{0}", ex.Message), ex);
                return "";
            }
            finally
            {
                // Closes whichever of reader, stream and response were created before a failure,
                // in reverse order of creation, and aborts the request.
                if (loReader != null) loReader.Close();
                if (loStream != null) loStream.Close();
                if (loWebResponse != null) loWebResponse.Close();
                if (loHttpWebRequest != null) loHttpWebRequest.Abort();
            }
        }

        /// <summary>
        /// 发起POST网络请求
        /// </summary>
        private void SendPostRequest()
        {
            ThreadStateCode = TaskErrorCode.Start_Ok;
            // The body is built before the try, so an error here escapes without setting Net_Error
            // or raising ThreadFinished.
            string postData = GetPostData(paras);
            Utils.LogUtil.Log.Debug(string.Format("发起网关请求:{0}", url));
            Utils.LogUtil.Log.Debug("网关请求开始时间" + System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            byte[] byteArray = Encoding.UTF8.GetBytes(postData);

            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            // ContentLength must hold the byte count of the encoded body and be set before the
            // request stream is opened.
            request.ContentLength = byteArray.Length;

            request.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate");
            // Asks for gzip or deflate and lets HttpWebRequest decompress, so the bytes read below
            // are already plain.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            Stream reqStream = null;
            Stream streamResponse = null;
            StreamReader sr = null;
            HttpWebResponse loWebResponse = null;
            try
            {
                reqStream = request.GetRequestStream();
                // Only the body write gets UADControl.HttpTimeOut here; request.Timeout keeps its
                // default.
                reqStream.WriteTimeout = UADControl.HttpTimeOut;
                reqStream.Write(byteArray, 0, byteArray.Length);

                // A non-success HTTP status makes GetResponse throw a WebException. That lands in
                // the catch as Net_Error and leaves result unchanged.
                loWebResponse = (HttpWebResponse)request.GetResponse();
                streamResponse = loWebResponse.GetResponseStream();
                int count;
                byte[] buf = new byte[2048];
                MemoryStream loMemoryStream = new MemoryStream();
                // Copies the response in chunks of at most 2048 bytes until Read returns 0. A
                // 5000-byte body might arrive as 2048, 2048 and 904 bytes.
                while ((count = streamResponse.Read(buf, 0, buf.Length)) != 0)
                {
                    loMemoryStream.Write(buf, 0, count);
                }
                loMemoryStream.Flush();

                // The whole buffered reply is decoded at once with Encoding.Default, unlike the
                // UTF-8 request body.
                result = Encoding.Default.GetString(loMemoryStream.ToArray());

                if (string.IsNullOrEmpty(result))
                {
                    Utils.LogUtil.Log.Warn("从服务端获取数据为空");

                }
                // An empty reply still counts as Success; only the warning marks it.
                ThreadStateCode = TaskErrorCode.Success;

            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(ex.StackTrace, ex);
                ThreadStateCode = TaskErrorCode.Net_Error;
            }
            finally
            {
                Utils.LogUtil.Log.Debug("网关请求结束时间" + System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                if (sr != null) sr.Close();
                if (streamResponse != null) streamResponse.Close();
                if (reqStream != null) reqStream.Close();
                if (loWebResponse != null) loWebResponse.Close();
                if (request != null) request.Abort();
            }

            // Raised on both the Success and the Net_Error path. When started through ThreadStart,
            // it runs on the request thread, not the caller's.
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
            HttpUtility HttpUtilityUrl = new HttpUtility();
            string result = string.Empty;

            // Each non-null entry becomes key=value. Keys are written as they are and values are
            // URL-encoded. Order follows Hashtable enumeration, not insertion.
            IDictionaryEnumerator en = paras.GetEnumerator();

            while (en.MoveNext())
            {
                object obj = en.Value;
                if (obj != null)
                {
                    string postValue = obj.ToString();
                    // The value is form-encoded: "+" becomes "%2b", so form decoding does not read
                    // it as a space, and "&", "=" and "%" stay inside the value.
                    postValue = HttpUtility.UrlEncode(postValue);
                    result += string.Format("&{0}={1}", en.Key.ToString(), postValue);
                }
            }
            // Strips the leading "&": {a="1", b="x y"} gives "a=1&b=x+y" or "b=x+y&a=1". An empty
            // table, or one with only null values, gives "".
            return result.Length > 0 ? result.Substring(1, result.Length - 1) : result;
        }



    }
}
