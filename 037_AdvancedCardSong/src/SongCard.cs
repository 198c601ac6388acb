namespace AdvancedCard.Song
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Management;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Navigation;
    using MelroFen.Common;
    using Model;
    using mshtml;
    using System.Xml.Linq;
    using System.Xml;

    /// <summary>
    /// 唱歌打分卡片。<br />
    /// </summary>
    public partial class SongCard : UserControl, IResourceControl, IDisposable
    {
        /// <summary>
        /// The base source.
        /// </summary>
        private const string BASE_SOURCE = @"http://bbt.ihou.com/BBT";

        /// <summary>
        /// The event.
        /// </summary>
        private EventHandler<UserTrackArgs> userTraking;

        /// <summary>
        /// The event.
        /// </summary>
        private MessageNotifyHandler messageNofiying;

        /// <summary>
        /// The cpu info.
        /// </summary>
        private string cpuInfo = string.Empty;

        /// <summary>
        /// The hd info.
        /// </summary>
        private string HDInfo = string.Empty;

        /// <summary>
        /// The macinfo.
        /// </summary>
        private string MACInfo = string.Empty;

        /// <summary>
        /// The turned uuid info.
        /// </summary>
        private string turnedUuidInfo = String.Empty;

        /// <summary>
        /// The turned book ver.
        /// </summary>
        private string turnedBookVer = String.Empty;

        /// <summary>
        /// The web browser.
        /// </summary>
        private WebBrowser webBrowser;

        /// <summary>
        /// Initializes a new instance of the <see cref="SongCard"/> class.
        /// </summary>
        public SongCard()
        {
            this.InitializeComponent();
            this.myFrame.Navigated += new NavigatedEventHandler(this.MyFrameNavigated);
            this.myFrame.NavigationFailed += this.MyFrameNavigationFailed;
            Thread thread = null;
            try
            {
                this.GradeInfo = "1A";
                this.BookVer = "人教版";
                // The network check runs a ping process and blocks until it ends, so it runs on a
                // separate thread to keep the UI thread free.
                thread = new Thread(this.InitProperty);
                thread.Start();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("SongCard 异常,Error[{0}]." + ex.Message);
                if (thread != null)
                {
                    thread.Abort();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SongCard"/> class.
        /// </summary>
        /// <param name="gradeInfo">
        /// The grade info.
        /// </param>
        /// <param name="bookver">
        /// The bookver.
        /// </param>
        /// <param name="source">
        /// The source.
        /// </param>
        public SongCard(string gradeInfo, string bookver, string source)
        {
            this.InitializeComponent();
            Thread thread = null;
            try
            {
                // Both navigation handlers are attached before the worker thread starts, so the
                // first navigation it triggers is already observed.
                this.myFrame.Navigated += new NavigatedEventHandler(this.MyFrameNavigated);
                this.myFrame.NavigationFailed += this.MyFrameNavigationFailed;
                this.GradeInfo = gradeInfo;
                this.BookVer = bookver;
                // Only an empty string falls back to BASE_SOURCE. A null source is kept as null.
                this.IhouSource = source == "" ? BASE_SOURCE : source;
                thread = new Thread(this.InitProperty);
                thread.Start();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("SongCard 异常,Error[{0}]." + ex.Message);
                if (thread != null)
                {
                    thread.Abort();
                }
            }
        }

        /// <summary>
        /// The event. <br />
        /// </summary>
        public event EventHandler<UserTrackArgs> UserTraking
        {
            // Lock-free subscribe. If another thread replaced the delegate between the read and
            // the CompareExchange, the swap fails and the loop retries with the newer value.
            add
            {
                EventHandler<UserTrackArgs> handler2;
                EventHandler<UserTrackArgs> eve = this.userTraking;
                do
                {
                    handler2 = eve;
                    EventHandler<UserTrackArgs> handler3 = (EventHandler<UserTrackArgs>)Delegate.Combine(handler2, value);
                    eve = Interlocked.CompareExchange<EventHandler<UserTrackArgs>>(ref this.userTraking, handler3, handler2);
                }
                while (eve != handler2);
            }

            // Lock-free unsubscribe, using the same retry rule as add.
            remove
            {
                EventHandler<UserTrackArgs> handler2;
                EventHandler<UserTrackArgs> eve = this.userTraking;
                do
                {
                    handler2 = eve;
                    EventHandler<UserTrackArgs> handler3 = (EventHandler<UserTrackArgs>)Delegate.Remove(handler2, value);
                    eve = Interlocked.CompareExchange<EventHandler<UserTrackArgs>>(ref this.userTraking, handler3, handler2);
                }
                while (eve != handler2);
            }
        }

        /// <summary>
        /// The dispose.<br />
        /// </summary>
        public void Dispose()
        {
            if (this.webBrowser != null)
            {
                try
                {
                    // Replaces the current page with an empty document so the loaded page is
                    // unloaded before the card goes away.
                    this.webBrowser.NavigateToString("<html><head><title></title></head><body></body></html>");
                }
                catch (Exception e)
                {
                    Logger.Log.Error("SongCard异常 Dispose,Error[{0}].", e.Message);
                    if (this.myFrame != null && this.myFrame.Content != null)
                    {
                        this.webBrowser = null;
                    }
                }
            }
        }

        /// <summary>
        /// The serialize. <br />
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string Serialize()
        {
            return string.Empty;
        }

        /// <summary>
        /// The save.<br />
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string Save(string path)
        {
            try
            {
                // Each call uses a new Guid, so every save creates its own folder. Earlier saves
                // are never overwritten.
                string id = Guid.NewGuid().ToString();
                // SourceUri must be set by this point. If it is null, OriginalString throws here
                // and Save returns an empty string without writing anything.
                this.CreateSongCardXml(id, path, this.SourceUri.OriginalString);
                return id;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("SongCard::Save, Exception:", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the inner width. <br />
        /// </summary>
        public double InnerWidth
        {
            // Fixed layout size of 930 x 600. Both setters ignore the value.
            get { return 930; }
            set { }
        }

        /// <summary>
        /// Gets or sets the inner height. <br />
        /// </summary>
        public double InnerHeight
        {
            get { return 600; }
            set { }
        }

        /// <summary>
        /// Gets or sets the save id. <br />
        /// </summary>
        public string SaveID { get; set; }

        /// <summary>
        /// The do preview key down handler. <br />
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        public void DoPreviewKeyDownHandler(System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// The on message received. <br />
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The System.Object.
        /// </returns>
        public object OnMessageReceived(object sender, string key, object value)
        {
            // Every message is acknowledged with 1, whatever the key.
            return 1;
        }

        /// <summary>
        /// The event.<br />
        /// </summary>
        public event MessageNotifyHandler MessageNofiying
        {
            add
            {
                MessageNotifyHandler handler2;
                MessageNotifyHandler mes = this.messageNofiying;
                do
                {
                    handler2 = mes;
                    MessageNotifyHandler handler3 = (MessageNotifyHandler)Delegate.Combine(handler2, value);
                    mes = Interlocked.CompareExchange<MessageNotifyHandler>(ref this.messageNofiying, handler3, handler2);
                }
                while (mes != handler2);
            }

            remove
            {
                MessageNotifyHandler handler2;
                MessageNotifyHandler mes = this.messageNofiying;
                do
                {
                    handler2 = mes;
                    MessageNotifyHandler handler3 = (MessageNotifyHandler)Delegate.Remove(handler2, value);
                    mes = Interlocked.CompareExchange<MessageNotifyHandler>(ref this.messageNofiying, handler3, handler2);
                }
                while (mes != handler2);
            }
        }

        /// <summary>
        /// Creates the song card XML.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="savePath">
        /// The save path.
        /// </param>
        /// <param name="sourceUri">
        /// The source Uri.
        /// </param>
        private void CreateSongCardXml(string id, string savePath, string sourceUri)
        {
            try
            {
                // The layout is <savePath>\<id>\<id>.xml, so the folder and the file share the
                // same id.
                savePath = Path.Combine(savePath, id);
                string songCardXml = Path.Combine(savePath, id + ".xml");
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }

                var xdoc = new XDocument();
                // The document is
                // <SongCard><EvalId>id</EvalId><sourceUri>uri</sourceUri></SongCard>. LoadFromXml
                // looks up the same case-sensitive "sourceUri" tag.
                XElement songCard = new XElement("SongCard");
                xdoc.Add(songCard);

                XElement evalIdEl = new XElement("EvalId", id);

                XElement sourceUriEl = new XElement("sourceUri", sourceUri);

                songCard.Add(evalIdEl, sourceUriEl);

                xdoc.Save(songCardXml);
            }
            catch (Exception ex)
            {
                // Write failures are logged and passed on, so Save returns an empty string.
                LogUtil.Log.Error("SongCard::CreateSongCardXml, Exception:", ex);
                throw;
            }
        }

        /// <summary>
        /// Loads song card from XML.
        /// </summary>
        /// <param name="songCardXml">
        /// The song card XML.
        /// </param>
        public void LoadFromXml(string songCardXml)
        {
            // A missing file is thrown to the caller before the try block, so it is not swallowed
            // like other load errors.
            if (!File.Exists(songCardXml))
            {
                throw new FileNotFoundException("唱歌打分卡片描述文件不存在", songCardXml);
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities in the file are not fetched.
                doc.XmlResolver = null;
                doc.Load(songCardXml);

                XmlNodeList sourceNodeList = doc.GetElementsByTagName("sourceUri");
                // Only the first sourceUri element is used. If there is none, indexing gives null,
                // and the exception that follows is caught and logged below.
                string sourceUri = sourceNodeList[0].InnerText;

                this.SetSourceUriInfoByUri(sourceUri);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("SongCard::LoadSongCardFromXml, Exception:", ex);
            }
        }

        /// <summary>
        /// Gets or sets the ihou source.<br />
        /// </summary>
        public string IhouSource { get; set; }

        /// <summary>
        /// Gets or sets the grade info.<br />
        /// </summary>
        public string GradeInfo { get; set; }

        /// <summary>
        /// Gets or sets the uuid info.<br />
        /// </summary>
        public string UuidInfo { get; set; }

        /// <summary>
        /// Gets or sets the book ver.<br />
        /// </summary>
        public string BookVer { get; set; }

        /// <summary>
        /// Gets or sets the source URI.<br />
        /// </summary>
        public Uri SourceUri { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is net working.<br />
        /// </summary>
        private bool IsNetWorking { get; set; }

        /// <summary>
        /// 界面缩放值
        /// </summary>
        private double PageZoomValue
        {
            get
            {
                // The host reports zoom as a percentage. With no subscriber, or a reply of 0, this
                // falls back to 100.
                double pageZoomValue = 100;
                if (this.messageNofiying != null)
                {
                    object result = this.messageNofiying(this, Model.MessageKeyType.GetPageZoomValue.ToString(), 0);
                    // The reply must be a number. If it cannot be parsed, the exception reaches
                    // the caller, which catches it in BrowserFocusInStandardEvent.
                    pageZoomValue = double.Parse(result.ToString());
                }
                if (pageZoomValue == 0)
                {
                    pageZoomValue = 100;
                }
                return pageZoomValue;
            }
        }

        /// <summary>
        /// MyFrame navigation failed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void MyFrameNavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            try
            {
                // Marking the failure as handled stops WPF from raising it as an unhandled
                // exception. The local error page is shown instead.
                e.Handled = true;
                this.CreateErrorUri();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("SongCard::NavigationFailed,Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// MyFrame Navigated.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void MyFrameNavigated(object sender, NavigationEventArgs e)
        {
            try
            {
                // Only HTTP responses are status-checked. File and other non-HTTP navigations have
                // no HttpWebResponse and pass through.
                var webResponse = e.WebResponse as HttpWebResponse;
                if (webResponse != null)
                {
                    var statusCode = webResponse.StatusCode;
                    if (statusCode != HttpStatusCode.OK)
                    {
                        this.CreateErrorUri();
                    }
                }

                this.webBrowser = this.myFrame.Content as WebBrowser;
                if (this.webBrowser != null)
                {
                    this.webBrowser.LoadCompleted += this.WbLoadCompleted;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("SongCard::Navigated,Exception:{0}" + ex.Message);
            }
        }

        /// <summary>
        /// The wb load completed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void WbLoadCompleted(object sender, NavigationEventArgs e)
        {
            if (this.webBrowser.Document != null)
            {
                var document = this.webBrowser.Document as HTMLDocument;
                if (document != null)
                {
                    // Hides the page's scrollbars and border so it fits the fixed card area.
                    document.documentElement.style.overflow = "hidden";
                    document.documentElement.style.border = "none";

                    // MSHTML calls the handler through its default dispatch member (DispId 0), so
                    // DHTMLEventHandler must stay ComVisible.
                    DHTMLEventHandler eventHander = new DHTMLEventHandler(document);
                    eventHander.Handler = new DHTMLEvent(this.BrowserFocusInStandardEvent);
                    DispHTMLDocument doc = document;
                    doc.onfocusin = eventHander;
                }
            }
        }

        /// <summary>
        /// The browser focus in standard event.
        /// </summary>
        /// <param name="objEvent">
        /// The objEvent.
        /// </param>
        private void BrowserFocusInStandardEvent(IHTMLEventObj objEvent)
        {
            try
            {
                // This reaches messageNofiying only when PageZoomValue is above 100. That can only happen
                // after a subscriber replied, so messageNofiying is not null here.
                if (this.PageZoomValue > 100)
                {
                    // While the page has focus, any zoom above 100 is reset to 100. Lower zoom
                    // values are left unchanged.
                    this.messageNofiying(this, Model.MessageKeyType.SetPageZoomValue.ToString(), 100);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("SongCard::Browser_FocusInStandardEvent Error[{0}]" + ex.Message);
            }

            // Setting returnValue to false cancels the page's default handling of the focusin
            // event.
            objEvent.returnValue = false;
        }

        /// <summary>
        /// Inits the song.
        /// </summary>
        private void InitProperty()
        {
            // Runs on the worker thread. Both branches below only post their frame updates to the
            // dispatcher, so no UI object is touched from this thread.
            this.CheckIsNetWorking();
            if (this.IsNetWorking)
            {
                this.CreateSuccessUri();
            }
            else
            {
                this.CreateErrorUri();
            }
        }

        /// <summary>
        /// Creates the success URI.
        /// </summary>
        private void CreateSuccessUri()
        {
            try
            {
                this.MACInfo = this.GetMACInfo();
                this.turnedUuidInfo = "YOUR_UUID";
                this.turnedBookVer = this.BookVer;
                // myFrame belongs to the UI thread, so the URI is built and assigned through the
                // dispatcher.
                this.Dispatcher.BeginInvoke(
                    new Action(
                        () =>
                        {
                            this.SourceUri =
                                new Uri(
                                    string.Format(
                                        (string.IsNullOrEmpty(this.IhouSource) ? BASE_SOURCE : this.IhouSource) + "?grade={0}&uuid={1}&bookver={2}",
                                        this.GradeInfo,
                                        this.turnedUuidInfo,
                                        this.turnedBookVer));
                            this.myFrame.Source = this.SourceUri;
                        }),
                    new object[0]);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("SongCard::CreateSuccessUri,Exception:{0}" + ex.Message);
            }
        }

        /// <summary>
        /// Creates the error URI.
        /// </summary>
        private void CreateErrorUri()
        {
            try
            {
                string rootPath = Path.Combine(DirectoryStructure.BinPath, "misc");
                // The local error page is <BinPath>\misc\errpage\error.html.
                string errorHtml = Path.Combine(rootPath, "errpage\\error.html");
                this.Dispatcher.BeginInvoke(
                    new Action(
                        () =>
                        {
                            this.SourceUri = new Uri(errorHtml);
                            this.myFrame.Source = this.SourceUri;
                        }),
                    new object[0]);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("SongCard::CreateErrorUri,Exception:{0}" + ex.Message);
            }
        }

        /// <summary>
        /// Checks the is net working.
        /// </summary>
        private void CheckIsNetWorking()
        {
            try
            {
                // Any failure to run the ping counts as offline.
                this.IsNetWorking = this.CmdPing("baidu.com");
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("SongCard::CheckIsNetWorking,Exception:{0}" + ex.Message);
                this.IsNetWorking = false;
            }
        }

        /// <summary>
        /// The cmd ping.
        /// </summary>
        /// <param name="strHost">
        /// The str host.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool CmdPing(string strHost)
        {
            bool isConnect = false;
            string pHost = strHost;
            // Empty or malformed host names return false without starting a process.
            if (Uri.CheckHostName(pHost) == UriHostNameType.Unknown)
            {
                return false;
            }

            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.Arguments = "ping   " + pHost + "   -n   1";

            p.Start();

            p.StandardInput.AutoFlush = true;
            string command = "ping   " + pHost + "   -n   1";
            // The ping command is written to the shell's input, and "exit" follows it. ReadToEnd
            // below returns only once the shell exits, so without "exit" this call would block.
            p.StandardInput.WriteLine(command);
            p.StandardInput.WriteLine("exit");

            string strRst = p.StandardOutput.ReadToEnd();
            // Connectivity is judged from the ping text. Output in English or Chinese showing 0%
            // loss counts as connected, and any other output counts as not connected.
            if (strRst.IndexOf("(0% loss)") != -1 || strRst.IndexOf("0% 丢失") != -1)
            {
                isConnect = true; //正常！
            }
            else if (strRst.IndexOf("Destination   host   unreachable.") != -1)
            {
                isConnect = false; //无法访问目标主机。
            }
            else if (strRst.IndexOf("Request   timed   out.") != -1)
            {
                isConnect = false; //超时
            }
            else if (strRst.IndexOf("Unknown   host") != -1)
            {
                isConnect = false; //无法解析主机
            }
            else
            {
                isConnect = false;
            }

            // The process has already exited once ReadToEnd returned, so Close only releases its
            // resources.
            p.Close();
            return isConnect;
        }

        /// <summary>
        /// Gets an turned book ver.
        /// </summary>
        /// <param name="bookver">
        /// The bookver.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetTurnedBookVer(string bookver)
        {
            return HttpUtility.UrlEncode(bookver, Encoding.UTF8);
        }

        /// <summary>
        /// set SourceUri Info By Grade
        /// </summary>
        /// <param name="gradeInfo">
        /// gradeInfo
        /// </param>
        /// <param name="bookver">
        /// bookver
        /// </param>
        public void SetSourceUriInfoByGrade(string gradeInfo, string bookver)
        {
            // Each call starts its own worker thread. If calls overlap, the last dispatcher post
            // decides which page is shown.
            Thread thread = null;
            this.GradeInfo = gradeInfo;
            this.BookVer = bookver;
            thread = new Thread(this.InitProperty);
            thread.Start();
        }

        /// <summary>
        /// This runs on the caller's thread and sets myFrame directly, so it must be called on the
        /// UI thread. A malformed string throws UriFormatException.
        /// </summary>
        public void SetSourceUriInfoByUri(string uri)
        {
            this.SourceUri = new Uri(uri);
            this.myFrame.Source = this.SourceUri;
        }

        /// <summary>
        /// Stops the sing.
        /// </summary>
        public void StopSing()
        {
            // Clearing the source unloads the current page.
            this.myFrame.Source = null;
        }

        /// <summary>
        /// Starts the sing.
        /// </summary>
        public void StartSing()
        {
            try
            {
                // Frame.Source is cleared first so that assigning the same URI again still reloads
                // the page. Setting an unchanged value would not navigate.
                if (this.myFrame != null && this.myFrame.Source != null)
                {
                    this.myFrame.Source = null;
                }

                if (this.myFrame != null)
                {
                    this.myFrame.Source = this.SourceUri;
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("SongCard StartSing 异常,Error[{0}].", e.Message);
            }
        }

        /// <summary>
        /// Gets an turned uuid info.
        /// </summary>
        /// <param name="computerInfo">
        /// The computer info.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetTurnedUuidInfo(string computerInfo)
        {
            string backstr = string.Empty;
            for (int i = 0; i < computerInfo.Length; i++)
            {
                string temp = computerInfo.Substring(i, 1);

                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                int asciicode = asciiEncoding.GetBytes(temp)[0];

                if (asciicode >= 48 && asciicode <= 57)
                {
                    int outTemp = Convert.ToInt32(Math.Sqrt(Convert.ToInt32(temp) ^ 3));
                    backstr += outTemp.ToString();
                }

                if ((asciicode >= 65 && asciicode <= 90) || (asciicode >= 97 && asciicode <= 122))
                {
                    temp = temp.ToUpper();
                    int outTemp = asciiEncoding.GetBytes(temp)[0] - 77;
                    outTemp = outTemp ^ (2 + outTemp);
                    backstr += outTemp.ToString();
                }
            }

            return backstr;
        }

        /// <summary>
        /// Gets the cpu info.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetCpuInfo()
        {
            string cpuInfo = string.Empty;
            ManagementClass mc = new ManagementClass("Win32_Processor");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
            }
            return cpuInfo;
        }

        /// <summary>
        /// Gets the HD info.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetHDInfo()
        {
            string HDInfo = string.Empty;
            ManagementClass mc = new ManagementClass("Win32_DiskDrive");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                HDInfo = mo.Properties["Model"].Value.ToString();
            }
            return HDInfo;
        }

        /// <summary>
        /// Gets the MAC info.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetMACInfo()
        {
            // If several adapters have IP enabled, the last one enumerated wins. The result is
            // empty if none are enabled.
            string uuid = string.Empty;
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                if ((bool)mo["IPEnabled"] == true)
                {
                    uuid = mo["MacAddress"].ToString();
                }
                // Each WMI object is disposed as soon as it has been read.
                mo.Dispose();
            }
            return uuid;
        }
    }

    /// <summary>
    /// Must stay visible to COM, because MSHTML calls it as the document's onfocusin handler.
    /// </summary>
    [ComVisible(true)]
    public class DHTMLEventHandler
    {
        /// <summary>
        /// The handler.
        /// </summary>
        public DHTMLEvent Handler;

        /// <summary>
        /// The document.
        /// </summary>
        private HTMLDocument document;

        /// <summary>
        /// Initializes a new instance of the <see cref="DHTMLEventHandler"/> class.
        /// Init DHTMLEventHandler.
        /// </summary>
        /// <param name="doc">
        /// The doc.
        /// </param>
        public DHTMLEventHandler(HTMLDocument doc)
        {
            this.document = doc;
        }

        /// <summary>
        /// call back.
        /// </summary>
        [DispId(0)]
        public void Call()
        {
            // Passes the current window event to Handler. Handler must be set before the document
            // raises the event.
            this.Handler(this.document.parentWindow.@event);
        }
    }

    public class SongCardWebBrowserConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a bool, or the cast throws. The returned strings are converted to
            // Visibility by the binding, and true shows the browser.
            var flag = (bool)value;
            if (!flag)
            {
                return "Collapsed";
            }
            return "Visible";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class SongCardImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This is the inverse of SongCardWebBrowserConverter: true hides the image and false
            // shows it.
            var flag = (bool)value;
            if (!flag)
            {
                return "Visible";
            }
            return "Collapsed";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// The DHTML event handler.
    /// </summary>
    /// <param name="e">
    /// The e.
    /// </param>
    public delegate void DHTMLEvent(IHTMLEventObj e);

    public class XWebBrowser : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Changes to Source are forwarded to the inner WebBrowser in SourceChanged.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(XWebBrowser), new PropertyMetadata(SourceChanged));

        /// <summary>
        /// The setter is private so that only the inner WebBrowser, assigned on Loaded, becomes the
        /// content.
        /// </summary>
        public new object Content
        {
            get { return base.Content; }
            private set { base.Content = value; }
        }

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private WebBrowser _webBrowser = new WebBrowser();

        public XWebBrowser()
        {
            this.Loaded += XWebBrowser_Loaded;
        }

        void XWebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once. The check keeps the same browser instance from being
            // assigned again.
            if (Content != _webBrowser)
                Content = _webBrowser;
        }

        private static void SourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            //重写Source属性改变事件方法：将改变后的值赋给微游览器的Source属性。
            var xwb = (XWebBrowser)sender;
            xwb._webBrowser.Source = (Uri)e.NewValue;
        }

        public void NotifyPropertyChanged(string properyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(properyName));
            }
        }
    }
}
