/*
 * A client for an HTTP gateway that uploads files and queries resource lists. SearchResource first
 * fetches a nonce from requireNonce. It then reuses a token cached in a local file, or obtains one
 * from validateclient, and posts the query to queryresourcelist. Error code 106 sends it through
 * ValidateAndQueryResourceList for a new token and a single retry. Many failures end in the "[{}]"
 * empty result, but exceptions from the request helpers, other than in GetNonce, reach the caller.
 * Uploads build the whole multipart body in memory and post it to the gateway URL.
 */
using System;
using System.Text;
using System.Collections;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using GatewayProxy;
using System.Collections.Specialized;
using Newtonsoft.Json;
using Utils;
using GatewayProxy.BookIndexManager;
using Newtonsoft.Json.Linq;
using GatewayProxy.Interface;

namespace com.milefen.UADTool
{
    public class GatewayProxyBase:IGatewayProxy
    {

        private string _serverip = "";
        private string _serverPort = "";
        private string _appUrl = "";
        /// <summary>
        /// Always overwritten by the constructor, as is the app secret below.
        /// </summary>
        private string _appkey = "APP_KEY";
        private string _appSecret = "APP_SECRET";

        /// <summary>
        /// A JSON array holding one empty object, so callers that parse it get a one-element list.
        /// </summary>
        private string _EmpytSearchResult = "[{}]";

        public GatewayProxyBase(string serverIp, string serverPort, string gatewayUrl, string appkey, string appsecret)
        {
            _serverip = serverIp;
            _serverPort = serverPort;
            _appUrl = gatewayUrl;
            _appkey = appkey;
            _appSecret = appsecret;
        }

        /// <summary>
        /// The path is fixed, so every instance on the machine shares one cached token. The file is
        /// created if missing and then overwritten with the token alone.
        /// </summary>
        protected virtual void SaveToken(string token)
        {
            string tempFileUrl = @"c:\testtemp.txt";
            if (!File.Exists(tempFileUrl))
            {
                File.Create(tempFileUrl).Close();
            }
            TextWriter tw = new StreamWriter(@"c:\testtemp.txt");
            tw.Write(token);
            tw.Flush();
            tw.Close();
            tw = null;
        }

        /// <summary>
        /// Returns an empty string when the file is missing, which SearchResource treats as having
        /// no token. It must read back whatever SaveToken writes.
        /// </summary>
        protected virtual string GetToken()
        {
            if (!File.Exists(@"c:\testtemp.txt"))
            {
                return "";
            }
            TextReader tr = new StreamReader(@"c:\testtemp.txt");
            string token = tr.ReadToEnd();
            tr.Close();
            tr = null;
            return token;
        
        }


        /// <summary>
        /// Joins pairs with '&amp;' and drops the leading one, so {a:1,b:2} gives "a=1&amp;b=2".
        /// Values are form-encoded ("+" as %2b), and Hashtable order is undefined. An empty
        /// table makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        protected string GetPostData(Hashtable paras)
        {
            string strPara = "";
            IDictionaryEnumerator enumerator = paras.GetEnumerator();
            while (enumerator.MoveNext())
            {
                strPara += string.Format("&{0}={1}", enumerator.Key.ToString(), System.Web.HttpUtility.UrlEncode(enumerator.Value.ToString()));
            }
            return strPara.Substring(1, strPara.Length - 1);
        }

        private string GetQueryStringFromDict(Hashtable paras)
        {
            string strInfo = "";
            IDictionaryEnumerator enumerator = paras.GetEnumerator();
            while (enumerator.MoveNext())
            {
                strInfo += string.Format(",\"{0}\":\"{1}\"", enumerator.Key.ToString(), enumerator.Value.ToString());
            }
            strInfo = strInfo.Substring(1, strInfo.Length - 1);
            return "{" + strInfo + "}";
        }

