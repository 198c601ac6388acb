// Stand-in for the network-disk web handler (httphandler.php) that NetDriveResourceProxy (004)
// posts its "method=" forms to; this is a stand-in, not that server. It listens on 127.0.0.1 and
// serves every request from a folder: <folder>/<user>/<id><ext> is a stored file and <id>.json
// its index (lower-case keys, as the handler sends them); size and md5 are read from the file.
// Run: NetDiskServer [port] [folder] (defaults 8090 and ./netdisk).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace NetDiskServer
{
    /// <summary>
    /// Runs an HTTP listener on the loopback address and answers each request on a thread-pool
    /// thread: query and url-encoded form fields are merged and dispatched on the "method" field,
    /// while paths under /file/ are served straight from the folder, with optional byte ranges.
    /// Resource records come from the .json index files found anywhere under the folder, each
    /// paired with the data file sharing its base name, and each read attaches size, md5 and full
    /// path; Public strips the path before records are sent. Listing, descriptor, delete,
    /// folder-tree and URL lookups re-scan the folder on every call, so nothing is cached. An
    /// upload parses the multipart body and writes the data plus a filtered, lower-cased index into
    /// the author's subfolder, where later lookups find it. Unknown methods get 404, and any thrown
    /// exception gets 500 with its message.
    /// </summary>
    public class NetDiskStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;
        private readonly JavaScriptSerializer _json = new JavaScriptSerializer();

        /// <summary>Port 0 takes a free port; Url tells the handler's address.</summary>
        public NetDiskStandIn(int port, string folder)
        {
            _folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(_folder);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        /// <summary>The location a client configures; the handler is Url + "httphandler.php".</summary>
        public string Url
        {
            get { return string.Format("http://127.0.0.1:{0}/", Port); }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            using (var server = new NetDiskStandIn(port, args.Length > 1 ? args[1] : "netdisk"))
            {
                Console.WriteLine("network-disk stand-in on {0}httphandler.php, Enter stops", server.Url);
                Console.ReadLine();
            }
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = context.Request;
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                NameValueCollection form = new NameValueCollection(request.QueryString);
                if ((request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
                {
                    form.Add(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));
                }
                string path = request.Url.AbsolutePath;
                if (path.StartsWith("/file/"))
                {
                    SendFile(context, Path.Combine(_folder, Uri.UnescapeDataString(path.Substring(6))));
                    return;
                }
                switch (form["method"])
                {
                    case "getnetdiskresources": Reply(response, ListResources(form)); break;
                    case "getresourcedescriptor": Reply(response, Descriptor(form["resid"])); break;
                    case "uploadsizelimit": Reply(response, _json.Serialize(new { result = (new DriveInfo(_folder).AvailableFreeSpace >> 20).ToString() })); break;
                    case "deleteresource": Reply(response, _json.Serialize(new { result = Delete(form["resid"]) ? 1 : 0 })); break;
                    case "getvisualfoldertree": Reply(response, _json.Serialize(FolderTree(form["username"]))); break;
                    case "getresourceurl": Reply(response, ResourceUrl(form["resid"], form["type"])); break;
                    case "downloadresource": Download(context, form["resid"]); break;
                    case "uploadpageresource": Reply(response, Upload(request.ContentType, body) ? "1" : "0"); break;
                    default: response.StatusCode = 404; response.Close(); break;
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                Reply(response, ex.Message);
            }
        }

        private static void Reply(HttpListenerResponse response, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        /// <summary>Every stored index, with size and md5 of its file.</summary>
        private IEnumerable<Dictionary<string, object>> Entries(string user = null)
        {
            foreach (string meta in Directory.GetFiles(_folder, "*.json", SearchOption.AllDirectories))
            {
                var entry = _json.Deserialize<Dictionary<string, object>>(File.ReadAllText(meta));
                string dir = Path.GetDirectoryName(meta);
                if (user != null && !string.Equals(Path.GetFileName(dir), user, StringComparison.OrdinalIgnoreCase))
                    continue;
                string file = DataFile(meta);
                if (file == null)
                    continue;
                entry["size"] = new FileInfo(file).Length;
                entry["md5"] = Md5(file);
                entry["path"] = file;
                yield return entry;
            }
        }

        private static string DataFile(string meta)
        {
            string id = Path.GetFileNameWithoutExtension(meta);
            return Directory.GetFiles(Path.GetDirectoryName(meta), id + ".*")
                .FirstOrDefault(f => !f.EndsWith(".json") && Path.GetFileNameWithoutExtension(f) == id);
        }

        private static string Md5(string file)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(file))
                return string.Concat(md5.ComputeHash(stream).Select(b => b.ToString("x2")));
        }

        private Dictionary<string, object> Find(string id)
        {
            return Entries().FirstOrDefault(e => string.Equals(e["id"] as string, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Filters by user, folder, excluded types, usage and keyword (exact when match is True,
        /// else a part of title or keywords), then gives one page: {"records":n,"rows":[...]}.
        /// Without a keyword the folders directly in the asked one come first, as untyped rows
        /// ("shared" 0) titled with the folder's name.
        /// </summary>
        private string ListResources(NameValueCollection form)
        {
            IEnumerable<Dictionary<string, object>> rows = Entries(form["username"] ?? "");
            string folder = (form["folder"] ?? "").Trim('/');
            var folders = rows.Select(e => (e["visualfolder"] as string ?? "").Trim('/'))
                .Where(v => v != folder && (folder == "" || v.StartsWith(folder + "/")))
                .Select(v => v.Substring(folder == "" ? 0 : folder.Length + 1).Split('/')[0]).Distinct().OrderBy(n => n)
                .Select(n => new Dictionary<string, object> { { "id", "dir-" + (folder + "-" + n).Trim('-').Replace('/', '-') }, { "title", n }, { "shared", "0" }, { "visualfolder", folder } });
            rows = rows.Where(e => (e["visualfolder"] as string ?? "").Trim('/') == folder);
            if (!string.IsNullOrEmpty(form["elresourcetype"]))
            {
                var excluded = form["elresourcetype"].Split(',');
                rows = rows.Where(e => !excluded.Contains(Convert.ToString(e["resourcetype"])));
            }
            if (!string.IsNullOrEmpty(form["usage"]))
            {
                var usages = form["usage"].Split(',');
                rows = rows.Where(e => usages.Contains(Convert.ToString(e["usage"])));
            }
            string keyword = form["keyword"];
            if (!string.IsNullOrEmpty(keyword))
            {
                bool match = string.Equals(form["match"], "True", StringComparison.OrdinalIgnoreCase);
                rows = rows.Where(e =>
                {
                    string title = e["title"] as string ?? "";
                    var keywords = (e["keywords"] as string ?? "").Split(',');
                    return match ? title == keyword || keywords.Contains(keyword)
                        : title.Contains(keyword) || keywords.Any(k => k.Contains(keyword));
                });
            }
            var all = (string.IsNullOrEmpty(keyword) ? folders : folders.Take(0)).Concat(rows.OrderBy(e => e["title"] as string)).ToList();
            int page = Math.Max(1, int.Parse(form["page"] ?? "1"));
            long size = Math.Max(1, long.Parse(form["rows"] ?? "20"));
            var pageRows = all.Skip((int)Math.Min(int.MaxValue, (page - 1) * size)).Take((int)Math.Min(int.MaxValue, size));
            return _json.Serialize(new Dictionary<string, object> { { "records", all.Count }, { "rows", pageRows.Select(Public).ToList() } });
        }

        private static Dictionary<string, object> Public(Dictionary<string, object> entry)
        {
            var copy = new Dictionary<string, object>(entry);
            copy.Remove("path");
            return copy;
        }

        /// <summary>{"result":{"data":"[{filemeta, md5, statistics}]"}}, data as a JSON string.</summary>
        private string Descriptor(string id)
        {
            var entry = Find(id);
            var data = new List<object>();
            if (entry != null)
            {
                data.Add(new Dictionary<string, object> { { "filemeta", Public(entry) }, { "md5", entry["md5"] },
                    { "statistics", new Dictionary<string, object> { { "downloadcount", 0 } } } });
            }
            return _json.Serialize(new { result = new { data = _json.Serialize(data) } });
        }

        private bool Delete(string id)
        {
            var entry = Find(id);
            if (entry == null)
                return false;
            string file = (string)entry["path"];
            File.Delete(file);
            File.Delete(Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + ".json"));
            return true;
        }

        private Dictionary<string, object> FolderTree(string user)
        {
            var folders = Entries(user ?? "").Select(e => e["visualfolder"] as string ?? "").Where(f => f != "").Distinct().OrderBy(f => f);
            return new Dictionary<string, object> { { "name", user }, { "folders", folders.ToList() } };
        }

        /// <summary>The address of a stored file: the data, or its thumbnail &lt;id&gt;.png beside it.</summary>
        private string ResourceUrl(string id, string type)
        {
            var entry = Find(id);
            if (entry == null)
                return "";
            string file = (string)entry["path"];
            if (type == "thumbnail")
                file = Path.Combine(Path.GetDirectoryName(file), id + ".png");
            return Url + "file/" + Uri.EscapeDataString(file.Substring(_folder.Length + 1)).Replace("%2F", "/");
        }

        /// <summary>Redirects to the stored file, so the client sees its real name.</summary>
        private void Download(HttpListenerContext context, string id)
        {
            string url = ResourceUrl(id, "file");
            if (url == "")
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            context.Response.Redirect(url);
            context.Response.Close();
        }

        /// <summary>Sends a file, or the part a "Range: bytes=from-[to]" header asks for.</summary>
        private static void SendFile(HttpListenerContext context, string file)
        {
            var response = context.Response;
            if (!File.Exists(file))
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }
            byte[] data = File.ReadAllBytes(file);
            long from = 0, to = data.Length - 1;
            string range = context.Request.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                string[] parts = range.Substring(6).Split('-');
                from = long.Parse(parts[0]);
                if (parts.Length > 1 && parts[1] != "")
                    to = Math.Min(to, long.Parse(parts[1]));
                response.StatusCode = 206;
                response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, to, data.Length));
            }
            response.AddHeader("Accept-Ranges", "bytes");
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = Math.Max(0, to - from + 1);
            if (to >= from)
                response.OutputStream.Write(data, (int)from, (int)(to - from + 1));
            response.Close();
        }

        /// <summary>
        /// A multipart upload: the "file_index" part is the resource index (JSON), the "file" part
        /// the data. Both land in the author's folder under the index's ID.
        /// </summary>
        private bool Upload(string contentType, byte[] body)
        {
            string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9);
            string text = Encoding.GetEncoding("iso-8859-1").GetString(body);
            Dictionary<string, object> index = null;
            string fileName = null;
            byte[] data = null;
            foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int head = part.IndexOf("\r\n\r\n");
                if (head < 0)
                    continue;
                string headers = part.Substring(0, head);
                string value = part.Substring(head + 4);
                if (value.EndsWith("\r\n"))
                    value = value.Substring(0, value.Length - 2);
                if (headers.Contains("name=\"file_index\""))
                {
                    index = _json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(Encoding.GetEncoding("iso-8859-1").GetBytes(value)));
                }
                else if (headers.Contains("name=\"file\""))
                {
                    int at = headers.IndexOf("filename=\"") + 10;
                    fileName = headers.Substring(at, headers.IndexOf('"', at) - at);
                    data = Encoding.GetEncoding("iso-8859-1").GetBytes(value);
                }
            }
            if (index == null || data == null)
                return false;
            var meta = index.ToDictionary(kv => kv.Key.ToLower(), kv => kv.Value);
            string id = meta["id"].ToString();
            string user = meta.ContainsKey("author") && meta["author"] != null ? meta["author"].ToString() : "";
            string dir = Path.Combine(_folder, user);
            Directory.CreateDirectory(dir);
            meta["filename"] = Path.GetFileName(fileName.Replace('\\', '/'));
            meta["visualfolder"] = meta.ContainsKey("belongtodirectory") ? meta["belongtodirectory"] : "";
            meta["uploadtime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var keep = new[] { "id", "title", "author", "resourcetype", "usage", "keywords", "filename", "visualfolder", "createtime", "lastmodified", "uploadtime", "description" };
            File.WriteAllBytes(Path.Combine(dir, id + Path.GetExtension(fileName)), data);
            File.WriteAllText(Path.Combine(dir, id + ".json"), _json.Serialize(meta.Where(kv => keep.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value)));
            return true;
        }
    }
}
