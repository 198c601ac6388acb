/*
 * Static helpers that a gateway proxy uses around resource downloads and catalog data:
 * reachability probes by native call, ping and TCP connect; HTTP probes of a download address for
 * range support, name and size; disk-space and backslash-path utilities; MD5/SHA-1 file hashing;
 * Base64 file and image transfer; and JSON parsing of server responses into ResourceIndex,
 * ResourceMetaData and book models. Server calls build a Hashtable of parameters, pass it to a
 * task object and call ExecAsync, and a null or non-200 TaskResult becomes an empty string.
 * ResourceDirectory30to20 chains category lists, the book list and the nested grade-to-book tree
 * into one BookLibraryInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using GatewayProxy.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GatewayProxy.Search;
using System.Drawing;
using Newtonsoft.Json.Converters;
using System.Runtime.InteropServices;
using System.Collections;
using Model;

namespace GatewayProxy
{
    public static class UADHelper
    {
        /// <summary>
        /// Binds the Windows sensapi export; the out value receives flags describing the connection
        /// kind, and IsNetWorkAlive passes them through without decoding them.
        /// </summary>
        [DllImport("sensapi.dll", EntryPoint = "IsNetworkAlive")]
        private extern static bool IsNetworkAlive(out int connectionDescription);

        /// <summary>
        /// 网络是否可直接连接.
        /// </summary>
        /// <returns>true 网络连接正常, false 网络连接不正常</returns>
        public static System.Tuple<bool, int> IsNetWorkAlive()
        {
            // Starts at -1 before the native call fills it in.
            int connDescription = -1;
            // The bool and the flags travel back together in a Tuple, so callers get both whether
            // a network is present and what kind the native call reported.
            bool bankOrNot = IsNetworkAlive(out connDescription);

            return new System.Tuple<bool, int>(bankOrNot, connDescription);

        }

        /// <summary>
        /// ping远程主机，反复尝试.
        /// </summary>
        /// <param name="maxRetryTime">最大尝试次数</param>
        /// <param name="serviceAddress">目标IP</param>
        /// <param name="timeout">超时时间</param>
        /// <returns></returns>
        public static bool SendPing(int maxRetryTime, string serviceAddress, int timeout)
        {
            // Sends up to maxRetryTime pings back to back with no pause and returns on the first
            // Success reply; a zero or negative count sends nothing and returns false. The timeout
            // is in milliseconds per attempt, so 3 tries at 1000 ms wait about 3 s at most when no
            // reply comes.
            Ping ping = new Ping();

            for (int i = 0; i < maxRetryTime; ++i)
            {
                PingReply pingReply = null;

                try
                {
                    // An exception from Send, such as an unresolvable name or a null address, is
                    // logged and counts as a failed reply, so the loop moves on to the next
                    // attempt.
                    pingReply = ping.Send(serviceAddress, timeout);
                }
                catch (Exception ex)
                {
                    Utils.LogUtil.Log.Error(string.Format("ping.Send Error!    ex.GetType().Name:{0}    ex.StackTrace:{1}",
                        ex.GetType().Name, ex.StackTrace), ex);
                }

                // Any status other than Success, including TimedOut, counts as a miss.
                if (pingReply != null && pingReply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 默认5秒超时时间.
        /// </summary>
        /// <param name="maxRetryTime"></param>
        /// <param name="serviceAddress"></param>
        /// <returns></returns>
        public static bool SendPing(int maxRetryTime, string serviceAddress)
        {
            // Same retry loop as the overload above, but each Send uses Ping's default timeout
            // instead of a value from the caller.
            Ping ping = new Ping();

            for (int i = 0; i < maxRetryTime; ++i)
            {
                PingReply pingReply = null;

                try
                {
                    pingReply = ping.Send(serviceAddress);
                }
                catch (Exception ex)
                {
                    Utils.LogUtil.Log.Error(string.Format("ping.Send Error!    ex.GetType().Name:{0}    ex.StackTrace:{1}",
                        ex.GetType().Name, ex.StackTrace), ex);
                }

                if (pingReply != null && pingReply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 连接服务器，反复尝试.
        /// </summary>
        /// <param name="maxRetryTime">最大尝试次数</param>
        /// <param name="serviceAddress">目标IP</param>
        /// <param name="port">端口</param>
        /// <returns></returns>
        public static bool TryConnectServer(int maxRetryTime, string serviceAddress, int port)
        {
            // The result stays false unless some attempt completes; a DNS failure is logged by the
            // outer catch, and an empty address list returns false without logging.
            bool connected = false;
            try
            {
                IPAddress[] ipHostInfo = Dns.GetHostAddresses(serviceAddress);

                if (ipHostInfo == null || ipHostInfo.Length < 1)
                {
                    return connected;
                }

                // Only the first resolved address is tried; any further addresses that DNS returns
                // are ignored.
                IPAddress ipAddress = ipHostInfo[0];

                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                for (int i = 0; i < maxRetryTime; ++i)
                {
                    try
                    {
                        // Each attempt waits at most 5000 ms, so maxRetryTime 3 can block about 15
                        // s against a host that drops packets. The handle is signalled when the
                        // attempt finishes, and that includes a refusal, so EndConnect is the call
                        // that raises a refused connection as an exception, which the catch turns
                        // back into false.
                        IAsyncResult async = socket.BeginConnect(ipAddress, port, null, null);
                        connected = async.AsyncWaitHandle.WaitOne(5000, true);
                        if (connected)
                        {
                            socket.EndConnect(async);
                        }
                    }
                    catch (Exception ex)
                    {
                        connected = false;
                        Utils.LogUtil.Log.Error(string.Format("TryConnectServer Socket Connect() Error!    cex.GetType().Name:{0}    cex.StackTrace:{1}",
                            ex.GetType().Name, ex.StackTrace), ex);
                    }

                    // Stops at the first success. The socket is then closed at once, because the
                    // method only tests reachability and hands no connection back.
                    if (connected)
                    {
                        break;
                    }
                }

                //close the socket
                socket.Close();

            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("TryConnectServer Error!    ex.GetType().Name:{0}    ex.StackTrace:{1}", ex.GetType().Name, ex.StackTrace), ex);
            }

            return connected;
        }

        /// <summary>
        /// 获取磁盘剩余空间.
        /// </summary>
        /// <param name="path">目标路径</param>
        /// <returns>可用磁盘大小</returns>
        public static long GetFreeSpace(string path)
        {
            DriveInfo driveInfo = null;

            // DriveInfo accepts a drive letter or a rooted path such as D:\data\x, and a malformed
            // path raises ArgumentException, which is logged and answered with 0. Only that
            // exception is caught: an error while reading AvailableFreeSpace, for example on a
            // drive that is not ready, reaches the caller.
            try
            {
                driveInfo = new DriveInfo(path);
            }
            catch (ArgumentException ex)
            {
                Utils.LogUtil.Log.Error(string.Format("GetFreeSpace Error path:{0}\r\nex.StackTrace:{1}", path, ex.StackTrace), ex);

                return 0;
            }

            if (driveInfo == null)
            {
                return 0;
            }

            // AvailableFreeSpace counts the bytes the current user may use, which can be less than
            // the drive's total free space when quotas apply.
            return driveInfo.AvailableFreeSpace;
        }

        /// <summary>
        /// 检查目标地址是否支持多线程下载.
        /// </summary>
        /// <param name="uri">目标地址</param>
        /// <returns>true支持多线程，false不支持</returns>
        public static bool IsSuppotMultithreading(Uri uri)
        {
            // A null uri is answered false without any request being made.
            if (null == uri)
            {
                return false;
            }

            string temp = uri.ToString();
            if (temp[temp.Length - 1] != '/')
            {
                temp = uri.GetLeftPart(UriPartial.Authority);
                uri = new Uri(temp);
                temp = null;
            }

            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            WebHeaderCollection collection = null;

            try
            {
                // A full GET with the shared timeout. Only the headers are kept, and the response
                // and request are released in finally whether or not the call succeeded. Any
                // failure, including a 4xx or 5xx status that GetResponse raises as WebException,
                // leaves collection null and the answer false.
                webRequest = (HttpWebRequest)WebRequest.Create(uri);
                webRequest.Timeout = UADControl.HttpTimeOut;
                webResponse = (HttpWebResponse)webRequest.GetResponse();
                collection = webResponse.Headers;
            }
            catch (Exception e)
            {
                Utils.LogUtil.Log.Error(string.Format("IsSuppotMultithreading Error uri:{0}\r\nex.StackTrace:{1}", uri, e.StackTrace), e);
            }
            finally
            {
                if (webResponse != null)
                {
                    webResponse.Close();
                }
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
            }

            if (collection == null)
            {
                return false;
            }

            // The scan compares names case-sensitively with "Accept-Ranges" and keeps the index of
            // the match; i ends equal to keys.Length when no such header arrived.
            string[] keys = collection.AllKeys;
            int i = 0;
            for (int count = keys.Length; i < count; ++i)
            {
                if (keys[i].Equals("Accept-Ranges"))
                {
                    break;
                }
            }

            // Get(i) reads the value at the index where the name was found. A missing header or
            // the value "none" gives false; any other value, such as "bytes", gives true.
            if (i == keys.Length || "none".Equals(collection.Get(i)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取下载文件的文件名.
        /// </summary>
        /// <param name="uri">下载资源的地址</param>
        /// <returns>下载文件的文件名</returns>
        public static string GetFileNameFromUri(Uri uri)
        {
            // A null uri returns null without a request.
            if (null == uri)
            {
                return null;
            }

            WebRequest request = null;
            WebResponse response = null;

            try
            {
                request = WebRequest.Create(uri);
                request.Timeout = UADControl.HttpTimeOut;
                // Only WebException is caught here. An exception of another type from Create or
                // GetResponse, such as one for an unsupported scheme, reaches the caller. After a
                // WebException the response stays null and the method returns null below.
                response = request.GetResponse();
            }
            catch (WebException e)
            {
                Utils.LogUtil.Log.Error(string.Format("GetFileNameFromUri Error uri:{0}\r\nex.StackTrace:{1}", uri, e.StackTrace), e);
            }
            finally
            {
                if (request != null)
                {
                    request.Abort();
                }
            }

            // A response that is not HTTP, for example one from a file: URI, fails the cast, and a
            // status of 400 or above counts as failure; both return null.
            HttpWebResponse httpResponse = response as HttpWebResponse;

            if (httpResponse == null || (int)httpResponse.StatusCode >= 400)
            {
                return null;
            }

            string name = null;
            string resourceUri = response.ResponseUri.AbsoluteUri;

            try
            {
                name = resourceUri.Substring(resourceUri.LastIndexOf("/") + 1);
            }
            catch (Exception e)
            {
                Utils.LogUtil.Log.Error(string.Format("GetFileNameFromUri Error uri:{0}\r\nex.StackTrace:{1}", uri, e.StackTrace), e);
            }
            finally
            {
                response.Close();
            }

            return name;
        }

        /// <summary>
        /// 获取元数据权限
        /// </summary>
        /// <param name="id"></param>
        /// <param name="url"></param>
        /// <param name="qualification"></param>
        /// <returns></returns>
        private static string GetResourceIndexMeta(string id, string url, Hashtable qualification)
        {
            // Builds the parameter table for a GetMetaFieldsTask: a GET of the preset items view
            // with get_type "index", plus the optional qualification that names the fields wanted.
            // GetSpecifiedProperty is the only caller.
            Hashtable param = new Hashtable();

            param.Add("Method", HttpMethod.GET);
            param.Add("ResourceView", ResourceView.PRESET_ITEMS_RESOURCEVIEW);
            param.Add("Resource", id);
            param.Add("get_type", "index");
            param.Add("TaskType", TaskType.GetMetaFields);
            param.Add("ServiceUrl", url);
            if (qualification != null)
            {
                param.Add("Qualification", qualification);
            }

            // A null result or any status other than 200 OK becomes an empty string, which
            // GetSpecifiedProperty treats as no fields found.
            TaskResult result = new GetMetaFieldsTask(param).ExecAsync();

            if (result != null)
            {
                if (HttpStatusCode.OK != result.StatusCode)
                {
                    return string.Empty;
                }
                else
                {
                    return result.ResultStr;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取资源缩略图Meta
        /// </summary>
        /// <param name="id"></param>
        /// <param name="url"></param>
        /// <param name="qualification"></param>
        /// <returns></returns>
        public static string GetThumbnailMeta(string id, string url, Hashtable qualification, int width = 120,
            int height = 90)
        {
            // The size defaults to 120 by 90 and is sent as the text "120_90".
            Hashtable param = new Hashtable();

            param.Add("Method", HttpMethod.GET);
            param.Add("ResourceView", ResourceView.THUMBNAIL_INFO_VIEW);
            param.Add("Resource", id);
            param.Add("TaskType", TaskType.GetMetaFields);
            param.Add("ServiceUrl", url);
            param.Add("get_type", "thumbnail");
            param.Add("size", string.Format("{0}_{1}", width, height));
            if (qualification != null)
            {
                // A non-null qualification is emptied before use, so the caller's table loses its
                // entries and the request carries an empty one; passing null leaves the key out.
                qualification.Clear();
                param.Add("Qualification", qualification);
            }

            // A null result or a status other than 200 gives an empty string, as in
            // GetResourceIndexMeta.
            TaskResult result = new GetMetaFieldsTask(param).ExecAsync();

            if (result != null)
            {
                if (HttpStatusCode.OK != result.StatusCode)
                {
                    return string.Empty;
                }
                else
                {
                    return result.ResultStr;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取下载文件的文件大小，文件名.
        /// </summary>
        /// <param name="uri">下载资源的地址</param>
        /// <param name="size">输出文件大小</param>
        /// <param name="name">输出文件名称</param>
        public static void GetFileSizeAndNameFromUri(Uri uri, ref long size, ref string name)
        {
            // On a null uri or any failure, size and name keep whatever values the caller passed
            // in.
            if (null == uri)
            {
                return;
            }

            HttpWebRequest httpRequest = null;
            WebResponse response = null;

            try
            {
                // The Authorization value is derived from the URI text by HttpWebResponseUtility
                // and is sent along with the APPKEY and NONCE values that the same class holds at
                // the moment of the call.
                string secretkey = HttpWebResponseUtility.GetSecretKey(uri.ToString());

                httpRequest = (HttpWebRequest)WebRequest.Create(uri);

                httpRequest.Headers.Add("Accept-Encoding", "gzip,deflate");
                httpRequest.Headers.Add("APPKEY", HttpWebResponseUtility.AppKey);
                httpRequest.Headers.Add("Authorization", secretkey);
                httpRequest.Headers.Add("NONCE", HttpWebResponseUtility.nonce);

                httpRequest.ContentLength = 0;
                // gzip and deflate are both offered in Accept-Encoding and are decoded
                // automatically when the response is read.
                httpRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                // Set time out value.
                httpRequest.Timeout = UADControl.HttpTimeOut;

                response = httpRequest.GetResponse();
            }
            catch (WebException e)
            {
                // Only WebException is caught, as in GetFileNameFromUri.
                Utils.LogUtil.Log.Error(string.Format("GetFileSizeAndNameFromUri GetResponse Error Uri:{0}\r\nex.StackTrace:{1}", uri, e.StackTrace), e);
            }
            finally
            {
                if (httpRequest != null)
                {
                    httpRequest.Abort();
                }
            }

            HttpWebResponse httpResponse = response as HttpWebResponse;

            if (httpResponse == null || (int)httpResponse.StatusCode >= 400)
            {
                return;
            }

            // ContentLength is -1 when the server sends no length, and that -1 is written to size.
            size = response.ContentLength;
            string resUri = response.ResponseUri.AbsoluteUri;

            try
            {
                // Same naming rule as GetFileNameFromUri: the final URI after redirects, and the
                // text after its last '/'.
                name = resUri.Substring(resUri.LastIndexOf("/") + 1);
            }
            catch (Exception e)
            {
                Utils.LogUtil.Log.Error(string.Format("GetFileSizeAndNameFromUri GetName Error Uri:{0}\r\nex.StackTrace:{1}", uri, e.StackTrace), e);
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// 获取资源大小.
        /// </summary>
        /// <param name="uri">资源路径-全路径（真实路径）</param>
        /// <returns></returns>
        public static long GetDownloadSizeFromUri(Uri uri)
        {
            // Returns the Content-Length of a GET to uri. The value is 0 for a null uri, a failed
            // request or an error status, and -1 passes through when the server gave no length.
            if (null == uri)
            {
                return 0;
            }

            WebRequest webRequest = null;
            WebResponse webResponse = null;

            try
            {
                webRequest = WebRequest.Create(uri);

                // Set time out value.
                webRequest.Timeout = UADControl.HttpTimeOut;

                // Unlike the two methods above, this one catches every exception type.
                webResponse = webRequest.GetResponse();
            }
            catch (Exception e)
            {
                Utils.LogUtil.Log.Error(string.Format("GetDownloadSizeFromUri Error Uri:{0}\r\nex.StackTrace:{1}", uri, e.StackTrace), e);
            }
            finally
            {
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
            }

            HttpWebResponse httpResponse = webResponse as HttpWebResponse;

            if (httpResponse == null || (int)httpResponse.StatusCode >= 400)
            {
                return 0;
            }

            long size = webResponse.ContentLength;

            webResponse.Close();

            return size;
        }

        public static bool HasFreeSpace(string path, Uri resUri)
        {
            // Both lookups run on every call, so each check costs one full HTTP request to resUri.
            long freeSpace = GetFreeSpace(path);
            long fileSize = GetDownloadSizeFromUri(resUri);

            // Zero from either side counts as unknown and gives false. A size of -1 passes: with
            // 10 GB free, 10 GB < -1 is false, so the answer is true. A 3 MB file on a drive with
            // 2 MB free gives false.
            if (fileSize == 0 || freeSpace == 0 || freeSpace < fileSize)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 文件大小单位 
        /// </summary>
        /// <param name="size">文件大小 </param>
        /// <param name="unit"> 单位</param>
        /// <returns></returns>
        public static string ChangeSizeUnit(long size, string unit)
        {
            // temp is the number of times the size must be divided by 1024 for the requested unit.
            int temp = 0;
            double result = size;
            switch (unit)
            {
                case "GB":
                    temp = 3;
                    break;
                case "MB":
                    temp = 2;
                    break;
                case "KB":
                    temp = 1;
                    break;
                // Units that are not recognised, including "B" and null, get no division.
                default:

                    break;
            }
            while (temp > 0)
            {
                result /= 1024;
                temp--;
            }
            // The number always has two decimals in the current culture, followed by the unit
            // text: 1572864 with "MB" is 1572864/1024/1024 = 1.5, giving "1.50MB", and 500 with
            // "B" gives "500.00B".
            return result.ToString("0.00") + unit;
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>文件大小</returns>
        public static long GetFileSizeFromPath(string path)
        {
            // A null or empty path returns 0 without touching the disk.
            if (string.IsNullOrEmpty(path))
            {
                return 0;
            }
            long size = 0;
            try
            {
                // A missing file or denied access throws from Length, is logged, and leaves size
                // at 0, so a result of 0 does not tell an empty file from a failure.
                FileInfo fileInfo = new FileInfo(path);
                size = fileInfo.Length;
            }
            catch (Exception e)
            {
                Utils.LogUtil.Log.Error(string.Format("GetFileSizeFromPath Error path:{0}\r\nex.StackTrace:{1}", path, e.StackTrace), e);
            }

            return size;
        }

        /// <summary>
        /// 获取文件所在文件夹的路径
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>文件所在文件夹的路径</returns>
        public static string GetFileDirectoryPathFromPath(string path)
        {
            // Null or empty input returns an empty string.
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            string folderPath = null;
            try
            {
                // Only backslashes count as folder separators, and the trailing one is kept:
                // C:\docs\a.txt gives C:\docs\. A path with no backslash, or one that uses '/',
                // gives "" because LastIndexOf returns -1 and the length becomes 0.
                folderPath = path.Substring(0, path.LastIndexOf(@"\") + 1);
            }
            catch (Exception e)
            {
                Utils.LogUtil.Log.Error(string.Format("GetFileDirectoryPathFromPath Error path:{0}\r\nex.StackTrace:{1}", path, e.StackTrace), e);
            }

            if (folderPath == null)
            {
                return null;
            }

            return folderPath;
        }

        /// <summary>
        /// 根据路径获取文件名
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>文件名</returns>
        public static string GetFileNameFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            string name = string.Empty;
            try
            {
                // Returns the text after the last backslash: C:\docs\a.txt gives a.txt. With no
                // backslash LastIndexOf is -1, so the whole path comes back.
                name = path.Substring(path.LastIndexOf(@"\") + 1);
            }
            catch (Exception e)
            {
                Utils.LogUtil.Log.Error(string.Format("GetFileNameFromPath Error path:{0}\r\nex.StackTrace:{1}",
                    path, e.StackTrace), e);
            }
            return name;
        }

        /// <summary>
        /// 递归列出所有文件.
        /// </summary>
        /// <param name="info"></param>
        public static void ListFiles(FileSystemInfo info, List<FileInfo> fileInfoList)
        {
            // Appends to the caller's list, which must not be null once a file is found. Files are
            // added and directories are walked depth-first; the list is never cleared, so repeated
            // calls accumulate. A FileInfo argument adds nothing, because only a directory is
            // walked.
            if (info == null || !info.Exists)
            {
                return;
            }

            DirectoryInfo dirInfo = info as DirectoryInfo;

            if (dirInfo == null)
            {
                return;
            }

            // Get all files.
            FileSystemInfo[] fileInfos = dirInfo.GetFileSystemInfos();

            // Recursion.
            for (int i = 0; i < fileInfos.Length; ++i)
            {
                // Entries that are not FileInfo are directories and are walked recursively. An
                // access error from GetFileSystemInfos in any subfolder is not caught; it ends the
                // whole walk, and the list keeps the files added so far.
                FileInfo file = fileInfos[i] as FileInfo;

                if (file != null)
                {
                    fileInfoList.Add(file);
                }
                else
                {
                    ListFiles(fileInfos[i], fileInfoList);
                }
            }
        }

        /// <summary>
        /// Expects meta to be a JSON array whose elements carry "filemeta" (an object mapped onto
        /// ResourceIndex), "md5", an optional "uploadDate" and "length". Each element becomes one
        /// ResourceIndex. An element that fails at any step is logged and skipped, and a failure of
        /// the whole text gives an empty list.
        /// </summary>
        public static List<ResourceIndex> GetEffectiveResourceIndex(string meta)
        {
            JArray jarray = null;
            List<ResourceIndex> resourceIndexList = new List<ResourceIndex>();
            // The JavaScriptSerializer maps each element onto ResourceIndex, while Json.NET parses
            // the text and reads the individual fields.
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

            try
            {
                // The serializer's limit is raised to the input length, when that exceeds the
                // default, before any item is deserialized. A null meta throws here, and the outer
                // catch turns it into an empty list.
                if (meta.Length < int.MaxValue)
                {
                    if (meta.Length > jsSerializer.MaxJsonLength)
                    {
                        jsSerializer.MaxJsonLength = meta.Length + 1;
                    }
                }
                else
                {
                    throw new ArgumentException("meta.Length too long");
                }

                jarray = JArray.Parse(meta);
                int count = jarray.Count;

                for (int i = 0; i < count; ++i)
                {
                    try
                    {
                        // A missing "filemeta" leaves obj null, and ToString then throws, so that
                        // element is skipped.
                        JObject obj = (JObject)jarray[i]["filemeta"];

                        ResourceIndex resIndex = jsSerializer.Deserialize<ResourceIndex>(obj.ToString());
                        // A "localname" that is present and not JSON null overrides the
                        // ResourceFile value set by the serializer.
                        JValue locName = (JValue)obj["localname"];
                        if (locName != null && locName.Value != null)
                        {
                            resIndex.ResourceFile = (string)locName;
                        }

                        JValue m = (JValue)jarray[i]["md5"];
                        // An md5 value that is not a string gives null, and a missing one gives an
                        // empty string; either way the result is stored under "checksum".
                        string md5 = m == null ? string.Empty : m.Value as string;
                        if (resIndex.ViewData == null)
                        {
                            resIndex.ViewData = new Hashtable();
                        }
                        // Hashtable.Add throws if the deserialized ViewData already has a
                        // "checksum" key, and that drops the element.
                        resIndex.ViewData.Add("checksum", md5);

                        if (jarray[i]["uploadDate"] != null)
                        {
                            resIndex.UploadTime = jarray[i]["uploadDate"].ToString();
                        }

                        // "length" is required: a missing value throws and skips the element, and
                        // its text must parse as a 64-bit integer.
                        resIndex.Size = Convert.ToInt64(jarray[i]["length"].ToString());

                        if (!string.IsNullOrEmpty(resIndex.CreateTime))
                        {
                            // Every '+' in the creation and modification times becomes a space,
                            // the same rule that GetEffectiveResourceIndexByPage applies.
                            resIndex.CreateTime = resIndex.CreateTime.Replace('+', ' ');
                        }
                        if (!string.IsNullOrEmpty(resIndex.LastModified))
                        {
                            resIndex.LastModified = resIndex.LastModified.Replace('+', ' ');
                        }

                        obj = null;
                        resourceIndexList.Add(resIndex);
                    }
                    catch (Exception ex)
                    {
                        Utils.LogUtil.Log.Error(string.Format("GetEffectiveResourceIndex ParseResult Error\r\nex.StackTrace:{0}", ex.StackTrace), ex);
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogUtil.Log.Error(string.Format("GetEffectiveResourceIndex ParseResourceIndex Error\r\nex.StackTrace:{0}", e.StackTrace), e);
            }
            finally
            {
                // The finally block runs on every exit, so each call, including one that fails at
                // once, ends with a full forced collection.
                jsSerializer = null;
                jarray = null;
                meta = null;
                // Maybe unnecessary, but there is a lot of objects created in this method.
                // Release the memory as soon as possible here.
                GC.Collect();
            }
            return resourceIndexList;
        }

        public static List<ResourceIndex> GetEffectiveResourceIndexByPage(string meta, out int totalCount,
            out int resultCount)
        {
            // A paged variant: meta is an object with "totalnum", "recordnum" and a "data" array
            // whose elements have the same shape as in GetEffectiveResourceIndex. Both out values
            // start at 0 and keep whatever was assigned before a parse failure.
            JObject jobject = null;
            JArray jarray = null;

            totalCount = 0;
            resultCount = 0;

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            List<ResourceIndex> resourceIndexList = new List<ResourceIndex>();

            try
            {
                if (meta.Length < int.MaxValue)
                {
                    if (meta.Length > jsSerializer.MaxJsonLength)
                    {
                        jsSerializer.MaxJsonLength = meta.Length + 1;
                    }
                }
                else
                {
                    throw new ArgumentException("meta.Length too long");
                }

                jobject = JObject.Parse(meta);
                // A total of zero returns the empty list at once; the finally block still runs.
                totalCount = Convert.ToInt32(jobject["totalnum"].ToString());

                if (totalCount == 0)
                {
                    return resourceIndexList;
                }

                // A non-zero total with zero records, such as a page past the end, also returns an
                // empty list but leaves totalCount at the reported total.
                resultCount = Convert.ToInt32(jobject["recordnum"].ToString());

                if (resultCount == 0)
                {
                    return resourceIndexList;
                }

                // "data" is turned into text and parsed again into a new array.
                jarray = JArray.Parse(jobject["data"].ToString());
                int count = jarray.Count;

                for (int i = 0; i < count; ++i)
                {
                    try
                    {
                        JObject obj = (JObject)jarray[i]["filemeta"];

                        ResourceIndex resIndex = jsSerializer.Deserialize<ResourceIndex>(obj.ToString());

                        JValue locName = (JValue)obj["localname"];
                        if (locName != null && locName.Value != null)
                        {
                            resIndex.ResourceFile = (string)locName;
                        }

                        JValue m = (JValue)jarray[i]["md5"];
                        string md5 = m == null ? string.Empty : m.Value as string;
                        if (resIndex.ViewData == null)
                        {
                            resIndex.ViewData = new Hashtable();
                        }
                        resIndex.ViewData.Add("checksum", md5);

                        // Unlike the unpaged variant, this copies "previewfile" into ViewData when
                        // present and does not read "uploadDate".
                        if (jarray[i]["previewfile"] != null)
                        {
                            resIndex.ViewData.Add("previewfile", jarray[i]["previewfile"].ToString());
                        }

                        resIndex.Size = Convert.ToInt64(jarray[i]["length"].ToString());

                        //资源更新的的时候使用该方法，产生时间和修改时间会出'+'号，替换成空格符,'2015-07-07+03:14:24'
                        if (!string.IsNullOrEmpty(resIndex.CreateTime))
                        {
                            resIndex.CreateTime = resIndex.CreateTime.Replace('+', ' ');
                        }
                        if (!string.IsNullOrEmpty(resIndex.LastModified))
                        {
                            resIndex.LastModified = resIndex.LastModified.Replace('+', ' ');
                        }

                        obj = null;
                        resourceIndexList.Add(resIndex);
                    }
                    catch (Exception ex)
                    {
                        Utils.LogUtil.Log.Error(string.Format("GetEffectiveResourceIndex ParseResult Error\r\nex.StackTrace:{0}", ex.StackTrace), ex);
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogUtil.Log.Error(string.Format("GetEffectiveResourceIndex ParseResourceIndex Error\r\nex.StackTrace:{0}", e.StackTrace), e);
            }
            finally
            {
                jsSerializer = null;
                jarray = null;
                jobject = null;
                meta = null;
                // Maybe unnecessary, but there is a lot of objects created in this method.
                // Release the memory as soon as possible here.
                GC.Collect();
            }
            return resourceIndexList;
        }


        /// <summary>
        /// 获得资源列表
        /// </summary>
        /// <param name="meta"></param>
        /// <param name="totalCount"></param>
        /// <param name="resultCount"></param>
        /// <returns></returns>
        public static List<ResourceMetaData> GetEffectiveResourceMetaByPageFromYun(string meta, out int totalCount,
            out int resultCount)
        {
            // Reads a response whose "data" is either an array of groups or an object holding
            // "response" (the groups) and "numFound". Each group has "total" and its own "data"
            // array. Every entry of a group with a total above 0 is converted by
            // ConvertYunResourceToMivetroResource, so the result is one flat list across all
            // groups.
            JObject jobject = null;
            JArray jarray = null;

            totalCount = 0;
            resultCount = 0;

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            List<ResourceMetaData> resourceIndexList = new List<ResourceMetaData>();

            try
            {
                if (meta.Length < int.MaxValue)
                {
                    if (meta.Length > jsSerializer.MaxJsonLength)
                    {
                        jsSerializer.MaxJsonLength = meta.Length + 1;
                    }
                }
                else
                {
                    throw new ArgumentException("meta.Length too long");
                }

                jobject = JObject.Parse(meta);
                if (jobject["data"] is JArray)
                {
                    jarray = jobject["data"] as JArray;
                }
                else
                {
                    jarray = jobject["data"]["response"] as JArray;
                    // numFound is stored here, but the end of the method overwrites it with the
                    // list size.
                    totalCount = int.Parse(jobject["data"]["numFound"].ToString());
                }

                // The top-level "total" is required; if it is missing, an exception is thrown
                // before any group is read, giving an empty list.
                resultCount = int.Parse(jobject["total"].ToString());

                int count = jarray.Count;
                for (int i = 0; i < count; ++i)
                {
                    try
                    {
                        JObject jobj = (JObject)jarray[i];
                        // A group without a numeric "total", or whose "data" is not an array, is
                        // logged and skipped; entries already added from that group stay in the
                        // list.
                        int flag = int.Parse(jobj["total"].ToString());
                        if (flag > 0)
                        {
                            JArray datajarr = jobj["data"] as JArray;
                            for (int j = 0; j < datajarr.Count; j++)
                            {
                                resourceIndexList.Add(ConvertYunResourceToMivetroResource(datajarr[j].ToString()));
                            }
                        }
                        jobj = null;
                    }
                    catch (Exception ex)
                    {
                        Utils.LogUtil.Log.Error(string.Format("GetEffectiveResourceMeta ParseResult Error\r\nex.StackTrace:{0}", ex.StackTrace), ex);
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogUtil.Log.Error(string.Format("GetEffectiveResourceMeta ParseResourceIndex Error\r\nex.StackTrace:{0}", e.StackTrace), e);
            }
            finally
            {
                jsSerializer = null;
                jarray = null;
                jobject = null;
                meta = null;
                // Maybe unnecessary, but there is a lot of objects created in this method.
                // Release the memory as soon as possible here.
                GC.Collect();
            }
            // totalCount always ends as the number of converted entries: two groups with 3 and 4
            // entries give 7, even if numFound said 120.
            totalCount = resourceIndexList.Count;
            return resourceIndexList;
        }

        public static Model.ResourceMetaData ConvertYunResourceToMivetroResource(string meta)
        {
            Model.ResourceMetaData resMetaData = new ResourceMetaData();
            // Parsing happens outside the try, so text that is not a JSON object throws to the
            // caller; in GetEffectiveResourceMetaByPageFromYun that skips the rest of the group.
            JObject jobj = JObject.Parse(meta);
            try
            {
                // Fields are filled in order, and the first missing key (ToString on null) stops
                // the rest. The partly filled object is logged and still returned, so fileurl,
                // thumburl, previewurl, id, title, description, creator, source, length, extension
                // and lastmodify must all be present for a complete object.
                resMetaData.File_url = jobj["fileurl"].ToString();
                resMetaData.Thumbnail_url = jobj["thumburl"].ToString();
                resMetaData.Preview_url = jobj["previewurl"].ToString();

                resMetaData.General.ID = jobj["id"].ToString();
                resMetaData.General.Title = jobj["title"].ToString();
                resMetaData.General.Description = jobj["description"].ToString();
                resMetaData.General.Creator = jobj["creator"].ToString();
                resMetaData.General.Source = jobj["source"].ToString();
                resMetaData.General.Length = (long)jobj["length"];
                resMetaData.General.Extension = jobj["extension"].ToString();
                resMetaData.Date.LastModified = jobj["lastmodify"].ToString();
                // Each of unit, volumn, subject, book, grade, type and publisher must be an array
                // under "properties"; their values are appended to the lists the object already
                // holds.
                JObject propertyjobj = jobj["properties"] as JObject;
                JArray unitjarr = propertyjobj["unit"] as JArray;
                for (int i = 0; i < unitjarr.Count; i++)
                {
                    resMetaData.Properties.Unit.Add(unitjarr[i].ToString());
                }
                JArray volumnjarr = propertyjobj["volumn"] as JArray;
                for (int i = 0; i < volumnjarr.Count; i++)
                {
                    resMetaData.Properties.Volumn.Add(volumnjarr[i].ToString());
                }
                JArray subjectjarr = propertyjobj["subject"] as JArray;
                for (int i = 0; i < subjectjarr.Count; i++)
                {
                    resMetaData.Properties.Subject.Add(subjectjarr[i].ToString());
                }

                JArray bookjarr = propertyjobj["book"] as JArray;
                for (int i = 0; i < bookjarr.Count; i++)
                {
                    resMetaData.Properties.Book.Add(bookjarr[i].ToString());
                }

                JArray gradejarr = propertyjobj["grade"] as JArray;
                for (int i = 0; i < gradejarr.Count; i++)
                {
                    resMetaData.Properties.Grade.Add(gradejarr[i].ToString());
                }

                JArray typejarr = propertyjobj["type"] as JArray;
                for (int i = 0; i < typejarr.Count; i++)
                {
                    // Each type value must parse as an int and is cast to MivetroResourceType.
                    resMetaData.Properties.Type.Add((MivetroResourceType)int.Parse(typejarr[i].ToString()));
                }

                JArray publisherjarr = propertyjobj["publisher"] as JArray;
                for (int i = 0; i < publisherjarr.Count; i++)
                {
                    resMetaData.Properties.Publisher.Add(publisherjarr[i].ToString());
                }

            }
            catch (Exception e)
            {

                Utils.LogUtil.Log.Error("云平台数据资源转换错误", e);
            }

            return resMetaData;
        }

        /// <summary>
        /// 获得资源列表
        /// </summary>
        /// <param name="meta"></param>
        /// <param name="totalCount"></param>
        /// <param name="resultCount"></param>
        /// <returns></returns>
        public static List<ResourceMetaData> GetEffectiveResourceMetaByPage(string meta, out int totalCount,
            out int resultCount)
        {
            // Uses the same envelope rules as GetEffectiveResourceMetaByPageFromYun, but
            // JavaScriptSerializer maps each array element straight onto ResourceMetaData.
            // totalCount comes only from numFound in the object form and stays 0 when "data" is a
            // plain array; resultCount is the top-level "total".
            JObject jobject = null;
            JArray jarray = null;

            totalCount = 0;
            resultCount = 0;

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            List<ResourceMetaData> resourceIndexList = new List<ResourceMetaData>();

            try
            {
                if (meta.Length < int.MaxValue)
                {
                    if (meta.Length > jsSerializer.MaxJsonLength)
                    {
                        jsSerializer.MaxJsonLength = meta.Length + 1;
                    }
                }
                else
                {
                    throw new ArgumentException("meta.Length too long");
                }

                // Empty text, as a failed request returns, fails to parse here and gives an empty
                // list.
                jobject = JObject.Parse(meta);
                if (jobject["data"] is JArray)
                {
                    jarray = jobject["data"] as JArray;
                }
                else
                {
                    jarray = jobject["data"]["response"] as JArray;
                    totalCount = int.Parse(jobject["data"]["numFound"].ToString());
                }

                resultCount = int.Parse(jobject["total"].ToString());

                int count = jarray.Count;
                for (int i = 0; i < count; ++i)
                {
                    try
                    {
                        JObject obj = (JObject)jarray[i];
                        // An element that fails to map is logged and skipped, and the remaining
                        // elements are still processed.
                        Model.ResourceMetaData resIndex = jsSerializer.Deserialize<ResourceMetaData>(obj.ToString());
                        obj = null;
                        resourceIndexList.Add(resIndex);
                    }
                    catch (Exception ex)
                    {
                        Utils.LogUtil.Log.Error(string.Format("GetEffectiveResourceMeta ParseResult Error\r\nex.StackTrace:{0}", ex.StackTrace), ex);
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogUtil.Log.Error(string.Format("GetEffectiveResourceMeta ParseResourceIndex Error\r\nex.StackTrace:{0}", e.StackTrace), e);
            }
            finally
            {
                jsSerializer = null;
                jarray = null;
                jobject = null;
                meta = null;
                // Maybe unnecessary, but there is a lot of objects created in this method.
                // Release the memory as soon as possible here.
                GC.Collect();
            }
            return resourceIndexList;
        }

        /// <summary>
        /// 根据下载请求的响应，返回下载地址.
        /// </summary>
        /// <param name="meta"></param>
        /// <returns></returns>
        public static string GetDownloadUrl(string meta)
        {
            // Returns "data" as text. Null or malformed input and a missing "data" all give an
            // empty string; if "data" is an object or an array, its JSON text is returned.
            try
            {
                JObject jobj = JObject.Parse(meta);

                return jobj["data"].ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }


        public static ResourceUpdateInfo GetResourceUpdateInfo(Model.ResourceMetaData resourceIndex)
        {
            // A null resourceIndex throws. The file URL is copied, and the index is built by
            // ResourceConverter.
            ResourceUpdateInfo info = new ResourceUpdateInfo();
            info.FileUrl = resourceIndex.File_url;
            info.resourceIndex = ResourceConverter.ResourceMetaDataToResourceIndex(resourceIndex);

            return info;
        }

        /// <summary>
        /// 获取文件的MD5值
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMD5(string fileName)
        {
            // Returns the uppercase hex MD5, or an empty string when the file is missing or cannot
            // be read.
            return HashFile(fileName, "md5");
        }

        /// <summary>
        /// 判断资源的MD5是否相同
        /// </summary>
        /// <param name="serviceUrl"></param>
        /// <param name="resourceID"></param>
        /// <param name="resultType"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool HasSameMD5(string serviceUrl, string resourceID, int resultType, string filename)
        {
            // If either argument is empty, the method returns false without any request.
            if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(resourceID))
            {
                return false;
            }

            string currentfilemd5 = string.Empty;
            Hashtable resoult = null;

            // resultType is compared with the ResultType values as ints, and any other value
            // leaves resoult null and ends in the warning path. For Thumbnail,
            // GetSpecifiedProperty makes no request and returns an empty table, so that branch
            // also ends with the warning and false.
            switch (resultType)
            {
                case (int)ResultType.Resource:
                    resoult = GetResourceIndexSpecifiedProperty(resourceID, serviceUrl, "md5");
                    break;
                case (int)ResultType.Thumbnail:
                    resoult = GetThumbnailSpecifiedProperty(resourceID, serviceUrl, "md5");
                    break;
            }
            if (resoult != null && resoult.ContainsKey("md5"))
            {
                currentfilemd5 = resoult["md5"] as string;
            }

            if (string.IsNullOrEmpty(currentfilemd5))
            {
                Utils.LogUtil.Log.Warn(string.Format("Not found MD5 filed!ID:{0}", resourceID));
                return false;
            }

            // Both sides are lowercased before comparing, so the uppercase hex from GetMD5 matches
            // a hash written in either case; a missing or unreadable local file gives false.
            string temp = GetMD5(filename);
            if (string.IsNullOrEmpty(temp) || currentfilemd5.ToLower() != temp.ToLower())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// MD5文件存储方式校验文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="algName"></param>
        /// <returns></returns>
        public static string HashFile(string fileName, string algName)
        {
            // A missing file returns an empty string without logging.
            if (!File.Exists(fileName))
            {
                return string.Empty;
            }

            FileStream fs = null;
            byte[] hashBytes = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // An unsupported algName throws inside HashData; the exception is caught here
                // together with read errors, so the caller only sees an empty string.
                hashBytes = HashData(fs, algName);
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("HashFile Error fileName:{0}, algName:{1}\r\nex.StackTrace:{2}",
                    fileName, algName, ex.StackTrace), ex);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            // A null hash left by an error converts to "", the same value a missing file gives.
            return ByteArrayToHexString(hashBytes);
        }

        /// <summary>
        /// Hash algorithm.
        /// </summary>
        /// <param name="stream">Data stream.</param>
        /// <param name="algName">Algorithm name.</param>
        /// <returns></returns>
        public static byte[] HashData(Stream stream, string algName)
        {
            // Reads the stream from its current position to the end. Names match without regard to
            // case, so "SHA1" and "Md5" both work; any other name throws, and null throws
            // ArgumentNullException.
            if (algName == null)
            {
                throw new ArgumentNullException("algName 不能为 null");
            }

            //创建实现 HashAlgorithm 的加密服务提供程序 (CSP) 版本的指定类型。(基类HashAlgorithm)
            HashAlgorithm hashAlgorithm;

            if (string.Compare(algName, "sha1", true) == 0)
            {
                hashAlgorithm = System.Security.Cryptography.SHA1.Create();
            }
            else
            {
                if (string.Compare(algName, "md5", true) != 0)
                {
                    //不允许使用其它加密方式，如 sha256 sha384 sha512
                    throw new Exception("algName 只能使用 sha1 或 md5");
                }

                hashAlgorithm = System.Security.Cryptography.MD5.Create();
            }
            // MD5 gives 16 bytes (32 hex characters after conversion), and SHA-1 gives 20 bytes
            // (40 characters).
            return hashAlgorithm.ComputeHash(stream);
        }

        /// <summary>
        /// 字节数组转十六进制字符串
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        public static string ByteArrayToHexString(byte[] buf)
        {
            // Writes two uppercase hex digits per byte with no separator: {0x0A, 0xFF} gives
            // "0AFF", and null or empty input gives "".
            StringBuilder returnStr = new StringBuilder();
            if (buf != null)
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    returnStr.Append(buf[i].ToString("X2"));
                }
            }
            return returnStr.ToString();
        }

        #region Convert Json

        /// <summary>
        /// JSON的key小写转换
        /// </summary>
        /// <param name="jobj">原始JSON</param>
        /// <param name="jTargetObj">转换后JSON</param>
        public static void JsonKeyToLower(JObject jobj, JObject jTargetObj)
        {
            // Copies jobj into jTargetObj with every key lowercased, recursing into nested
            // objects. Arrays and other values are added unchanged, so objects inside arrays keep
            // their original key case. Two keys that differ only in case, such as "Id" and "ID",
            // make JObject.Add throw, and so does a key already present in the target.
            IEnumerable<KeyValuePair<string, JToken>> jObjList = jobj.AsEnumerable<KeyValuePair<string, JToken>>();
            foreach (KeyValuePair<string, JToken> jToken in jObjList)
            {
                string jTokenKey = jToken.Key.ToLower();
                var isJTokenValueJObj = jToken.Value as JObject;
                if (isJTokenValueJObj != null)
                {
                    JObject jObjot = new JObject();
                    // The child object is added to the target first and filled by the recursive
                    // call afterwards, because both refer to the same instance.
                    jTargetObj.Add(jTokenKey, jObjot);
                    JsonKeyToLower(isJTokenValueJObj, jObjot);
                }
                else
                {
                    jTargetObj.Add(jTokenKey, jToken.Value);
                }
            }
        }

        #endregion

        #region local file convert

        /// <summary>
        /// 生成base64文件
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>base64 字符串</returns>
        public static string ReadBase64Text(string path)
        {
            // A missing file returns an empty string, and a read error is logged and also returns
            // an empty string, so callers cannot tell the two apart.
            if (!File.Exists(path))
            {
                return string.Empty;
            }

            byte[] fileBytes = null;

            try
            {
                fileBytes = File.ReadAllBytes(path);
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("ReadBase64Text Error path:{0}\r\nex.StackTrace:{1}", path, ex.StackTrace), ex);
                return string.Empty;
            }

            // The raw file bytes are encoded, whatever the text encoding, so Base64ToXML writes
            // back the same file.
            return Convert.ToBase64String(fileBytes);
        }

        /// <summary>
        /// base64格式转成xml文件
        /// </summary>
        /// <param name="path">匹配规则路径</param>
        /// <param name="base64Str">base64字符串</param>
        public static bool Base64ToXML(string path, string base64Str)
        {
            // Decodes base64Str and writes the bytes to path, creating missing folders and
            // overwriting any existing file; the content is not checked to be XML. Null or empty
            // arguments return false.
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(base64Str))
            {
                return false;
            }

            try
            {
                // A bare file name has no directory part, so GetDirectoryName returns "" and
                // CreateDirectory("") throws; such a path ends in the catch and returns false.
                // Invalid Base64 also returns false.
                string direatoryPath = Path.GetDirectoryName(path);
                if (!Directory.Exists(direatoryPath))
                {
                    Directory.CreateDirectory(direatoryPath);
                }
                File.WriteAllBytes(path, Convert.FromBase64String(base64Str));
            }
            catch (Exception ex)
            {
                // The log message includes the full Base64 text, which can be large.
                Utils.LogUtil.Log.Error(string.Format("Base64ToXML Error path:{0}\r\nbase64Str:{1}\r\nex.StackTrace:{2}",
                    path, base64Str, ex.StackTrace), ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 生成base64图
        /// </summary>
        /// <param name="path">图片路径</param>
        /// <returns>图片base64字符串</returns>
        public static string ReadBase64Image(string path)
        {
            // Whatever the source format, the image is decoded and re-encoded as PNG, so the
            // Base64 holds PNG bytes, not the original file. A file that is not a readable image
            // returns an empty string.
            if (!File.Exists(path))
            {
                return string.Empty;
            }

            Byte[] imageBytes = null;
            try
            {
                // The using blocks release the file handle that Image.FromFile keeps open until
                // the image is disposed.
                using (Image img = Image.FromFile(path))
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ms.Flush();
                    imageBytes = ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("ReadBase64Image Error path:{0}\r\nex.StackTrace:{1}",
                    path, ex.StackTrace), ex);
                return string.Empty;
            }

            return Convert.ToBase64String(imageBytes);

        }

        /// <summary>
        /// base64字符串转图片
        /// </summary>
        /// <param name="path">存储路径</param>
        /// <returns>base64格式图片</returns>
        public static bool Base64ToImage(string path, string base64Str)
        {
            // The path needs a folder part, as in Base64ToXML. The bytes are decoded as an image
            // before saving, so data that is not an image fails and returns false.
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(base64Str))
            {
                return false;
            }
            Byte[] imageBytes = null;
            try
            {
                string direatoryPath = Path.GetDirectoryName(path);
                if (!Directory.Exists(direatoryPath))
                {
                    Directory.CreateDirectory(direatoryPath);
                }
                imageBytes = Convert.FromBase64String(base64Str);

                using (MemoryStream stream = new MemoryStream(imageBytes))
                {
                    // The image is saved by file name with no format given, replacing any file
                    // already at path.
                    Image iImage = Image.FromStream(stream);
                    iImage.Save(path);
                }
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("Base64ToImage Error path:{0}\r\nbase64Str:{1}\r\nex.StackTrace:{2}",
                    path, base64Str, ex.StackTrace), ex);
                return false;
            }
            finally
            {
                imageBytes = null;
            }

            return true;
        }

        #endregion

        #region Json String Conver

        /// <summary>
        /// 将资源元信息（来自robot配置的规则方式提取）小写处理，v2.0客户端只需要小写，保持和v2.0一致
        /// （这里进行了大小写处理，本是应该在robot产生的json里进行限制，但是为了隔离json，在这里进行了处理）
        /// </summary>
        /// <param name="resourceInfo"></param>
        /// <returns></returns>
        public static string GetLowerMetaJson(Model.ResourceIndex resourceInfo)
        {
            // Json.NET serializes resourceInfo, the tree is copied with lowercased keys, and the
            // text is returned. Any failure, such as a key clash after lowercasing, returns an
            // empty string.
            string resourceIndexLowerMetaJson = string.Empty;

            try
            {
                //原始Json文件
                string oldJsonStr = JsonConvert.SerializeObject(resourceInfo);
                JObject jObject = JObject.Parse(oldJsonStr);
                JObject convertJObject = new JObject();
                JsonKeyToLower(jObject, convertJObject);
                resourceIndexLowerMetaJson = convertJObject.ToString();

                // Removing "\r\n" joins the indented lines but keeps the indent spaces: {"ID":"a"}
                // becomes {  "id": "a"}.
                resourceIndexLowerMetaJson = resourceIndexLowerMetaJson.Replace("\r\n", "");
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("GetLowerMetaJson Error\r\nex.StackTrace:{0}", ex.StackTrace), ex);
            }

            return resourceIndexLowerMetaJson;
        }

        /// <summary>
        /// This overload is chosen for any argument not statically typed as ResourceIndex. For
        /// ResourceMetaData it also pads properties.type: each entry shorter than 4 characters gets
        /// one leading zero, so "402" becomes "0402" but "12" only becomes "012". That path needs
        /// "properties" with a "type" array; otherwise the result is an empty string.
        /// </summary>
        public static string GetLowerMetaJson(Object obj)
        {
            string resourceIndexLowerMetaJson = string.Empty;

            try
            {
                //原始Json文件
                string oldJsonStr = JsonConvert.SerializeObject(obj);
                JObject jObject = JObject.Parse(oldJsonStr);
                JObject convertJObject = new JObject();
                JsonKeyToLower(jObject, convertJObject);
                if (obj is Model.ResourceMetaData)
                {
                    // The lookups use lowercase keys, so these names must match the output of
                    // JsonKeyToLower.
                    JArray jarr = JArray.Parse(convertJObject["properties"]["type"].ToString());
                    for (int i = 0; i < jarr.Count; i++)
                    {
                        if (convertJObject["properties"]["type"][i].ToString().Length < 4)
                        {
                            convertJObject["properties"]["type"][i] =
                                convertJObject["properties"]["type"][i].ToString().Insert(0, "0");
                        }
                    }
                }

                resourceIndexLowerMetaJson = convertJObject.ToString();

                resourceIndexLowerMetaJson = resourceIndexLowerMetaJson.Replace("\r\n", "");
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("GetLowerMetaJson Error\r\nex.StackTrace:{0}", ex.StackTrace), ex);
            }

            return resourceIndexLowerMetaJson;
        }

        #endregion
        /// <summary>
        /// 递归删除文件夹或文件.
        /// </summary>
        /// <param name="info"></param>
        public static void DeleteFileOrDir(FileSystemInfo info)
        {
            // Deletes a file, or a directory and all its contents depth-first. A file that cannot
            // be deleted, for example a locked one, is logged and skipped. The directory itself is
            // deleted last with a non-recursive Delete, which fails and is logged if anything
            // inside survived. Errors from GetFileSystemInfos are not caught.
            if (info == null || !info.Exists)
            {
                return;
            }

            DirectoryInfo dirInfo = info as DirectoryInfo;

            if (dirInfo == null)
            {
                try
                {
                    info.Delete();
                }
                catch (Exception ex)
                {
                    Utils.LogUtil.Log.Error(string.Format("DeleteFileOrDir {0}被占用 \r\n ex.StackTrace{1}", info, ex.StackTrace), ex);
                }

                return;
            }

            // Get all files.
            FileSystemInfo[] infos = dirInfo.GetFileSystemInfos();

            // Recursion.
            for (int i = 0; i < infos.Length; ++i)
            {
                FileInfo file = infos[i] as FileInfo;

                if (file != null)
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        Utils.LogUtil.Log.Error(string.Format("DeleteFileOrDir {0}被占用 \r\n ex.StackTrace{1}", file, ex.StackTrace), ex);
                    }
                }
                else
                {
                    // Subdirectories go through the same method, so their contents are removed
                    // before the subdirectories themselves.
                    DeleteFileOrDir(infos[i]);
                }
            }

            try
            {
                info.Delete();
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("DeleteFileOrDir {0}被占用 \r\n ex.StackTrace{1}", info, ex.StackTrace), ex);
            }
        }

        #region 资源信息获取

        public static Hashtable GetResourceIndexSpecifiedProperty(string resourceID, string url, params string[] specifiedProperty)
        {
            // Shorthand for GetSpecifiedProperty with ResultType.Resource; each name may be a
            // dotted path such as "general.title".
            return GetSpecifiedProperty(resourceID, url, ResultType.Resource, specifiedProperty);
        }

        public static Hashtable GetThumbnailSpecifiedProperty(string resourceID, string url,
            params string[] specifiedProperty)
        {
            // With ResultType.Thumbnail, GetSpecifiedProperty makes no request and returns an
            // empty Hashtable.
            return GetSpecifiedProperty(resourceID, url, ResultType.Thumbnail, specifiedProperty);
        }

        

        #region UADHelper 私有方法（供提供资源相关操作接口）

        /// <summary>
        /// 获取加密签名
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetSign(string s)
        {
            // Hashes the bytes of s in Encoding.Default, which is the system ANSI code page on
            // .NET Framework, so non-ASCII text may hash differently on machines with other code
            // pages. The 16-byte digest gives 24 Base64 characters ending in "==", which are then
            // lowercased.
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] t1 = Encoding.Default.GetBytes(s);
            byte[] t2 = md5.ComputeHash(t1);
            return Convert.ToBase64String(t2).ToLower();
        }

        /// <summary>
        /// 添加头
        /// </summary>
        /// <param name="headerCollection"></param>
        /// <param name="paras"></param>
        public static void AddHttpHeader(WebHeaderCollection headerCollection, Hashtable paras)
        {
            // Adds one header for each non-null entry; null values are skipped, and a null or
            // empty table does nothing. A Hashtable has no defined enumeration order, so the
            // header order is not defined either.
            if (paras == null || paras.Keys.Count == 0)
            {
                return;
            }

            IDictionaryEnumerator dic = paras.GetEnumerator();

            while (dic.MoveNext())
            {
                object value = dic.Value;
                if (value != null)
                {
                    // UrlEncode turns spaces into '+', and each '+' is then rewritten as %20: "a
                    // b" gives "a%20b". A literal '+' in the value has already become %2b and is
                    // left alone. Header names are not encoded.
                    string tempValue = HttpUtility.UrlEncode(value.ToString(), System.Text.Encoding.UTF8);
                    headerCollection.Add(dic.Key.ToString(), tempValue.Replace("+", "%20"));
                }
            }
        }

        /// <summary>
        /// 根据书籍编码获取书籍ID
        /// </summary>
        /// <param name="bookCode">书籍编码</param>
        /// <param name="url">UAD服务地址</param>
        /// <returns></returns>
        public static string GetBookIDByCode(string bookCode, string url)
        {
            try
            {
                // Fetches the "book" category list, read as {"data":[{"code":..,"id":..},...]}.
                // The first entry whose code equals bookCode exactly, with case counting, supplies
                // the id; no match, a failed request or a parse error all return an empty string.
                string jasonStr = GetResourceCategoryValue("book", url);
                if (string.IsNullOrEmpty(jasonStr))
                {
                    return string.Empty;
                }
                JObject jobj = JObject.Parse(jasonStr);
                JArray jarr = null;
                jarr = JArray.Parse(jobj["data"].ToString());
                int count = jarr.Count;
                for (int i = 0; i < count; i++)
                {
                    if (jarr[i]["code"].ToString().Equals(bookCode))
                    {
                        return jarr[i]["id"].ToString();
                    }
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 资源目录数据结构30转20
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ResourceDirectory30to20(string data, string url)
        {
            // Builds a BookLibraryInfo in a fixed order: the four category lists, the book list,
            // then the directory tree from data. Each category and the book list cost one request
            // to url. Nothing is caught here, so a failed category request returns an empty string
            // that cannot be parsed, and the whole call throws.
            BookLibraryInfo bookLibraryInfo = new BookLibraryInfo();
            //年级类型
            Category30to20("grade", url, ref bookLibraryInfo);
            //出版社类型
            Category30to20("publisher", url, ref bookLibraryInfo);
            //册别类型
            Category30to20("volumn", url, ref bookLibraryInfo);
            //学科类型
            Category30to20("subject", url, ref bookLibraryInfo);
            //书籍类型
            Books30to20(url, ref bookLibraryInfo);
            //树形结构
            ResourceTree30to20(data, ref bookLibraryInfo);

            // The filled BookLibraryInfo is returned as JSON text produced by SerializeUtil.
            return Utils.SerializeUtil.SerializeToJSON(bookLibraryInfo);
        }

        /// <summary>
        /// 年级，册别，出版社，学科题转换
        /// </summary>
        /// <param name="category">分类名称</param>
        /// <param name="url">UAD服务地址</param>
        /// <param name="bookLibrayInfo">书库体系</param>
        private static void Category30to20(string category, string url, ref BookLibraryInfo bookLibrayInfo)
        {
            // Empty or malformed text throws here and ends ResourceDirectory30to20.
            string strJason = GetResourceCategoryValue(category, url);
            JObject jobj = JObject.Parse(strJason);
            JArray jarr = null;
            jarr = JArray.Parse(jobj["data"].ToString());
            int jarrCount = jarr.Count;
            // Every entry maps code to ID and name to Name, with ResCount fixed at 1; grades also
            // copy the name into Category, and publishers copy it into Alias. Any other category
            // name is requested but adds nothing.
            for (int i = 0; i < jarrCount; i++)
            {
                if ("grade" == category)
                {
                    Grade gradeTemp = new Grade();
                    gradeTemp.Name = jarr[i]["name"].ToString();
                    gradeTemp.ID = jarr[i]["code"].ToString();
                    gradeTemp.Category = jarr[i]["name"].ToString();
                    gradeTemp.ResCount = 1;
                    bookLibrayInfo.Grades.Add(gradeTemp);

                }
                else if ("publisher" == category)
                {
                    Publisher put = new Publisher();
                    put.Name = jarr[i]["name"].ToString();
                    put.ID = jarr[i]["code"].ToString();
                    put.Alias = jarr[i]["name"].ToString();
                    put.ResCount = 1;
                    bookLibrayInfo.Publishers.Add(put);

                }
                else if ("volumn" == category)
                {
                    Volumn vt = new Volumn();
                    vt.Name = jarr[i]["name"].ToString();
                    vt.ID = jarr[i]["code"].ToString();
                    vt.ResCount = 1;
                    bookLibrayInfo.Volumns.Add(vt);
                }
                else if ("subject" == category)
                {
                    Subject jarrTemp = new Subject();
                    jarrTemp.Name = jarr[i]["name"].ToString();
                    jarrTemp.ID = jarr[i]["code"].ToString();
                    jarrTemp.ResCount = 1;
                    bookLibrayInfo.Subjects.Add(jarrTemp);
                }
            }
        }

        /// <summary>
        /// 树形结构30转20
        /// </summary>
        /// <param name="data">json数据</param>
        /// <param name="bookLibraryInof">2.0数据结构类</param>
        /// <returns></returns>
        private static void ResourceTree30to20(string data, ref BookLibraryInfo bookLibraryInof)
        {
            //树形结构第1层
            JObject fieldset = JObject.Parse(data);
            //树形结构第2层
            bookLibraryInof.BookDirectory = ResourceGrade30to20(fieldset["nodes"].ToString());
        }

        /// <summary>
        /// 年级结构30转20
        /// </summary>
        /// <param name="data">从年级一层结构解析下来的JSON字符串</param>
        /// <returns>年级类型List</returns>
        private static List<BookDirectoryGrade> ResourceGrade30to20(string data)
        {
            // The tree levels run grade, subject, volumn, publisher, book. Each node holds its
            // children under "nodes" and its code under categoryvalue.code. A node is kept only if
            // its subtree yields at least one book code, so a grade whose only subject has a
            // volumn with publishers but no books is dropped entirely.
            List<BookDirectoryGrade> nodesList = new List<BookDirectoryGrade>();
            JArray jarr = JArray.Parse(data);
            int jarrCount = jarr.Count;
            for (int i = 0; i < jarrCount; i++)
            {
                List<BookDirectorySubject> subList = ResourceSubject30to20(jarr[i]["nodes"].ToString());
                if (subList.Count > 0)
                {
                    nodesList.Add(new BookDirectoryGrade
                    {
                        ID = jarr[i]["categoryvalue"]["code"].ToString(),
                        Subjects = subList
                    });
                }
            }
            return nodesList;
        }

        /// <summary>
        /// 学科结构30转20
        /// </summary>
        /// <param name="data">从学科一层结构解析下来的JSON字符串</param>
        /// <returns>学科类型List</returns>
        private static List<BookDirectorySubject> ResourceSubject30to20(string data)
        {
            List<BookDirectorySubject> returnList = new List<BookDirectorySubject>();
            JArray jarr = JArray.Parse(data);
            int jarrCount = jarr.Count;
            for (int i = 0; i < jarrCount; i++)
            {
                // A subject is kept only when at least one of its volumns survives.
                List<BookDirectoryVolumn> vlist = ResourceVolumn30to20(jarr[i]["nodes"].ToString());
                if (vlist.Count > 0)
                {
                    returnList.Add(new BookDirectorySubject
                    {
                        ID = jarr[i]["categoryvalue"]["code"].ToString(),
                        Volumns = vlist
                    });
                }
            }
            return returnList;
        }

        /// <summary>
        /// 册别结构30转20
        /// </summary>
        /// <param name="data">从册别一层结构解析下来的JSON字符串</param>
        /// <returns>册别类型List</returns>
        private static List<BookDirectoryVolumn> ResourceVolumn30to20(string data)
        {
            List<BookDirectoryVolumn> returnList = new List<BookDirectoryVolumn>();
            JArray jarr = JArray.Parse(data);
            int jarrCount = jarr.Count;
            for (int i = 0; i < jarrCount; i++)
            {
                // A volumn is kept only when at least one of its publishers has books.
                List<BookDirectoryPublisher> plist = ResourcePublisher30to20(jarr[i]["nodes"].ToString());
                if (plist.Count > 0)
                {
                    returnList.Add(new BookDirectoryVolumn
                 {
                     ID = jarr[i]["categoryvalue"]["code"].ToString(),
                     Publishers = plist
                 });
                }
            }
            return returnList;
        }

        /// <summary>
        /// 出版社结构30转20
        /// </summary>
        /// <param name="data">从出版社一层结构解析下来的JSON字符串</param>
        /// <returns>出版社类型List</returns>
        private static List<BookDirectoryPublisher> ResourcePublisher30to20(string data)
        {
            List<BookDirectoryPublisher> returnList = new List<BookDirectoryPublisher>();
            JArray jarr = JArray.Parse(data);
            int jarrCount = jarr.Count;
            for (int i = 0; i < jarrCount; i++)
            {
                // A publisher is kept only when it lists at least one book code.
                List<string> tempStrBook = ResourceBook30to20(jarr[i]["nodes"].ToString());
                if (tempStrBook.Count > 0)
                {
                    returnList.Add(new BookDirectoryPublisher
                {
                    ID = jarr[i]["categoryvalue"]["code"].ToString(),
                    Books = tempStrBook
                });
                }
            }
            return returnList;
        }

        /// <summary>
        /// 从出版社下一层解析
        /// </summary>
        /// <param name="data">出版社以下的JSON字符串</param>
        /// <returns></returns>
        private static List<string> ResourceBook30to20(string data)
        {
            List<string> tempList = new List<string>();
            JArray cJar = JArray.Parse(data);
            int cJarCount = cJar.Count;
            for (int i = 0; i < cJarCount; i++)
            {
                // A categoryvalue that is JSON null or an empty string prints as "" and is
                // skipped. A missing categoryvalue throws, and so does a non-empty value that is
                // not an object.
                if (!string.IsNullOrEmpty(cJar[i]["categoryvalue"].ToString()))
                {
                    tempList.Add(cJar[i]["categoryvalue"]["code"].ToString());
                }
            }
            return tempList;
        }

        /// <summary>
        /// 请求资源分类
        /// </summary>
        /// <param name="category">分类名称</param>
        /// <param name="url">UAD服务地址</param>
        /// <returns>资源分类Json数据</returns>
        private static string GetResourceCategory(string category, string url)
        {
            // Asks for the category by "enabbr" with productid "bbt", whereas
            // GetResourceCategoryValue passes the category as "Resource"; both return an empty
            // string on a null or non-OK result.
            GetResourceDirectoryTask task =
                new GetResourceDirectoryTask(new Hashtable()
                {
                    {"Method", HttpMethod.GET},
                    {"ResourceView", ResourceView.RESOURCE_CATEGORY_RESOURCEVIEW},
                    {"enabbr", category},
                    {"productid", "bbt"},
                    {"ServiceUrl", url},
                    {"TaskType", TaskType.GetResourceDirectory}
                });
            TaskResult result = task.ExecAsync();

            if (result != null)
            {
                if (HttpStatusCode.OK != result.StatusCode)
                {
                    return string.Empty;
                }
                else
                {
                    return result.ResultStr;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 从资源库中获取资源的分类信息
        /// </summary>
        /// <param name="category">grade或subject或volumn或publisher</param>
        /// <param name="url">UAD服务地址</param>
        /// <returns>字符串类型category相应的JSON</returns>
        private static string GetResourceCategoryValue(string category, string url)
        {
            // The category name is sent as "Resource", and callers parse the result as
            // {"data":[...]}. A null result or a status other than 200 gives an empty string.
            GetResourceDirectoryTask task =
                new GetResourceDirectoryTask(new Hashtable()
                {
                    {"Method", HttpMethod.GET},
                    {"ResourceView", ResourceView.RESOURCE_CATEGORY_RESOURCEVIEW},
                    {"ServiceUrl", url},
                    {"TaskType", TaskType.GetResourceDirectory},
                    {"Resource", category}
                });
            TaskResult result = task.ExecAsync();

            if (result != null)
            {
                if (HttpStatusCode.OK != result.StatusCode)
                {
                    return string.Empty;
                }
                else
                {
                    return result.ResultStr;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 书籍新类结构30转20
        /// </summary>
        /// <param name="url">UAD服务地址</param>
        /// <param name="bookLibraryInfo">2.0类</param>
        /// <returns></returns>
        private static void Books30to20(string url, ref BookLibraryInfo bookLibraryInfo)
        {
            // 请求获取书
            string books = GetAllBooksIndex(url);
            // An empty string from a failed GetAllBooksIndex fails to parse inside
            // GetEffectiveResourceMetaByPage and gives an empty list, so the library ends up with
            // no books; the two counts are discarded.
            int totalCount = 0;
            int resultCount = 0;
            List<ResourceMetaData> books2 = UADHelper.GetEffectiveResourceMetaByPage(books, out totalCount,
                    out resultCount);
            foreach (var book in books2)
            {
                bookLibraryInfo.Books.Add(ResourceConverter.ResourceMetaDataToBookIndex(book));
            }
        }

        /// <summary>
        /// 请求书籍集
        /// </summary>
        /// <param name="url">UAD服务地址</param>
        /// <returns>资源书籍Json集数据</returns>
        private static string GetAllBooksIndex(string url)
        {
            // Makes one request for up to 100000 records from offset 0, filtered by
            // properties.type "1402", and returns the raw JSON or an empty string.
            GetAllBooksIndexTask task =
                new GetAllBooksIndexTask(new Hashtable()
                {
                    {"Method", HttpMethod.GET},
                    {"ResourceView", ResourceView.RESOURCE_ALLBOOKS_INDEX},
                    {"ServiceUrl", url},
                    {"TaskType", TaskType.GetAllBooksIndex},
                    {"skip", "0"},
                    {"limit", "100000"},
                    {"properties.type", "1402"},
                });
            TaskResult result = task.ExecAsync();

            if (result != null)
            {
                if (HttpStatusCode.OK != result.StatusCode)
                {
                    return string.Empty;
                }
                else
                {
                    return result.ResultStr;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        public static Dictionary<string, int> GetBooksResourceStatistics(string url, string bookcode = "")
        {
            // Maps each book code to 1. When bookcode is given, only that code is returned and no
            // request is made.
            Dictionary<string, int> bookCouns = new Dictionary<string, int>();
            if (!string.IsNullOrEmpty(bookcode))
            {
                bookCouns.Add(bookcode, 1);
            }
            else
            {
                string strJason = GetResourceCategoryValue("book", url);
                if (string.IsNullOrEmpty(strJason))
                {
                    return bookCouns;
                }
                try
                {
                    JObject jobj = JObject.Parse(strJason);
                    JArray jarr = null;
                    jarr = JArray.Parse(jobj["data"].ToString());
                    int jarrCount = jarr.Count;
                    for (int i = 0; i < jarrCount; i++)
                    {
                        // A repeated code makes Add throw; the codes before it stay in the
                        // dictionary, and the rest are dropped after logging.
                        bookCouns.Add(jarr[i]["code"].ToString(), 1);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex);
                }
            }
            return bookCouns;
        }

        /// <summary>
        /// 书籍结构30转20
        /// </summary>
        /// <param name="data">从书、段、单元、解析下来的JSON字符串</param>
        /// <returns>书籍</returns>
        public static Book Book30to20(string data)
        {
            // Nothing here is caught: data must parse and contain general.resourcedescriptor.units
            // and the property arrays that BookIndex30to20 reads, or the call throws. ID stays
            // empty and ResourceCount stays 0, while Status and bookDirectoryState mark the book
            // as published.
            Book book = new Book();

            JObject jobj = JObject.Parse(data);
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            book.ResourceCount = 0;
            book.IndexInfo = BookIndex30to20(data);
            book.PageImageSize = new Size(0, 0);
            book.DoubleLanguage = false;
            book.ID = string.Empty;
            // The same units JSON is deserialized twice, once into Unit items and once into
            // BookDirectoryObject items, giving two separate lists.
            book.Units = serializer.Deserialize<List<Unit>>(jobj["general"]["resourcedescriptor"]["units"].ToString());
            book.BookDirectories =
                serializer.Deserialize<List<BookDirectoryObject>>(jobj["general"]["resourcedescriptor"]["units"].
                    ToString());
            book.Status = "1";
            book.bookDirectoryState = Book.BookDirectoryState.published;
            return book;
        }

        /// <summary>
        /// 书籍索引结构30转20
        /// </summary>
        /// <param name="data">从书、段、单元、解析下来的JSON</param>
        /// <returns>书籍索引</returns>
        public static BookIndex BookIndex30to20(string data)
        {
            // Takes the first value of each properties array (book, subject, grade, volumn,
            // publisher) when it is non-empty, and leaves the field at its default otherwise. Each
            // array must exist, because ToString on a missing one throws.
            BookIndex bookIndex = new BookIndex();

            JObject jobj = JObject.Parse(data);
            if (JArray.Parse(jobj["properties"]["book"].ToString()).Count > 0)
            {

                bookIndex.Code = jobj["properties"]["book"][0].ToString();
            }
            if (JArray.Parse(jobj["properties"]["subject"].ToString()).Count > 0)
            {

                bookIndex.Subject = jobj["properties"]["subject"][0].ToString();
            }
            if (JArray.Parse(jobj["properties"]["grade"].ToString()).Count > 0)
            {

                bookIndex.Grade = jobj["properties"]["grade"][0].ToString();
            }
            if (JArray.Parse(jobj["properties"]["volumn"].ToString()).Count > 0)
            {

                bookIndex.Volumn = jobj["properties"]["volumn"][0].ToString();
            }
            if (JArray.Parse(jobj["properties"]["publisher"].ToString()).Count > 0)
            {

                bookIndex.Publisher = jobj["properties"]["publisher"][0].ToString();
            }
            // general.title is required in the same way.
            bookIndex.Title = jobj["general"]["title"].ToString();

            return bookIndex;
        }

        public static BookIndex BookIndex30to20(Model.ResourceMetaData resource)
        {
            // Applies the same first-value rule to a ResourceMetaData; its property lists must be
            // non-null.
            Model.BookIndex bookIndex = new Model.BookIndex();
            if (resource.Properties.Book.Count() > 0)
            {
                bookIndex.Code = resource.Properties.Book[0];
            }
            if (resource.Properties.Subject.Count() > 0)
            {
                bookIndex.Subject = resource.Properties.Subject[0];
            }
            if (resource.Properties.Grade.Count() > 0)
            {
                bookIndex.Grade = resource.Properties.Grade[0];
            }
            if (resource.Properties.Volumn.Count() > 0)
            {
                bookIndex.Volumn = resource.Properties.Volumn[0];
            }
            if (resource.Properties.Publisher.Count() > 0)
            {
                bookIndex.Publisher = resource.Properties.Publisher[0];
            }
            bookIndex.Title = resource.General.Title;

            return bookIndex;
        }

        /// <summary>
        /// 根据目录查询出资源条数
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static int SearchResourceCount(Model.ResourceQueryParams queryParams, string url)
        {
            // Requests the count view for queryParams, whose object is placed in the parameter
            // table as it is.
            SearchByPageTask task = new SearchByPageTask(new Hashtable()
                {
                    {"ResultType", ResultType.Resource},
                    {"Method", HttpMethod.GET},
                    {"ResourceView", ResourceView.PRESET_COUNT_RESOURCEVIEW},
                    {"queryparams", queryParams},
                    {"ServiceUrl", url},
                    {"TaskType", TaskType.SearchByPage}
                });
            TaskResult result = task.ExecAsync();

            if (result != null)
            {
                try
                {
                    // The count is read from "data" whatever StatusCode says. A null result or any
                    // parse failure gives 0, so 0 does not tell an empty search from an error.
                    JObject resJobject = JObject.Parse(result.ResultStr);
                    return int.Parse(resJobject["data"].ToString());
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(string.Format("SearchResourceCount error ! {0}", ex.Message.ToString()));
                }

            }

            return 0;
        }

        private static string GetProperty(string key, JObject jobj)
        {
            // Walks a dotted key: "general.title" moves into "general" and then reads "title"; a
            // key without dots is read directly.
            string[] properys = key.Split('.');

            try
            {
                for (int i = 0, count = properys.Length - 1; i < count; ++i)
                {
                    // A step that is not an object gives null, and the next step's indexing throws
                    // and returns "" through the catch. If the last container is null, or the
                    // final key is missing, the exception below is not caught here; it ends the
                    // loop in GetFiledsFromJson instead.
                    jobj = jobj[properys[i]] as JObject;
                }
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("GetProperty Error key:{0}\r\njobj:{1}\r\nex.StackTrace:{2}", key, jobj, ex.StackTrace), ex);

                return string.Empty;
            }

            // A nested object or array is returned as its JSON text.
            return jobj[properys[properys.Length - 1]].ToString();
        }

        /// <summary>
        /// 获取资源的索引信息.
        /// </summary>
        /// <param name="resourceID"></param>
        /// <param name="url"></param>
        /// <param name="resultType"></param>
        /// <param name="specifiedProperty"></param>
        /// <returns></returns>
        public static Hashtable GetSpecifiedProperty(string resourceID, string url, ResultType resultType, params string[] specifiedProperty)
        {
            // Each requested name goes into the qualification with the value 1; a name given twice
            // makes Hashtable.Add throw to the caller.
            Hashtable qualification = new Hashtable();
            foreach (string s in specifiedProperty)
            {
                qualification.Add(s, 1);
            }

            string meta = string.Empty;

            switch (resultType)
            {
                case ResultType.Resource:
                    meta = GetResourceIndexMeta(resourceID, url, qualification);
                    break;
                // Thumbnail and any other type send no request and fall through to the empty
                // table.
                case ResultType.Thumbnail:
                    break;
                default:
                    break;
            }
            if (string.IsNullOrEmpty(meta))
            {
                return new Hashtable();
            }
            else
            {
                return GetFiledsFromJson(meta, specifiedProperty);
            }
        }

        /// <summary>
        /// 获取指定的字段.
        /// </summary>
        /// <param name="json"></param>
        /// <param name="fileds"></param>
        /// <returns></returns>
        public static Hashtable GetFiledsFromJson(string json, string[] fileds)
        {
            // Reads the first element of the "data" array and adds one entry per field name, keyed
            // by the name as given. A failure stops the loop but keeps the entries added before
            // it; null or malformed json gives an empty table. The finally block forces a garbage
            // collection on every call.
            Hashtable hashTable = new Hashtable();
            JObject fieldset = null;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

            try
            {
                if (json.Length < int.MaxValue)
                {
                    jsSerializer.MaxJsonLength = json.Length;
                }
                else
                {
                    throw new ArgumentException("meta.Length too long");
                }

                fieldset = JObject.Parse(json);
                fieldset = fieldset["data"][0] as JObject;

                for (int i = 0; i < fileds.Length; ++i)
                {
                    hashTable.Add(fileds[i], GetProperty(fileds[i], fieldset));
                }
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("GetFiledsFromJson Error! json:{0}\r\nspecifiedProperty:{1}", json, fileds), ex);
            }
            finally
            {
                jsSerializer = null;
                fieldset = null;
                json = null;
                GC.Collect();
            }
            return hashTable;
        }
        #endregion
        #endregion

        /// <summary>
        /// 生成multipart分隔符
        /// </summary>
        /// <param name="randomLength"></param>
        /// <returns></returns>
        internal static string GetBoundary(int randomLength)
        {
            // The boundary is a fixed prefix followed by randomLength characters; a length of 0
            // gives the prefix alone.
            StringBuilder sb = new StringBuilder("----------------------------7d");
            Random random = new Random();

            for (int i = 0; i < randomLength; ++i)
            {
                // Each position first chooses a digit or a letter with equal odds, then a
                // character from '0' to '9' or from 'a' to 'z' (the upper bound of Next is
                // exclusive). One given digit therefore has probability 1/20, and one given letter
                // 1/52.
                int randomNum = random.Next(2);

                if (randomNum == 0)
                {
                    sb.Append((char)random.Next(48, 58));
                }
                else
                {
                    sb.Append((char)random.Next(97, 123));
                }
            }

            return sb.ToString();//boundary
        }
    }
}
