// Stand-in for the song server whose sing-along page the song card (037) shows in its frame; this is a stand-in, not
// that server. It listens on 127.0.0.1 and answers the card's request (?grade=&uuid=&bookver=) with a page for the
// grade and book version asked. Run: SongServer [port] (default 8070).
using System;
using System.Net;
using System.Text;
using System.Web;

namespace SongServer
{
    public static class SongStandIn
    {
        public static void Main(string[] args)
        {
            string prefix = string.Format("http://127.0.0.1:{0}/", args.Length > 0 ? int.Parse(args[0]) : 8070);
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("song stand-in on {0}", prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                var query = HttpUtility.ParseQueryString(context.Request.Url.Query);
                string page = string.Format("<html><head><meta charset=\"utf-8\"><title>唱歌</title></head><body><h1>唱歌：{0} {1}</h1><p>{2}</p></body></html>",
                    HttpUtility.HtmlEncode(query["bookver"]), HttpUtility.HtmlEncode(query["grade"]), HttpUtility.HtmlEncode(query["uuid"]));
                byte[] data = Encoding.UTF8.GetBytes(page);
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }
    }
}
