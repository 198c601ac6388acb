/*
 * Base class for tasks that call the gateway with HTTP form posts. Execute fixes the order of
 * calls. GetNonce clears the shared parameter table and gets a fresh nonce, then a subclass's
 * GetParameters fills the table, then Run sends the request. The token is kept in a static field
 * that every instance shares, and it is fetched only when needed through ValidateClient, which
 * signs the app secret, a timestamp and the nonce with SHA-1.
 */
using System;
using System.Collections;
using System.Text;
using GatewayProxy;
using GatewayProxy.PostData;
using GatewayProxy.Interface;
using Utils;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security.Cryptography;

/*
* 使用网关的接口均继成自该类
*/
namespace com.milefen.UADTool
{
    public class GatewayProtocolTask : Task
    {
        /// <summary>
        /// 任务完成事件定义点
        /// </summary>
        #region 任务完成事件定义点
        public override event TaskCompletedDelegate OnTaskCompletedEvent;
        public override event TaskStatusChanagedDelegate OnTaskStatusChanagedEvent;
        public override event TaskFailedDelegate OnTaskFailedEvent;
        public override event TaskCanceledDelegate OnTaskCanceledEvent;

        #endregion
        #region 对外变量定义点
        /// <summary>
        /// 传入参数定义点
        /// </summary>
        protected Hashtable _Parameters = new Hashtable();
        #endregion

        #region 私有变量定义点

        private string _appkey = "<app-key>";
        /// <summary>
        /// Only GetNonce sets this, on this instance. ValidateClient reads it, so GetNonce must run
        /// first; otherwise it is null and GetPostData throws when it calls ToString on it.
        /// </summary>
        private string _Nonce = null;

        /// <summary>
        /// This field is static, so one token is shared by every task instance until UpdateToken
        /// replaces it.
        /// </summary>
        private static string _Token = null;

        private string _AppUrl = null;

        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramsTable"></param>
        public GatewayProtocolTask(Hashtable paramsTable) : base(paramsTable)
        {

        }
        /// <summary>
        /// 远端管理器IP
        /// </summary>
        public string AppUrl
        {

            get
            {
                // The "appurl" setting is read only while no URL is cached. A value set through
                // the setter takes priority. If the key is missing, the value stays null and the
                // lookup repeats on every get.
                if (string.IsNullOrEmpty(_AppUrl))
                {
                    _AppUrl = ConfigurationManager.AppSettings["appurl"];
                }
                return _AppUrl;

            }

            set
            {

                _AppUrl = value;

            }

        }

        public override TaskInfos GetTaskInfos()
        {
            // The base class has no task info to report, so it returns null.
            return null;
        }


        /// <summary>
        /// 得到Token
        /// </summary> 
        public string Token
        {

            get
            {
                // ValidateClient is called only when the cached token is null or empty. The bare
                // throw passes its exceptions on with their original stack.
                if (string.IsNullOrEmpty(_Token))
                {
                    try
                    {
                        _Token = ValidateClient();
                    }
                    catch (Exception ex)
                    {

                        throw;

                    }
                }

                return _Token;

            }
        }

