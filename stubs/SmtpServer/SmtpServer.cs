// Stand-in for the outside SMTP server that UpgradeTool (016) mails its report to; this is a
// stand-in, not a mail server. It listens on 127.0.0.1, accepts every message and keeps each one
// as a .eml file in a folder. Run: SmtpServer [port] [folder] (defaults 25 and ./mail).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpServer
{
    public class SmtpStandIn : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly string _folder;

        /// <summary>Port 0 takes a free port; Port tells which.</summary>
        public SmtpStandIn(int port, string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            // Listens on loopback only, so unlike a real mail server it takes no connections from
            // other machines.
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                using (client)
                {
                    Talk(client.GetStream());
                }
            }
        }

        private void Talk(NetworkStream stream)
        {
            var reader = new StreamReader(stream, Encoding.UTF8);
            var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 127.0.0.1 SMTP stand-in");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string command = line.Length < 4 ? line : line.Substring(0, 4).ToUpperInvariant();
                if (command == "DATA")
                {
                    writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                    var message = new StringBuilder();
                    while ((line = reader.ReadLine()) != null && line != ".")
                    {
                        message.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                    }
                    File.WriteAllText(Path.Combine(_folder, DateTime.Now.Ticks + ".eml"), message.ToString());
                    writer.WriteLine("250 OK: kept");
                }
                else if (command == "QUIT")
                {
                    writer.WriteLine("221 Bye");
                    return;
                }
                else
                {
                    // Every other command gets 250, including unknown commands and MAIL FROM and
                    // RCPT TO, whose addresses are not kept. A real SMTP server rejects unknown
                    // commands with a 5xx reply and enforces the command order.
                    writer.WriteLine("250 OK");
                }
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 25;
            string folder = args.Length > 1 ? args[1] : "mail";
            using (var server = new SmtpStandIn(port, folder))
            {
                Console.WriteLine("SMTP stand-in on 127.0.0.1:{0}, keeping mail in {1}", server.Port, Path.GetFullPath(folder));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
