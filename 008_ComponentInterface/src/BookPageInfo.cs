/*
 * Represents one book page read from its page XML. A hotspot-control root keeps its hotspots and
 * page image; a page root turns its non-hotspot children into the layout. Open builds the page by
 * loading the book's page file and, when a user copy exists, taking the layout from that copy
 * instead. ToXML writes the background, hotspots and layout groups back out, and Save stores that
 * text as the user copy that Open later merges in. Groups on the page find their sibling groups
 * through GetGroup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Model;

namespace ComponentInterface
{
    public class BookPageInfo : ISerialize
    {
        private HotsoptControlInfo spotInfo;
        public HotsoptControlInfo ControlInfo
        {
            get { return spotInfo; }
        }

        private LayoutControlInfo layountInfo;
        public LayoutControlInfo LayoutInfo
        {
            get { return layountInfo; }
            set { layountInfo = value; }
        }

        /// <summary>
        /// Reads through ControlInfo, so it needs a page parsed from a hotspot-control root.
        /// </summary>
        public List<HotsoptInfo> Hotsopts { get { return ControlInfo.Hotsopts; } }

        public Book Book { get { return book; } }
        private Book book = null;

        //record this page whether has the double language text
        public bool hasOwnDoubleLan = false;
        
        /// <summary>
        /// Searches the layout's groups in order and returns the first whose Id equals id exactly;
        /// a null or empty id, or no match, gives null.
        /// </summary>
        public GroupUIInfo GetGroup(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            foreach (GroupUIInfo info in LayoutInfo.GroupUIInfos)
            {
                if (id.Equals(info.Id))
                    return info;
            }
            return null;
        }
        public BookPageInfo()
        {
        }

        public static BookPageInfo Parse(Book book, XmlElement node)
        {
            if (node == null)
                return null;

            BookPageInfo pageInfo = new BookPageInfo();
            pageInfo.book = book;
            // Root names are compared exactly, prefix included; any other root gives null.
            if (node.Name.Equals("eb:HotspotControl"))
            {
                pageInfo.spotInfo = HotsoptControlInfo.Parse(pageInfo, node);
                pageInfo.Background = node.GetAttribute("PageImage");
                //Update double language
                string isDoubleLan = node.GetAttribute("ReadLan");
                // Only the exact value "Multi" marks the page as double-language; any other value,
                // including an absent attribute, leaves it false.
                pageInfo.hasOwnDoubleLan = isDoubleLan == "Multi" ? true : false;
                
                return pageInfo;
            }
            else if (node.Name.Equals("eb:page"))
            {
                pageInfo.Background = node.GetAttribute("background");
                
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    XmlElement child = childNode as XmlElement;
                    // Hotspot children are skipped in this branch, so a page root contributes only
                    // layout.
                    if (child == null || child.Name.Equals("eb:hotspot"))
                        continue;

                    LayoutControlInfo layControl = LayoutControlInfo.Parse(pageInfo, child);
                    if (layControl != null)
                    {
                        // Each child that parses replaces the layout, so when there are several,
                        // the last one wins.
                        pageInfo.layountInfo = layControl;
                    }
                }
                return pageInfo;
            }
            return null;
        }

        /// <summary>
        /// The page as the reader opens it: the book page's hotspots and background, with the
        /// layout of the user's copy where Save has written one (Parse skips the hotspots there),
        /// and an empty layout where the page has none, as BookPageGenerator.AddToPageInfo makes.
        /// </summary>
        public static BookPageInfo Open(Book book, int pageIndex)
        {
            // A book as GetEBookInfo reads it has not read its pages: GetPageXaml needs the page cache.
            book.ReloadPage();
            BookPageInfo pageInfo = Load(book, book.GetPageXaml(pageIndex), pageIndex);
            if (book.IsUserPageXamlExist(pageIndex))
            {
                pageInfo.layountInfo = Load(book, book.GetUserPageXaml(pageIndex), pageIndex).LayoutInfo;
            }
            // This fallback means LayoutInfo is never null after Open returns.
            if (pageInfo.layountInfo == null)
            {
                pageInfo.layountInfo = new LayoutControlInfo { Type = LayoutType.Absolute };
            }
            return pageInfo;
        }

        /// <summary>
        /// Loads the file at the given path into a DOM, parses its root and stamps the page index,
        /// which Save and the groups' path lookups rely on.
        /// </summary>
        private static BookPageInfo Load(Book book, string file, int pageIndex)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            BookPageInfo pageInfo = Parse(book, doc.DocumentElement);
            pageInfo.PageIndex = pageIndex;
            return pageInfo;
        }

        /// <summary>
        /// Index of this page in its book. GroupUIInfo reads it to locate the page and user-page
        /// folders, and Save uses it to pick the target file.
        /// </summary>
        public int PageIndex;

        /// <summary>
        /// Page image path; ToXML writes only the part after the last backslash.
        /// </summary>
        public string Background = string.Empty;

        #region Support for serialize
        public string ToXML()
        {
            StringBuilder buff = new StringBuilder();
            // Only the file name is written. For "img\p1.png", LastIndexOf gives 3 and "p1.png"
            // remains; without a backslash it returns -1 and the whole string is kept.
            buff.AppendLine(string.Format("<eb:page background=\"{0}\" >", Background.Substring(Background.LastIndexOf('\\') + 1)));
            // The hotspot element is written even when the page has no hotspots, giving an empty
            // element.
            buff.AppendLine("<eb:hotspot>");
            if (ControlInfo != null)
            {
                foreach (HotsoptInfo spot in Hotsopts)
                {
                    buff.AppendLine(spot.ToXML());
                }
            }
            buff.AppendLine("</eb:hotspot>");
            // Each layout group is serialized by its own ToXML inside an absolutelayout element;
            // the layout's own type is not written.
            if (LayoutInfo != null)
            {
                buff.AppendLine("<eb:absolutelayout>"); 
                foreach (GroupUIInfo grp in LayoutInfo.GroupUIInfos)
                    buff.AppendLine(grp.ToXML());
                buff.AppendLine("</eb:absolutelayout>");
            }
            buff.AppendLine("</eb:page>");
            return buff.ToString();
        }

        /// <summary>
        /// Creates the user page's folder when it is missing, then overwrites the user page file
        /// with ToXML's output.
        /// </summary>
        public void Save()
        {
            string pageFileName = book.GetUserPageXaml(PageIndex);
            string fileDir = System.IO.Directory.GetParent(pageFileName).FullName;
            if (!System.IO.Directory.Exists(fileDir))
                System.IO.Directory.CreateDirectory(fileDir);
            SavePageXml(ToXML(), book.GetUserPageXaml(PageIndex));
        }

        /// <summary>
        /// 篇面保存采用固定XAML页面格式，将数据按照固定格式替换到XAML中。
        /// </summary>
        private void SavePageXml(string xml, string dst)
        {
            //parse the page xaml info
            string uri = "EBookLib";
            NameTable nt = new NameTable();
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(nt);
            // The text ToXML builds uses the eb prefix without declaring it, so the reader gets a
            // context that binds eb to this namespace. Without it, the prefixed names would fail
            // to load.
            nsMgr.AddNamespace("eb", uri);
            XmlParserContext context = new XmlParserContext(null, nsMgr,
                null, XmlSpace.None);

            XmlReaderSettings settings = new XmlReaderSettings();
            // Fragment conformance lets the reader accept the text without an XML declaration.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            XmlReader r = XmlReader.Create(new System.IO.StringReader(xml), settings, context);
            XmlDocument doc = new XmlDocument(nt);
            doc.Load(r);
            // File.Create truncates an existing file, so the previous user copy is replaced.
            using (System.IO.FileStream fs = System.IO.File.Create(dst))
            {
                using (XmlTextWriter xw = new XmlTextWriter(fs, System.Text.Encoding.UTF8))
                {
                    xw.Formatting = Formatting.Indented;
                    // WriteContentTo writes the document's child nodes, indented and in UTF-8.
                    doc.WriteContentTo(xw);
                    xw.Flush();
                    fs.Flush();
                }
            }
        }

        #endregion
    }
}
