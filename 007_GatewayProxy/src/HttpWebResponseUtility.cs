/*
 * Builds signed HTTP GET calls to a resource service and caches access tokens per server.
 * GenerateSecretKey drives the flow: Getaddress sets the thread-static requestServer.
 * GenerateToken then reuses a token from the process-wide TokensTable, or gets a new one by
 * fetching a security code, hashing it with AppKey and AppSecret and exchanging the hash. Finally
 * GetNONCE and GetPath feed an MD5 that becomes the Basic authorization value. requestServer,
 * accessToken and nonce are per thread and carry data between these calls, so the calls must run
 * in this order on one thread. GetYunToken is a separate OAuth client-credentials request.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Utils;

namespace GatewayProxy
{
    public class HttpWebResponseUtility
    {
        /// <summary>
        /// Token lifetime in minutes; 0 means not yet computed, so LimitTime loads it on first use.
        /// </summary>
        private static double _limitTime = 0;
        private static readonly string DefaultUserAgent = "mileFen";
        private static string _appKey = string.Empty;
        private static string _appSecret = string.Empty;
        /// <summary>
        /// Keyed by the server prefix returned by Getaddress. TokenDateTable holds, under the same
        /// key, the DateTime.Now text recorded when the token was stored.
        /// </summary>
        public static Hashtable TokensTable = new Hashtable();
        public static Hashtable TokenDateTable = new Hashtable();
        public static string YunAppkey { get { return "YOUR_YUN_APP_KEY"; } }

        /// <summary>
        /// 鉴权超时时间 单位为分钟
        /// </summary>
        private static double LimitTime
        {
            get
            {
                // If GetOutOfDateTime fails, the value stays 0 and the load is retried on the next
                // read; meanwhile IsOutOfDate treats any cached token older than 0 minutes as
                // expired.
                if (_limitTime == 0)
                {
                    GetOutOfDateTime();
                }
                return _limitTime;
            }
        }
        /// <summary>
        /// 通信密钥
        /// </summary>
        private static string AppSecret
        {
            get
            {
                // Loaded lazily from configuration. A configured empty string leaves _appSecret
                // empty, so the load repeats on every access.
                if (string.IsNullOrEmpty(_appSecret))
                {
                    GetAppSecret();
                }
                return _appSecret;
            }
        }
        /// <summary>
        /// 注册应用
        /// </summary>
        public static string AppKey
        {
            get
            {
                // Same lazy pattern as AppSecret; this value is also sent as the APPKEY header of
                // every GET built here.
                if (string.IsNullOrEmpty(_appKey))
                {
                    GetAppKey();
                }
                return _appKey;
            }
        }


        public static HttpWebResponse CreateGetHttpResponse(string url, int? timeout, string userAgent, CookieCollection cookies)
        {
            // Any failure is logged and turned into a null return. This covers the
            // ArgumentNullException for an empty url and the WebException that GetResponse raises
            // for error status codes.
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    throw new ArgumentNullException("url");
                }
                var request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "GET";
                request.Accept = "application/json";
                request.Headers.Add("APPKEY", AppKey);
                request.UserAgent = DefaultUserAgent;
                // A non-empty userAgent replaces the default; a null timeout keeps the
                // HttpWebRequest default.
                if (!string.IsNullOrEmpty(userAgent))
                {
                    request.UserAgent = userAgent;
                }
                if (timeout.HasValue)
                {
                    request.Timeout = timeout.Value;
                }
                if (cookies != null)
                {
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(cookies);
                }
                return request.GetResponse() as HttpWebResponse;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取响应的字符串
        /// </summary>
        /// <param name="requestUri"></param>
        /// <returns></returns>
        public static string GetResponse(string requestUri)
        {
            // Empty input and a failed request both yield an empty string, which the token helpers
            // treat as failure.
            if (string.IsNullOrEmpty(requestUri))
            {
                return string.Empty;
            }
            var response = CreateGetHttpResponse(requestUri, null, null, null);
            if (response == null)
            {
                return string.Empty;
            }
            var responseStream = response.GetResponseStream();
            // In this method the body is decoded as UTF-8, whatever charset the server declares.
            var streamReader = new StreamReader(responseStream, Encoding.UTF8);
            string result = streamReader.ReadToEnd();
            streamReader.Close();
            responseStream.Close();
            return result;
        }

        /// <summary>
        /// 根据提供的api路径生成请求需要的临时密钥
        /// </summary>
        /// <param name="url">API,绝对路径</param>
        /// <returns>通过该url获取的临时密钥</returns>
        public static string GetSecretKey(string url)
        {
            // Adds only logging around GenerateSecretKey; an empty result is still returned to the
            // caller.
            var secretKey = "";
            secretKey = GenerateSecretKey(url);
            if (string.IsNullOrEmpty(secretKey))
            {
                LogUtil.Log.Error("无法获取临时密钥");
            }
            return secretKey;
        }


        /// <summary>
        /// 生成utility鉴权临时秘钥
        /// </summary>
        /// <remarks>没有对应权限也会生成一个秘钥</remarks>
        /// <param name="url">绝对Uri</param>
        /// <returns>生成utility鉴权临时秘钥</returns>
        public static string GenerateSecretKey(string url)
        {
            requestServer = Getaddress(url);
            if (string.IsNullOrEmpty(requestServer))
            {
                return string.Empty;
            }
            GenerateToken();
            if (string.IsNullOrEmpty(accessToken))
            {
                return string.Empty;
            }
            GetNONCE();
            var path = GetPath(url);
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            // Example: path /resourceservice/books/, token T and nonce 42 hash the text
            // /resourceservice/books/?accesstoken=T&nonce=42, and the method returns "Basic "
            // followed by the lowercase hex digest.
            var md5 = MD5Generator.MD5Encrypt(String.Format("{0}?accesstoken={1}&nonce={2}", path, accessToken, nonce));
            var authorization = String.Format("Basic {0}", md5);
            return authorization;
        }
        /// <summary>
        /// API中出现的服务器IP或者域名
        /// </summary>
        [ThreadStatic]
        public static string requestServer;

        /// <summary>
        /// 获取url中服务器IP或者域名,需要包含提供服务的端口
        /// </summary>
        /// <param name="url">绝对路径</param>
        /// <returns>服务器地址（域名或者IP），如果传入非法网址，返回空字符串</returns>
        public static string Getaddress(string url)
        {
            string pattern = @"http://([\w-]+\.)+([\w-]*)+(:[\w-]*)?/";
            var result = Regex.Match(url, pattern);
            if (result.Success)
            {
                return result.Value;
            }

            return String.Empty;
        }
        /// <summary>
        /// 获取URL中请求的路径
        /// </summary>
        /// <param name="url">绝对URL</param>
        /// <returns></returns>
        public static string GetPath(string url)
        {
            // Keeps the leading slash and each following segment that ends in a slash, and drops
            // the last segment and the query: /resourceservice/books/123?x=1 gives
            // /resourceservice/books/. A segment containing a dot stops the match, so /a/b.c/d/
            // gives /a/.
            string pattern = @"/([\w-]*/)*";
            var uri = new Uri(url);

            var result = Regex.Match(uri.AbsolutePath, pattern);

            if (result.Success)
            {
                return result.Value;
            }

            return string.Empty;
        }
        /// <summary>
        /// accesstoken，用于使用utility Api的令牌
        /// </summary>
        [ThreadStatic]
        private static string accessToken;
        /// <summary>
        /// 生成access token
        /// </summary>
        public static void GenerateToken()
        {
            // For a cached token that has not expired, accessToken is set and the method returns.
            // An expired entry is removed from both tables before a new token is requested.
            if (TokensTable.ContainsKey(requestServer))
            {
                if (!IsOutOfDate(requestServer))
                {
                    accessToken = TokensTable[requestServer].ToString();
                    return;
                }
                TokensTable.Remove(requestServer);
                TokenDateTable.Remove(requestServer);
            }

            var securityCode = GetSecurityCode();
            if (string.IsNullOrEmpty(securityCode))
            {
                accessToken = string.Empty;
                return;
            }
            // The hashed text is AppKey&AppSecret&securityCode as a lowercase MD5 hex string, and
            // it is sent to the token endpoint to obtain the access token.
            var token = MD5Generator.MD5Encrypt(string.Format("{0}&{1}&{2}", AppKey, AppSecret, securityCode));
            accessToken = GetSecurityToken(token);
            if (string.IsNullOrEmpty(accessToken))
            {
                accessToken = string.Empty;
                return;
            }
            // Only non-empty tokens are cached, stamped with the local time as text that
            // IsOutOfDate parses back.
            TokensTable.Add(requestServer, accessToken);
            TokenDateTable.Add(requestServer, DateTime.Now.ToString());

        }
        public static bool IsOutOfDate(string requestServer)
        {
            // TokenDateTable must hold requestServer; GenerateToken adds to both tables together
            // and checks TokensTable first. With the 1440-minute lifetime, a token stored 1441
            // minutes ago counts as expired.
            var dateStr = TokenDateTable[requestServer].ToString();
            var date = DateTime.Parse(dateStr);
            if (DateTime.Now.Subtract(date).TotalMinutes > LimitTime)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 随机数，用于与accesstoken 组合成临时秘钥
        /// </summary>
        [ThreadStatic]
        public static string nonce;

        /// <summary>
        /// 获取安全码
        /// </summary>
        public static string GetSecurityCode(string url = "")
        {
            // A non-empty url replaces this thread's requestServer; otherwise the value set by
            // GenerateSecretKey is used.
            if (!String.IsNullOrEmpty(url))
            {
                requestServer = Getaddress(url);
            }
            //获取安全码
            var requestUri = string.Format("{0}resourceservice/security/code/", requestServer);
            var result = GetResponse(requestUri);
            if (string.IsNullOrEmpty(result))
            {
                return string.Empty;
            }
            var securityCode = GetReturnData(result);
            return securityCode;
        }
        /// <summary>
        /// 获取安全令牌
        /// </summary>
        /// <returns></returns>
        private static string GetSecurityToken(string requestKey)
        {
            // The key is appended without escaping as the token query parameter; the reply's data
            // field becomes the access token.
            var requestUri = string.Format("{0}resourceservice/security/token/", requestServer);
            requestUri = string.Format("{0}?token={1}", requestUri, requestKey);
            var result = GetResponse(requestUri);
            if (string.IsNullOrEmpty(result))
            {
                return string.Empty;
            }
            var securityToken = GetReturnData(result);
            return securityToken;
        }

        public static string GetReturnData(string jsonText)
        {
            // Expects an object with statuscode and data. Text that cannot be parsed returns null.
            // A statuscode other than 200 shows data in a message box and returns null, which
            // callers treat like an empty result.
            JObject obj;
            try
            {
                obj = JObject.Parse(jsonText);
            }
            catch (Exception)
            {
                return null;
            }
            var statusCode = obj["statuscode"].ToString();
            if (!statusCode.Equals("200"))
            {
                var message = obj["data"].ToString();
                MessageBox.Show(message);
                return null;
            }

            var data = obj["data"].ToString();
            return data;

        }


        /// <summary>
        /// 生成随机数，返回整数
        /// </summary>
        /// <returns></returns>
        private static void GetNONCE()
        {
            // Four random bytes become an Int32 masked with int.MaxValue so the text is
            // non-negative: bytes giving -2147483647 (0x80000001) produce 1.
            var bytes = new byte[4];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            nonce = (BitConverter.ToInt32(bytes, 0) & int.MaxValue).ToString();
        }

        /// <summary>
        /// 读取配置文件中的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object ReadConfig(string key, object defaultValue)
        {
            // A missing key reads as null and falls back to defaultValue, as does an exception
            // while reading configuration; a configured empty string is returned as is.
            object obj = null;
            try
            {
                obj = System.Configuration.ConfigurationSettings.AppSettings[key];
            }
            catch (Exception ex)
            {
                LogUtil.Log.ErrorFormat("ReadConfig Key[{0}] Error[{1}] Stack[{2}]", key,ex.Message,ex.StackTrace);

                return defaultValue;
            }
            if (obj != null)
            {
                return obj;
            }
            return defaultValue;
        }

        /// <summary>
        /// 获取token的有效时间
        /// </summary>
        private static void GetOutOfDateTime()
        {
            try
            {
                // TimeSpan.Parse reads this as d.hh:mm, so 1.0:0 is one day and _limitTime becomes
                // 1440 minutes.
                string strOutOfDateTime = "1.0:0";
                var timeSpan = TimeSpan.Parse(strOutOfDateTime);
                _limitTime = timeSpan.TotalMinutes;//分钟
            }
            catch (Exception ex)
            {

                LogUtil.Log.ErrorFormat("OutOfDateTime ReadConfig Error[{0}]", ex.Message);
            }
        }

        private static void GetAppKey()
        {
            try
            {
                _appKey = ReadConfig("AppKey","YOUR_APP_KEY").ToString();
            }
            catch (Exception ex)
            {
                LogUtil.Log.ErrorFormat("AppKey ReadConfig Error[{0}]", ex.Message);
            }
        }

        private static void GetAppSecret()
        {
            try
            {
                _appSecret = ReadConfig("AppSecret", "YOUR_APP_SECRET").ToString();
            }
            catch (Exception ex)
            {
                LogUtil.Log.ErrorFormat("AppSecret ReadConfig Error[{0}]", ex.Message);
            }
        }


        /// <summary>
        /// 获取AccessTeken
        /// </summary>
        /// <param name="requestServer">授权服务器地址</param>
        /// <returns></returns>
        public static string GetYunToken(string requestServer)
        {
            // Returns an empty string when the request cannot be created or when reading or
            // parsing the reply fails. A reply without access_token also ends in the catch and
            // yields empty.
            var access_token = String.Empty;

            //1.创建应用生成的KEY
            var appKey = YunAppkey;
            //2.创建应用生成的SECRET
            var appSecret = "YOUR_YUN_APP_SECRET";
            //3.固定值
            var grant_type = "client_credentials";

            //HTTP 请求对象
            HttpWebRequest request = null;

            try
            {
                request = (HttpWebRequest)WebRequest.Create(string.Format("{0}/oauth/token", requestServer));
            }
            catch (WebException ex)
            {
                LogUtil.Log.Error(ex.StackTrace, ex);
            }

            if (request == null)
            {
                return String.Empty;
            }

            //组拼请求参数
            var sb = string.Format("client_id={0}&client_secret={1}&grant_type={2}", appKey, appSecret, grant_type);
            //设置请求类型
            request.Method = "POST";
            request.KeepAlive = true;
            request.ContentType = "application/x-www-form-urlencoded";
            //将URL编码
            var data = Encoding.UTF8.GetBytes(sb);
            // ContentLength is set before GetRequestStream and equals the UTF-8 byte count of the
            // form body, not its character count.
            request.ContentLength = data.Length;

            //请求
            var myRequestStream = request.GetRequestStream();

            //开始写流
            myRequestStream.Write(data, 0, data.Length);
            myRequestStream.Close();

            HttpWebResponse myResponse = null;
            try
            {
                myResponse = (HttpWebResponse)request.GetResponse();

                string result;
                // The reply is decoded with Encoding.Default, the system code page, unlike
                // GetResponse, which uses UTF-8.
                using (StreamReader reader = new StreamReader(myResponse.GetResponseStream(), Encoding.Default))
                {
                    result = reader.ReadToEnd();
                }


                //返回数据格式转换
                JObject obj = JObject.Parse(result);

                access_token = obj["access_token"].ToString();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("云平台授权验证失败", ex);
            }
            finally
            {
                // The response is closed on every path, including parse failures.
                if (myResponse != null)
                {
                    myResponse.Close();
                }
            }

            return access_token;
        }
    }
}
