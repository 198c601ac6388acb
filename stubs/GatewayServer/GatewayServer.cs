// Stand-in for the resource server that 007_GatewayProxy talks to (resourceservice/...: security
// code and token, resources, metadata, books, tree, categories, audits, user accounts) and for the
// cloud search it calls (/oauth/token, /api). This is a stand-in, not the real service: it listens
// on 127.0.0.1, keeps what is uploaded or added as files in a folder, and answers searches,
// metadata, downloads and deletes from that store. Signed requests are checked the way the client
// computes them: APPKEY, and Authorization = "Basic " + md5(path?accesstoken=T&nonce=NONCE) for a
// token it issued. Run: GatewayServer [port] [folder] [appkey] [appsecret] [bytesPerSecond].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace GatewayServer
{
    public class GatewayStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _root, _appKey, _appSecret;
        private readonly HashSet<string> _codes = new HashSet<string>(), _tokens = new HashSet<string>(), _yunTokens = new HashSet<string>();
        private readonly object _lock = new object();

        /// <summary>Bytes per second for file bodies; 0 sends at full speed.</summary>
        public int BytesPerSecond { get; set; }
        public int Port { get; private set; }
        public string Prefix { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>Port 0 takes a free port; Port tells which.</summary>
        public GatewayStandIn(int port, string folder, string appKey, string appSecret)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _root = folder;
            _appKey = appKey;
            _appSecret = appSecret;
            Directory.CreateDirectory(folder);
            _listener.Prefixes.Add(Prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            var server = new GatewayStandIn(args.Length > 0 ? int.Parse(args[0]) : 8080, args.Length > 1 ? args[1] : "gateway-store",
                args.Length > 2 ? args[2] : "YOUR_APP_KEY", args.Length > 3 ? args[3] : "YOUR_APP_SECRET");
            server.BytesPerSecond = args.Length > 4 ? int.Parse(args[4]) : 0;
            Console.WriteLine("Gateway stand-in on " + server.Prefix + "resourceservice/");
            Thread.Sleep(Timeout.Infinite);
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private class Req
        {
            public HttpListenerContext Ctx;
            public string Method;
            public string[] Seg;
            public Dictionary<string, string> Form = new Dictionary<string, string>();
            public byte[] Body;
            public string this[string key]
            {
                get
                {
                    string v = Ctx.Request.QueryString[key];
                    if (v == null) Form.TryGetValue(key, out v);
                    if (v == null && Ctx.Request.Headers[key] != null) v = HttpUtility.UrlDecode(Ctx.Request.Headers[key]);
                    return v;
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            try
            {
                var r = new Req { Ctx = ctx, Method = ctx.Request.HttpMethod };
                using (var ms = new MemoryStream())
                {
                    ctx.Request.InputStream.CopyTo(ms);
                    r.Body = ms.ToArray();
                }
                string type = ctx.Request.ContentType ?? "";
                if (type.StartsWith("application/x-www-form-urlencoded"))
                    foreach (string pair in Encoding.UTF8.GetString(r.Body).Split('&'))
                    {
                        int i = pair.IndexOf('=');
                        // Only the value of each form pair is URL-decoded here. The key is used as
                        // it arrives, unlike standard form parsing, which decodes both the name
                        // and the value.
                        if (i > 0) r.Form[pair.Substring(0, i)] = HttpUtility.UrlDecode(pair.Substring(i + 1));
                    }
                r.Seg = ctx.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                Route(r);
            }
            catch (Exception e)
            {
                try { Reply(ctx, 500, e.Message); } catch (Exception) { }
            }
        }

        private void Route(Req r)
        {
            string[] s = r.Seg;
            if (s.Length == 0) { Reply(r.Ctx, 404, ""); return; }
            if (s[0] == "files") { SendFile(r); return; }
            // {location}/resourcethumbnail/{id}: the thumbnail address the client shows, unsigned.
            if (s[0] == "resourcethumbnail") { r.Seg = new[] { "files", s.Last(), "thumbnail" }; SendFile(r); return; }
            if (s[0] == "oauth") { YunToken(r); return; }
            if (s[0] == "api") { YunSearch(r); return; }
            if (s[0] != "resourceservice" || s.Length < 2) { Reply(r.Ctx, 404, ""); return; }
            if (s[1] == "security" && s.Length > 2 && s[2] != "login") { Security(r, s[2]); return; }
            if (!Signed(r)) { Reply(r.Ctx, 401, "bad signature"); return; }
            string view = s[1], id = s.Length > 2 ? s[2] : null;
            switch (view)
            {
                case "security": Login(r); break;
                case "users": Users(r, id); break;
                case "resource":
                    if (id == "count") Reply(r.Ctx, 200, new JObject { ["data"] = Search(r, "properties.").Count }.ToString());
                    else if (id == "metadata") Metadata(r, s.Length > 3 ? s[3] : null);
                    else Resource(r, id);
                    break;
                case "books": Books(r, s.Length > 3 ? s[3] : null); break;
                case "publishers":
                    File.WriteAllText(Store("publishers", id + ".json"), new JObject { ["name"] = r["name"], ["alias"] = r["alias"] }.ToString());
                    Reply(r.Ctx, 201, "");
                    break;
                case "tree": Tree(r); break;
                case "category":
                    // category/{name}/ lists the values; ?enabbr={name} wraps them as the root of one entry.
                    JArray values = Category(id ?? r["enabbr"]);
                    Reply(r.Ctx, 200, new JObject { ["data"] = id != null ? values : new JArray(new JObject { ["root"] = values }) }.ToString());
                    break;
                case "auditresources":
                    JObject meta = Meta(id);
                    if (meta == null) { Reply(r.Ctx, 404, ""); return; }
                    meta["lifecycle"] = meta["lifecycle"] ?? new JObject();
                    meta["lifecycle"]["auditstatus"] = r["status"];
                    SaveMeta(id, meta);
                    Reply(r.Ctx, 200, "");
                    break;
                case "booksresourcecounts":
                    Reply(r.Ctx, 200, new JObject { ["data"] = AllMeta().Count(m => Has(m, "properties.book", new[] { id })) }.ToString());
                    break;
                case "resourceauditlogs": AuditLogs(r, id); break;
                case "useraudits":
                    File.AppendAllText(Store("useraudits.log"), r["data"] + "\n");
                    Reply(r.Ctx, 201, "");
                    break;
                default: Reply(r.Ctx, 404, ""); break;
            }
        }

        #region security
        private void Security(Req r, string what)
        {
            string data = null;
            lock (_lock)
            {
                if (what == "code")
                {
                    data = Guid.NewGuid().ToString("N");
                    _codes.Add(data);
                }
                else if (what == "token" && _codes.Any(c => Md5(_appKey + "&" + _appSecret + "&" + c) == r["token"]))
                {
                    data = Guid.NewGuid().ToString("N");
                    _tokens.Add(data);
                }
            }
            Reply(r.Ctx, 200, new JObject { ["statuscode"] = data == null ? "403" : "200", ["data"] = data ?? "refused" }.ToString());
        }

        private bool Signed(Req r)
        {
            var h = r.Ctx.Request.Headers;
            if (h["APPKEY"] != _appKey || h["Authorization"] == null) return false;
            string path = Regex.Match(r.Ctx.Request.Url.AbsolutePath, @"/([\w-]*/)*").Value;
            lock (_lock)
                return _tokens.Any(t => "Basic " + Md5(string.Format("{0}?accesstoken={1}&nonce={2}", path, t, h["NONCE"])) == h["Authorization"]);
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
        }

        private static string Sign(string text)
        {
            using (var md5 = MD5.Create())
                return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).ToLower();
        }
        #endregion

        #region users
        /// <summary>Replies in the account protocol: {"result":{"error":code,"msg":"","data":...}}.</summary>
        private static void Result(Req r, int error, string data = null)
        {
            Reply(r.Ctx, 200, new JObject { ["result"] = new JObject { ["error"] = error, ["msg"] = "", ["data"] = data } }.ToString());
        }

        private JObject User(string name)
        {
            string path = Store("users", name + ".json");
            return name != null && File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
        }

        private void SaveUser(string name, JObject user)
        {
            File.WriteAllText(Store("users", name + ".json"), user.ToString());
        }

        private void Login(Req r)
        {
            JObject user = User(r["username"]);
            bool nonce;
            lock (_lock) nonce = _codes.Contains(r["nonce"] ?? "");
            if (user == null) Result(r, 130);
            else if (!nonce || (string)user["password"] != r["password"]
                || Sign(string.Format("password={0}&nonce={1}&timestamp={2}", r["password"], r["nonce"], r["timestamp"])) != r["sign"])
                Result(r, 131);
            else
            {
                string token = Guid.NewGuid().ToString("N");
                lock (_lock) _tokens.Add(token);
                Result(r, 0, token);
            }
        }

        private void Users(Req r, string sub)
        {
            string name = r["username"];
            JObject user = User(name);
            if (sub == "exist")
            {
                if (r["email"] != null)
                    Result(r, Directory.GetFiles(Store("users")).Any(f => (string)JObject.Parse(File.ReadAllText(f))["email"] == r["email"]) ? 138 : 139);
                else
                    Result(r, user != null ? 128 : 130);
                return;
            }
            if (sub == "password")
            {
                if (user == null) { Result(r, 130); return; }
                if (r.Method == "POST")
                {
                    if ((string)user["email"] != r["email"]) { Result(r, 139); return; }
                    string fresh = Guid.NewGuid().ToString("N").Substring(0, 8);
                    user["password"] = Sign(fresh);
                    SaveUser(name, user);
                    Result(r, 0, fresh);
                    return;
                }
                if ((string)user["password"] != r["oldpassword"]) { Result(r, 131); return; }
                user["password"] = r["newpassword"];
                SaveUser(name, user);
                Result(r, 0);
                return;
            }
            if (r.Method == "POST")
            {
                if (user != null) { Result(r, 128); return; }
                string email = null;
                try { email = (string)JObject.Parse(r["userinfo"])["email"]; } catch (Exception) { }
                SaveUser(name, new JObject { ["password"] = r["password"], ["userinfo"] = r["userinfo"], ["email"] = email });
                Result(r, 0, name);
                return;
            }
            if (user == null) { Result(r, 130); return; }
            if (r.Method == "PUT")
            {
                user["userinfo"] = r["userinfo"];
                SaveUser(name, user);
                Result(r, 0, name);
                return;
            }
            Result(r, 0, (string)user["userinfo"]);
        }
        #endregion

        #region resources
        private string Store(params string[] parts)
        {
            string path = Path.Combine(new[] { _root }.Concat(parts).ToArray());
            Directory.CreateDirectory(parts[parts.Length - 1].Contains(".") ? Path.GetDirectoryName(path) : path);
            return path;
        }

        private JObject Meta(string id)
        {
            string path = Path.Combine(_root, "res", id ?? "", "meta.json");
            return id != null && File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
        }

        private void SaveMeta(string id, JObject meta)
        {
            File.WriteAllText(Store("res", id, "meta.json"), meta.ToString());
        }

        private List<JObject> AllMeta()
        {
            return Directory.GetDirectories(Store("res")).Select(d => Meta(Path.GetFileName(d))).Where(m => m != null).ToList();
        }

        /// <summary>The stored file of a resource: "file" or "thumbnail" plus the uploaded extension.</summary>
        private string Stored(string id, string kind)
        {
            string dir = Path.Combine(_root, "res", id ?? "");
            return Directory.Exists(dir) ? Directory.GetFiles(dir, kind + "*").FirstOrDefault() : null;
        }

        private void Resource(Req r, string id)
        {
            if (r.Method == "DELETE")
            {
                string dir = Path.Combine(_root, "res", id ?? "");
                if (id == null || !Directory.Exists(dir)) { Reply(r.Ctx, 404, ""); return; }
                Directory.Delete(dir, true);
                Reply(r.Ctx, 200, "");
                return;
            }
            if (r.Method == "POST" || r.Method == "PUT")
            {
                var parts = Multipart(r);
                JObject meta = JObject.Parse(Encoding.UTF8.GetString(parts["file_index"].Item2));
                meta["general"] = meta["general"] ?? new JObject();
                meta["general"]["id"] = id;
                SaveFile(id, "file", parts["file"]);
                byte[] bytes = parts["file"].Item2;
                meta["general"]["md5"] = BitConverter.ToString(MD5.Create().ComputeHash(bytes)).Replace("-", "").ToLower();
                meta["general"]["length"] = bytes.Length;
                meta["general"]["filename"] = Path.GetFileName(parts["file"].Item1.Replace('\\', '/'));
                meta["general"]["extension"] = Path.GetExtension(parts["file"].Item1);
                meta["statistics"] = meta["statistics"] ?? new JObject();
                meta["statistics"]["downloadcount"] = 0;
                SaveMeta(id, meta);
                Reply(r.Ctx, 200, "1");
                return;
            }
            List<JObject> found = Search(r, "properties.");
            int skip = int.Parse(r["skip"] ?? "0"), limit = int.Parse(r["limit"] ?? "0");
            var page = found.Skip(skip).Take(limit > 0 ? limit : found.Count).Select(m => WithUrl(r, m)).ToList();
            var reply = new JObject { ["total"] = page.Count };
            if (r["q"] != null)
                reply["data"] = new JObject { ["response"] = new JArray(page), ["numFound"] = found.Count };
            else
                reply["data"] = new JArray(page);
            Reply(r.Ctx, 200, reply.ToString());
        }

        private void SaveFile(string id, string kind, Tuple<string, byte[]> part)
        {
            string old = Stored(id, kind);
            if (old != null) File.Delete(old);
            File.WriteAllBytes(Store("res", id, kind + Path.GetExtension(part.Item1)), part.Item2);
        }

        private JObject WithUrl(Req r, JObject meta)
        {
            if (r["with_url"] != "True") return meta;
            meta = (JObject)meta.DeepClone();
            string id = (string)meta["general"]["id"];
            meta["file_url"] = FileUrl(id, "file", null);
            meta["thumbnail_url"] = FileUrl(id, "thumbnail", r["thumbsize"]);
            return meta;
        }

        private string FileUrl(string id, string kind, string size)
        {
            string file = Stored(id, kind);
            return file == null ? "" : string.Format("{0}files/{1}/{2}{3}", Prefix, id, size == null ? "" : size + "/", Path.GetFileName(file));
        }

        /// <summary>Filters by the properties.* and general.title parameters (plain names for the cloud search), or by q
        /// (title or description) and filters; sorts by order when given.</summary>
        private List<JObject> Search(Req r, string prefix)
        {
            var terms = new List<Tuple<string, string[]>>();
            foreach (string key in new[] { "type", "book", "grade", "subject", "publisher", "volumn", "unit" })
                if (r[prefix + key] != null) terms.Add(Tuple.Create("properties." + key, r[prefix + key].Split(',')));
            string title = r[prefix == "" ? "title" : "general.title"], q = r["q"];
            foreach (Match m in Regex.Matches(r["filters"] ?? "", @"\+([\w.]+):\(([^)]*)\)"))
                terms.Add(Tuple.Create(m.Groups[1].Value, Regex.Split(m.Groups[2].Value, " OR ")));
            List<JObject> found = AllMeta().Where(m => terms.All(t => t.Item1 == "general.title" ? Contains(m, t.Item1, t.Item2[0]) : Has(m, t.Item1, t.Item2))
                && (title == null || Contains(m, "general.title", title))
                && (q == null || Contains(m, "general.title", q) || Contains(m, "general.description", q))).ToList();
            // order is one {field: 1 | -1} pair (1 ascending); the field is looked up under general, then statistics.
            JProperty order = r["order"] == null ? null : JObject.Parse(r["order"]).Properties().FirstOrDefault();
            if (order == null) return found;
            Func<JObject, JValue> sortKey = m => (JValue)(m.SelectToken("general." + order.Name) ?? m.SelectToken("statistics." + order.Name) ?? JValue.CreateNull());
            return ((int)order.Value == 1 ? found.OrderBy(sortKey) : found.OrderByDescending(sortKey)).ToList();
        }

        private static bool Contains(JObject m, string path, string text)
        {
            string value = (string)m.SelectToken(path);
            return value != null && value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>True when the value (or any array item) at path equals one of values; numbers compare by value ("0303" = 303).</summary>
        private static bool Has(JObject m, string path, string[] values)
        {
            JToken token = m.SelectToken(path);
            IEnumerable<JToken> items = token is JArray ? (IEnumerable<JToken>)token : new[] { token };
            int a, b;
            return items.Where(t => t != null).Any(t => values.Any(v => v == t.ToString() || int.TryParse(v, out a) && int.TryParse(t.ToString(), out b) && a == b));
        }

        private void Metadata(Req r, string id)
        {
            JObject meta = Meta(id);
            if (meta == null) { Reply(r.Ctx, 404, ""); return; }
            string getType = r["get_type"];
            if (getType == "file" || getType == "thumbnail")
            {
                string url = FileUrl(id, getType, r["size"]);
                Reply(r.Ctx, url == "" ? 404 : 200, new JObject { ["data"] = url }.ToString());
            }
            else if (r.Method == "POST")
            {
                var parts = Multipart(r);
                SaveFile(id, "thumbnail", parts["file"]);
                meta["thumbnail"] = new JObject { ["size"] = Encoding.UTF8.GetString(parts["size"].Item2) };
                SaveMeta(id, meta);
                Reply(r.Ctx, 200, "1");
            }
            else if (r.Method == "PUT")
            {
                // The update is a lower-cased resource index; its descriptive fields land in general/properties.
                JObject update = JObject.Parse(r["filemeta"].Replace("%2b", "+"));
                foreach (var field in new[] { "title", "description", "author:creator", "keywords" })
                    if (update[field.Split(':')[0]] != null) meta["general"][field.Split(':').Last()] = update[field.Split(':')[0]];
                if (!string.IsNullOrEmpty((string)update["bookcode"])) meta["properties"]["book"] = new JArray(update["bookcode"]);
                meta["index"] = update;
                SaveMeta(id, meta);
                Result(r, 0, id);
            }
            else
            {
                // The index names the file's md5 at the top level, where the client reads it.
                if (getType == "index") meta["md5"] = meta["general"]["md5"];
                Reply(r.Ctx, 200, new JObject { ["total"] = 1, ["data"] = new JArray(meta) }.ToString());
            }
        }

        private void SendFile(Req r)
        {
            string id = r.Seg.Length > 2 ? r.Seg[1] : null;
            string file = id == null ? null : Stored(id, r.Seg[r.Seg.Length - 1].StartsWith("thumbnail") ? "thumbnail" : "file");
            if (file == null) { Reply(r.Ctx, 404, ""); return; }
            byte[] bytes = File.ReadAllBytes(file);
            var res = r.Ctx.Response;
            long from = 0;
            // Only the start of a "bytes=N-" range is read. An end, as in "bytes=N-M", is ignored
            // and the rest of the file from N is sent. A suffix range ("bytes=-N") does not match,
            // so the whole file is sent with status 200. A start at or past the file length gives
            // a 206 with an empty body, where HTTP answers 416.
            Match range = Regex.Match(r.Ctx.Request.Headers["Range"] ?? "", @"bytes=(\d+)-");
            if (range.Success)
            {
                from = Math.Min(long.Parse(range.Groups[1].Value), bytes.Length);
                res.StatusCode = 206;
                res.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, bytes.Length - 1, bytes.Length));
            }
            else if (r.Seg[r.Seg.Length - 1].StartsWith("file"))
            {
                JObject meta = Meta(id);
                meta["statistics"]["downloadcount"] = (int)meta["statistics"]["downloadcount"] + 1;
                SaveMeta(id, meta);
            }
            res.AddHeader("Accept-Ranges", "bytes");
            res.ContentLength64 = bytes.Length - from;
            try
            {
                for (long at = from; at < bytes.Length; at += 4096)
                {
                    res.OutputStream.Write(bytes, (int)at, (int)Math.Min(4096, bytes.Length - at));
                    if (BytesPerSecond > 0) Thread.Sleep(4096 * 1000 / BytesPerSecond);
                }
                res.Close();
            }
            catch (Exception) { res.Abort(); }
        }

        /// <summary>Form parts by name: (filename, bytes). Parts are split on CRLF--boundary.</summary>
        private static Dictionary<string, Tuple<string, byte[]>> Multipart(Req r)
        {
            var parts = new Dictionary<string, Tuple<string, byte[]>>();
            // The boundary is everything after "boundary=" as it stands. A quoted boundary, which
            // the multipart format allows, keeps its quotes, and any parameter after it stays
            // attached. Both cases make the mark fail to match the body.
            string boundary = Regex.Match(r.Ctx.Request.ContentType ?? "", "boundary=(.+)").Groups[1].Value;
            byte[] body = r.Body, mark = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            var starts = new List<int>();
            for (int i = 0; i + mark.Length <= body.Length; i++)
                if (body[i] == mark[0] && mark.Select((b, k) => body[i + k] == b).All(x => x))
                    starts.Add(i);
            for (int n = 0; n + 1 < starts.Count; n++)
            {
                int begin = starts[n] + mark.Length + 2, end = starts[n + 1];
                string text = Encoding.UTF8.GetString(body, begin, end - begin);
                int split = text.IndexOf("\r\n\r\n");
                if (split < 0) continue;
                string head = text.Substring(0, split);
                int headBytes = Encoding.UTF8.GetByteCount(head) + 4;
                byte[] content = new byte[end - begin - headBytes];
                Array.Copy(body, begin + headBytes, content, 0, content.Length);
                parts[Regex.Match(head, "name=\"([^\"]*)\"").Groups[1].Value] =
                    Tuple.Create(Regex.Match(head, "filename=\"([^\"]*)\"").Groups[1].Value, content);
            }
            return parts;
        }
        #endregion

        #region books, tree, categories, audit logs
        private void Books(Req r, string code)
        {
            string dir = Store("books");
            if (r.Method == "POST")
            {
                File.WriteAllText(Path.Combine(dir, code + ".json"), r["indexinfo"]);
                Reply(r.Ctx, 201, "");
                return;
            }
            if (r.Method == "DELETE")
            {
                string path = Path.Combine(dir, code + ".json");
                if (!File.Exists(path)) { Reply(r.Ctx, 404, ""); return; }
                File.Delete(path);
                Reply(r.Ctx, 200, "");
                return;
            }
            if (r["bookcode"] != null)
            {
                string path = Path.Combine(dir, r["bookcode"] + ".json");
                if (!File.Exists(path)) { Reply(r.Ctx, 404, ""); return; }
                JToken units = JObject.Parse(File.ReadAllText(path)).GetValue("Units", StringComparison.OrdinalIgnoreCase);
                Reply(r.Ctx, 200, new JObject { ["data"] = units ?? new JArray() }.ToString());
                return;
            }
            string[] ids = r["bookids"] == null ? null : JArray.Parse(r["bookids"]).Select(t => (string)t).ToArray();
            var list = new JArray();
            foreach (string file in Directory.GetFiles(dir, "*.json"))
            {
                string bookCode = Path.GetFileNameWithoutExtension(file);
                if (ids == null || ids.Contains(bookCode))
                    list.Add(new JObject { ["code"] = bookCode, ["indexInfo"] = File.ReadAllText(file) });
            }
            Reply(r.Ctx, 200, list.ToString());
        }

        private void Tree(Req r)
        {
            string path = Store("tree.json");
            if (r.Method == "POST")
            {
                var parts = Multipart(r);
                File.WriteAllBytes(path, parts["file"].Item2);
                File.WriteAllText(Store("treemeta.json"), r["filemeta"] ?? "");
                Reply(r.Ctx, 200, "1");
                return;
            }
            // A PUT changes the tree's meta and answers with the tree, as a GET does.
            if (r.Method == "PUT") File.WriteAllText(Store("treemeta.json"), r["filemeta"] ?? "");
            // A store with no tree uploaded yet holds an empty one.
            var root = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject { ["nodes"] = new JArray() };
            Reply(r.Ctx, 200, new JObject { ["data"] = new JArray(new JObject { ["root"] = root }) }.ToString());
        }

        /// <summary>The {code,name} values at the tree level of a category (grade, subject, volumn, publisher, book).</summary>
        private JArray Category(string name)
        {
            int level = Array.IndexOf(new[] { "grade", "subject", "volumn", "publisher", "book" }, name) + 1;
            string path = Store("tree.json");
            var found = new JArray();
            if (level == 0 || !File.Exists(path)) return found;
            IEnumerable<JToken> nodes = new[] { JObject.Parse(File.ReadAllText(path)) };
            for (int i = 0; i < level; i++)
                nodes = nodes.SelectMany(n => n["nodes"] ?? new JArray());
            foreach (JToken value in nodes.Select(n => n["categoryvalue"]).Where(v => v is JObject))
                if (!found.Any(f => (string)f["code"] == (string)value["code"]))
                    found.Add(new JObject { ["code"] = value["code"], ["name"] = value["name"] });
            return found;
        }

        private void AuditLogs(Req r, string id)
        {
            if (r.Method == "POST")
            {
                string data = r["auditdata"], resourceId = "";
                try { resourceId = (string)JObject.Parse(data)["resourceid"] ?? ""; } catch (Exception) { }
                File.AppendAllText(Store("auditlogs", resourceId + ".log"), data + "\n");
                Reply(r.Ctx, 201, "");
                return;
            }
            string path = Store("auditlogs", id + ".log");
            if (!File.Exists(path)) { Reply(r.Ctx, 404, ""); return; }
            var logs = new JArray(File.ReadAllLines(path).Select(l => JToken.Parse(l)));
            Reply(r.Ctx, 200, new JObject { ["data"] = logs }.ToString());
        }
        #endregion

        #region cloud search
        private void YunToken(Req r)
        {
            // The client_secret is never read, so any client_id gets a token. The reply holds only
            // access_token, while an OAuth 2.0 token response also carries token_type. A refused
            // request gets an empty 400 body instead of the standard JSON "error" field.
            if (r["grant_type"] != "client_credentials" || string.IsNullOrEmpty(r["client_id"])) { Reply(r.Ctx, 400, ""); return; }
            string token = Guid.NewGuid().ToString("N");
            lock (_lock) _yunTokens.Add(token);
            Reply(r.Ctx, 200, new JObject { ["access_token"] = token }.ToString());
        }

        private void YunSearch(Req r)
        {
            bool known;
            lock (_lock) known = _yunTokens.Contains(r["access_token"] ?? "");
            if (!known || r["method"] != "res.resource.batch.list") { Reply(r.Ctx, 403, ""); return; }
            List<JObject> found = Search(r, "");
            var items = new JArray(found.Skip(int.Parse(r["skip"] ?? "0")).Take(int.Parse(r["limit"] ?? "0") > 0 ? int.Parse(r["limit"]) : found.Count).Select(m =>
            {
                string id = (string)m["general"]["id"];
                var item = new JObject { ["fileurl"] = FileUrl(id, "file", null), ["thumburl"] = FileUrl(id, "thumbnail", r["thumbsize"]), ["previewurl"] = "", ["id"] = id };
                foreach (string key in new[] { "title", "description", "creator", "source", "extension" })
                    item[key] = (string)m["general"][key] ?? "";
                item["length"] = m["general"]["length"];
                item["lastmodify"] = (string)m.SelectToken("date.lastmodified") ?? "";
                var props = new JObject();
                foreach (string key in new[] { "unit", "volumn", "subject", "book", "grade", "type", "publisher" })
                    props[key] = m.SelectToken("properties." + key) ?? new JArray();
                item["properties"] = props;
                return item;
            }));
            Reply(r.Ctx, 200, new JObject { ["total"] = 1, ["data"] = new JArray(new JObject { ["total"] = items.Count, ["data"] = items }) }.ToString());
        }
        #endregion

        private static void Reply(HttpListenerContext ctx, int status, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