        /// <summary>
        /// The signed text is built in a fixed order: with secret S, timestamp T and nonce N it is
        /// "appsecret=S&amp;timestamp=T&amp;nonce=N".
        /// </summary>
        protected string GetValidateClientSignStr(string appSecret, string timestamp,string nonce)
        {
            string originalStr = string.Format("appsecret={0}&timestamp={1}&nonce={2}", appSecret, timestamp,nonce);
            string result = DigestAndBase64Message(originalStr);
            return result;
        }

        protected virtual string DigestAndBase64Message(string msg)
        {
            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
            byte[] result = sha.ComputeHash(Encoding.UTF8.GetBytes(msg));
            string endecodeMsg = Encoding.UTF8.GetString(result);
            // A 20-byte SHA-1 digest becomes 28 Base64 characters, lowercased. '+' can still
            // appear, which is why ValidateClient escapes it.
            string msgStr = Convert.ToBase64String(result).ToLower();
            return msgStr;
        }

        /// <summary>
        /// Posts the form-encoded table and returns the whole reply body, decoded with
        /// Encoding.Default. Failures throw WebException and are not caught here.
        /// </summary>
        private string SendPostRequest(string url, Hashtable paras)
        {
            string data = GetPostData(paras);
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            // ContentLength must match the UTF-8 byte count of the body, not its character count.
            request.ContentLength = bytes.Length;

            Stream reqStream = request.GetRequestStream();
            reqStream.Write(bytes, 0, bytes.Length);
            reqStream.Close();
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.Default);
            string resultText = sr.ReadToEnd();
            sr.Close();
            response.Close();
            return resultText;
        }

        public virtual string GetAppSecret(string appKey)
        {
            return "APP_SECRET";
        }

        /// <summary>
        /// Joins the gateway URL and para with '/': base B and "requireNonce" give
        /// "B/requireNonce".
        /// </summary>
        private string SendGetRequest(string para)
        {
            string url = string.Format("{0}/{1}", _appUrl, para);
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader sr = new StreamReader(response.GetResponseStream());
            string resultText = sr.ReadToEnd();
            return resultText;
        }


        /// <summary>
        /// Any exception, including a failed request or an unparsable reply, turns into null, so
        /// callers must check for null.
        /// </summary>
        private ProtocolObject GetNonce()
        {
            try
            {
                
                string resultInfo = SendGetRequest("requireNonce");
                ProtocolObject protocol = new ProtocolObject(resultInfo);
                return protocol;
            }
            catch (Exception)
            { 
                return null; 
            }
        }

        /// <summary>
        /// Returns null when no nonce can be fetched. Otherwise it signs the nonce with the app
        /// secret and returns the validateclient reply, whose Data is the token on success.
        /// </summary>
        private ProtocolObject ValidateClient()
        {
            
            ProtocolObject protocolNonce = GetNonce();
            if (protocolNonce == null)
            {
                return null;
            }
            string nonce = protocolNonce.Data;
            string timestamp = "1111";
            string signStr = GetValidateClientSignStr(_appSecret, timestamp, nonce);
            // The signature goes into a raw query string, where '+' would be read as a space, so
            // it is sent as %2b.
            string paraStr = string.Format("appkey={0}&timestamp={1}&nonce={2}&sign={3}", _appkey, timestamp, nonce, signStr.Replace("+", "%2b"));
            string url = string.Format("validateclient?{0}", paraStr);
            string resultInfo = SendGetRequest(url);
            ProtocolObject protocol = new ProtocolObject(resultInfo);
            return protocol;
        }


        public virtual void DownloadFile(string resourceId)
        {

        }
      

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="resourceFilePath"></param>
        /// <param name="resourceMeta"></param>
        public virtual void UploadFile(string resourceFilePath, string resourceMeta)
        {
            // Uploads go to the gateway URL itself; the method name travels as a form field.
            string url = _appUrl;
           Upload(url, resourceFilePath,resourceMeta);
        }