        /// <summary>
        /// 计算Token字符串
        /// </summary>
        protected virtual string GetSign()
        {
            return "";
        }
        /// <summary>
        /// 从新登入取Token
        /// </summary>
        public void UpdateToken()
        {
            try
            {
                // Always fetches a new token, which replaces the one shared by all instances.
                _Token = ValidateClient();
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        private string GetValidateClientSignStr(string appSecret, string timestamp, string nonce)
        {
            // Fields are signed in this order: appsecret, timestamp, nonce. A null nonce is
            // formatted as an empty value.
            string msg = string.Format("appsecret={0}&timestamp={1}&nonce={2}", appSecret, timestamp, nonce);

            return DigestAndBase64Message(msg);

        }
        private string DigestAndBase64Message(string msg)
        {
            // A SHA-1 digest is 20 bytes, so its Base64 form is 28 characters ending in one '='.
            // The whole string is then lowercased.
            SHA1 sha1 = new SHA1CryptoServiceProvider();
            byte[] bytResult = sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(msg));

            string Signature = Convert.ToBase64String(bytResult).ToLower();

            return Signature;
        }

        private string ValidateClient()
        {

            string timestamp = "1111"; //示例
            string sign = "0123456";
            string appsecret = "<app-secret>"; 

            //验证客户端密钥
            sign = GetValidateClientSignStr(appsecret, timestamp, _Nonce);

            // Uses its own parameter table, so anything a subclass has put in _Parameters is kept.
            Hashtable validateParams = new Hashtable();
            validateParams.Add("appkey", _appkey);
            validateParams.Add("timestamp", timestamp);
            validateParams.Add("nonce", _Nonce);
            // GetPostData does not URL-encode anything, so '+' in the Base64 sign is escaped by
            // hand here; otherwise a form decoder reads it as a space. '/' and '=' are left as
            // they are.
            validateParams.Add("sign", sign.Replace("+", "%2b"));
            // Adding the current ticks makes every validation URL different.
            string RetStr = SendPostRequest(AppUrl + "?method=validateclient&ticks=" + DateTime.Now.Ticks.ToString(), validateParams);

            ProtocolObject Obj = new ProtocolObject(RetStr);

            return "";

        }
        public override void Init()
        {

        }
        /// <summary>
        /// 所有任务都必须调用的流程或者公用的基础流程
        /// </summary>
        public void  Execute()
        {
            // GetNonce must come before GetParameters because it clears _Parameters. In the
            // reverse order, whatever the subclass had added would be wiped out.
            GetNonce();
            GetParameters();
            Run();
        }

        public virtual void  Run()
        {
             
        }

        protected void GetNonce()
        {
            try
            {

                _Parameters.Clear();
                _Parameters["method"] = "getnonce";  //获得随机数 

                string str = SendPostRequest(AppUrl, _Parameters);
                ProtocolObject obj = new ProtocolObject(str);
                // An invalid or failed reply throws here. That exception is caught below and
                // wrapped like any other.
                if (obj.IsValidProtocol && obj.IsInvokeMethodSuccess)
                {
                    _Nonce = obj.Data;
                }
                else
                {
                    throw new Exception("get nonce error");

                }


            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(string.Format("从服务端获取随机数异常错误"), ex);
                // The original exception is logged in full, but the new one carries only its stack
                // trace text after "get nonce error:".
                throw new Exception("get nonce error:" + ex.StackTrace);

            }

        }

        /// <summary>
        /// 发送get 方式
        /// </summary>
        /// <param name="method">方法请求</param>
        /// <param name="para">参数</param>
        /// <returns></returns>
        public string SendGetRequest(string method, string para)
        {
            // para is appended after a slash, so AppUrl "A" and para "b" give "A/b". The using
            // blocks close the reader and the response even if ReadToEnd throws.
            string Url = string.Format("{0}/{1}", AppUrl, para);
            HttpWebRequest WebRequests = (HttpWebRequest)WebRequest.Create(Url);

            using (HttpWebResponse WebResponses = (HttpWebResponse)WebRequests.GetResponse())
            using (StreamReader sReader = new StreamReader(WebResponses.GetResponseStream()))
            {
                return sReader.ReadToEnd();
            }
        }

        /// <summary>
        /// 所有参数在此处填写
        /// </summary>
        protected virtual void GetParameters()
        {

        }
        protected string GetPostData(Hashtable paras)
        {
            string dataString = "";
            IDictionaryEnumerator enumInstance = paras.GetEnumerator();
            while (enumInstance.MoveNext())
            {
                // Each entry becomes "&key=value" in Hashtable order, which is not the order of
                // insertion. For example, {appkey=k, nonce=n} gives "&appkey=k&nonce=n", and the
                // leading '&' is dropped below.
                dataString += string.Format("&{0}={1}", enumInstance.Key.ToString(), enumInstance.Value.ToString());
            }
            // An empty table leaves an empty string, and Substring(1, -1) then throws
            // ArgumentOutOfRangeException.
            return dataString.Substring(1, dataString.Length - 1);
        }
        /// <summary>
        /// 发送Post请求
        /// </summary>
        /// <param name="url">URL地址</param>
        /// <param name="paras">请求参数集合</param>
        /// <returns>请求结果</returns>
        protected string SendPostRequest(string url, Hashtable paras)
        {
            // The body is built before the try block, so exceptions from GetPostData reach the
            // caller, unlike network errors.
            string dataString = GetPostData(paras);

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            byte[] rawData = Encoding.UTF8.GetBytes(dataString);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            // The length is counted in UTF-8 bytes, not characters, so one Chinese character
            // counts as 3.
            req.ContentLength = rawData.Length;

            string result = string.Empty;
            Stream requestStream = null;
            StreamReader sr = null;
            HttpWebResponse rps = null;
            try
            {
                requestStream = req.GetRequestStream();
                requestStream.Write(rawData, 0, rawData.Length);
                rps = (HttpWebResponse)req.GetResponse();
                sr = new StreamReader(rps.GetResponseStream(), Encoding.Default);
                result = sr.ReadToEnd();

            }
            catch (Exception ex)
            {
                // Network errors and error statuses such as 404, which GetResponse raises as
                // WebException, are logged and swallowed, so the caller gets an empty string
                // instead.
                LogUtil.Log.Error(ex.StackTrace, ex);
            }
            finally
            {
                if (requestStream != null)
                    requestStream.Close();
                if (sr != null)
                    sr.Close();
                if (rps != null)
                    rps.Close();
            }
            return result;
        }

      
    }
}