        private string Upload(string url, string fileName,string meta)
        {
            NameValueCollection nvc = new NameValueCollection();
            // meta must be a JSON object, or JObject.Parse throws. It is re-serialised before
            // being sent as "filemeta".
            JObject jo = JObject.Parse(meta);
            string metaStr = JsonConvert.SerializeObject(jo);
            nvc["filemeta"] = metaStr;
            nvc["method"] = "uploadresource";
            string[] files = new string[]{fileName};
            UploadFilesToRemoteUrl(url, files, nvc);
            return "ok";
        }

        public void UploadFilesToRemoteUrl(string url, string[] files, NameValueCollection nvc)
        {
            // The boundary is the current tick count in hex after a run of dashes, so it changes
            // with each call.
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            System.Net.HttpWebRequest wr = (HttpWebRequest)System.Net.WebRequest.Create(url);
            wr.ContentType = "multipart/form-data; boundary=" + boundary;
            wr.Method = "POST";
            wr.KeepAlive = true;
            wr.Credentials = System.Net.CredentialCache.DefaultCredentials;

            // The body is built in memory first so that ContentLength is known before the request
            // stream opens. Every file therefore sits in memory in full.
            System.IO.Stream rs = new System.IO.MemoryStream();

            // Each field starts with CRLF and a boundary line. Key "method" with value
            // "uploadresource" gives "\r\n--B\r\nContent-Disposition: form-data;
            // name=\"method\";\r\n\r\nuploadresource".
            string formdataTemplate = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
            string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n" + " Content-Type: application/octet-stream\r\n\r\n";
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            foreach (string key in nvc.Keys)
            {
                string formitem = string.Format(formdataTemplate, key, nvc[key]);
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                rs.Write(formitembytes, 0, formitembytes.Length);
            }
            // This boundary line separates the last form field from the first file part.
            rs.Write(boundarybytes, 0, boundarybytes.Length);

            for (int i = 0; i < files.Length; i++)
            {
                // Every file uses the field name "file", and its filename is the path exactly as
                // passed in.
                string header = string.Format(headerTemplate, "file", files[i]);
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                rs.Write(headerbytes, 0, headerbytes.Length);

                FileStream fileStream = new FileStream(files[i], FileMode.Open, FileAccess.Read);
                byte[] buffer = new byte[1024];
                int bytesRead = 0;
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    rs.Write(buffer, 0, bytesRead);
                }

                // The last file is followed by the closing "--B--" line; the other files are
                // followed by the plain boundary line.
                byte[] endbytes = i == files.Length - 1 ? System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n") : boundarybytes;
                rs.Write(endbytes, 0, endbytes.Length);
                fileStream.Close();
            }

            // ContentLength has to be set before GetRequestStream is called.
            wr.ContentLength = rs.Length;


            Stream stream = wr.GetRequestStream();
            // Rewinds the memory stream after writing, so the read-back starts at the first byte.
            rs.Position = 0;
            byte[] tempBuffer = new byte[rs.Length];
            rs.Read(tempBuffer, 0, tempBuffer.Length);
            rs.Close();
            stream.Write(tempBuffer, 0, tempBuffer.Length);
            stream.Close();
            // GetResponse throws WebException for error statuses; on success the reply body is not
            // read.
            WebResponse wresp = wr.GetResponse();
            Stream stream2 = wresp.GetResponseStream();
            StreamReader sr = new StreamReader(stream2);
            wresp.Close();
            wr = null;
            wresp = null;

        }

        public virtual string SearchResource(string condition, string filterFields)
        {
            string nonce = "";
            string timestamp = "1111";
            string sign = "123456";

            ProtocolObject protocolNonce = GetNonce();
            // Without a valid nonce the search ends at once with the empty result, before any
            // token work.
            if (protocolNonce != null && protocolNonce.IsValidProtocol && protocolNonce.IsInvokeMethodSuccess)
            {
                nonce = protocolNonce.Data;
            }
            else
            {
                return _EmpytSearchResult;
            }

            string token = GetToken();
            if (string.IsNullOrEmpty(token))
            {
                // No cached token: the client validates first, and a failed validation returns the
                // empty result.
                ProtocolObject vProtocol = ValidateClient();
                if (vProtocol != null && vProtocol.IsValidProtocol && vProtocol.IsInvokeMethodSuccess)
                {
                    token = vProtocol.Data;
                    // The token is saved before the query, so later searches take the cached-token
                    // branch.
                    SaveToken(token);
                    Hashtable paraTable = new Hashtable();
                    paraTable.Add("nonce", nonce);
                    paraTable.Add("timestamp", timestamp);
                    paraTable.Add("token", token);
                    paraTable.Add("sign", sign);
                    paraTable.Add("para", condition);
                    if (!string.IsNullOrEmpty(filterFields))
                    {
                        paraTable.Add("fields", filterFields);
                    }
                    string resultInfo = SendPostRequest(string.Format("{0}/queryresourcelist", _appUrl), paraTable);
                    ProtocolObject protocol = new ProtocolObject(resultInfo);
                    // Error code 106 hands off to ValidateAndQueryResourceList for a fresh token
                    // and one retry; any other failure yields the empty result.
                    if (protocol.ErrorCode == 106)
                    {
                       return  ValidateAndQueryResourceList(condition,filterFields);
                    }
                    else
                    {
                        if (!protocol.IsInvokeMethodSuccess)
                        {
                            return _EmpytSearchResult;
                        }
                        return protocol.Data;
                    }
                }
                else
                {
                    return _EmpytSearchResult;
                }
            }
            else
            {
                // Same query as the branch above, but using the cached token.
                Hashtable paraTable = new Hashtable();
                paraTable.Add("nonce", nonce);
                paraTable.Add("timestamp", timestamp);
                paraTable.Add("token", token);
                paraTable.Add("sign", sign);
                paraTable.Add("para", condition);
                if (!string.IsNullOrEmpty(filterFields))
                {
                    paraTable.Add("fields", filterFields);
                }
                string resultInfo = SendPostRequest(string.Format("{0}/queryresourcelist", _appUrl), paraTable);
                ProtocolObject protocol = new ProtocolObject(resultInfo);
                if (protocol.ErrorCode == 106)
                {
                    return  ValidateAndQueryResourceList(condition,filterFields);
                }
                else
                {
                    if (!protocol.IsInvokeMethodSuccess)
                    {
                        return _EmpytSearchResult;
                    }
                    return protocol.Data;
                }
            }

        }

        /// <summary>
        /// Validates again even if a token is cached and overwrites the saved token. It fetches
        /// nonces three times in all: once at the start, once inside ValidateClient, and once after
        /// validation, and only the last is sent with the query.
        /// </summary>
        private string ValidateAndQueryResourceList(string condition, string filterFields)
        {

            string nonce = GetNonce().Data;
            string timestamp = "1111";
            string sign = "";
            string token = "";

            Hashtable paraTable = new Hashtable();
            ProtocolObject vProtocol = ValidateClient();
            if (vProtocol.IsValidProtocol && vProtocol.IsInvokeMethodSuccess)
            {
                token = vProtocol.Data;
                SaveToken(token);
                nonce = GetNonce().Data;
                paraTable.Clear();
                paraTable.Add("nonce", nonce);
                paraTable.Add("timestamp", timestamp);
                paraTable.Add("token", token);
                paraTable.Add("sign", sign);
                paraTable.Add("para", condition);
                if (!string.IsNullOrEmpty(filterFields))
                {
                    paraTable.Add("fields", filterFields);
                }
                string resultInfo = SendPostRequest(string.Format("{0}/queryresourcelist", _appUrl), paraTable);
                ProtocolObject protocol = new ProtocolObject(resultInfo);
                // No further check for 106 happens here, so one search makes at most one retry.
                if (protocol.IsValidProtocol && protocol.IsInvokeMethodSuccess)
                {
                    return protocol.Data;
                }
                else
                {
                    return _EmpytSearchResult;
                }
               
            }
            else
            {
                return _EmpytSearchResult;
            }

        }

    }

}
