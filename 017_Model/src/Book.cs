/*
 * Models an e-book as a list of units, each holding its own pages, together with index info, a
 * directory tree, bookmarks and display settings. Page access goes through a cached flat array
 * built by ReloadPage, which walks Units in order and then each unit's Pages in order. Pages and
 * PageCount fill that cache on first read, while the path helpers read it as it stands. Page files
 * sit beneath FilePath in a folder named after the page code. FilePath, the cache and its
 * accessors are kept out of XML and JSON.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Model
{
    [Serializable()]
    public class Book
    {
        public enum BookDirectoryState
        {
            none = 0,
            waitingPublisher = 1,
            published = 2
        }

        /// <summary>
        /// Starts with empty lists and an empty FilePath, so the page walks and path builders need
        /// no null checks.
        /// </summary>
        public Book()
        {
            this.IndexInfo = new BookIndex();
            this.Units = new List<Unit>();
            this.BookDirectories = new List<BookDirectoryObject>();
            this.Bookmarks = new List<string>();
            this.FilePath = System.String.Empty;
            this.Version = 1; // 默认为版本1
            this.bookDirectoryState = BookDirectoryState.none;
        }
       
        public int ResourceCount { get; set; }
        public BookIndex IndexInfo { get; set; }

        public Size PageImageSize { get; set; }

        public bool DoubleLanguage { get; set; }

        private HotspotDisplayMode displayMode = HotspotDisplayMode.NATIVE;

        public HotspotDisplayMode DisplayMode
        {
            get { return displayMode; }
            set { displayMode = value; }
        }

        private bool isDiy = false;

        public bool IsDiy
        {
            get { return isDiy; }
            set { isDiy = value; }
        }

        /// <summary>
        /// Not stored separately in XML. It reads and writes the ID held in IndexInfo, so IndexInfo
        /// must be non-null.
        /// </summary>
        [XmlIgnore]
        public string ID
        {
            get { return IndexInfo.ID; }
            set { IndexInfo.ID = value; }
        }

        public List<Unit> Units { get; set; }

        public List<BookDirectoryObject> BookDirectories { get; set; }
        
        public string Status
        {
            get;
            set;
        }
        public BookDirectoryState bookDirectoryState
        {
            get;
            set;
        }

        public List<string> Bookmarks { get; set; }

        [XmlIgnore, JsonIgnore]
        public string FilePath { get; set; }

        public int Version { get; set; }

        #region Book 遍历
        /// <summary>
        /// Reads the cached array without filling it. Until Pages, PageCount or ReloadPage has run,
        /// mPageCount is 0 and every index gives an empty string. Example: FilePath "books\b1" and
        /// page code "P01" give "books\b1\P01\P01.xaml".
        /// </summary>
        public string GetPageXaml(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= mPageCount)
            {
                return System.String.Empty;
            }
            if (mPages[pageIndex] == null)
            {
                return System.String.Empty;
            }
            return Path.Combine(FilePath, mPages[pageIndex].Code+"\\"+mPages[pageIndex].Code+".xaml");
 
        }

        /// <summary>
        /// Uses the same range and null checks as GetPageXaml and returns the page folder with a
        /// trailing backslash, e.g. "books\b1\P01\".
        /// </summary>
        public string GetPagePath(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= mPageCount)
            {
                return System.String.Empty;
            }
            if (mPages[pageIndex] == null)
            {
                return System.String.Empty;
            }
            return Path.Combine(FilePath, mPages[pageIndex].Code + "\\");
        }

        /// <summary>
        /// The thumbnail sits in the page folder as the page code followed by "_Thumbnail.jpg".
        /// </summary>
        public string GetPageThumbnail(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= mPageCount)
            {
                return System.String.Empty;
            }
            if (mPages[pageIndex] == null)
            {
                return System.String.Empty;
            }
            return Path.Combine(FilePath,mPages[pageIndex].Code + "\\" + mPages[pageIndex].Code + "_Thumbnail.jpg");

        }

        /// <summary>
        /// Searches every unit's pages for an exact, case-sensitive code match. Gives null when
        /// nothing matches; SingleOrDefault throws InvalidOperationException when two pages share
        /// the code.
        /// </summary>
        public BookPage GetBookPage(string pageCode)
        {
            var page = from u in this.Units
                       from p in u.Pages
                       where System.String.Equals(pageCode, p.Code)
                       select p;
            return page.SingleOrDefault();           
        }

        [XmlIgnore, JsonIgnore]
        public BookPage[] Pages
        {
            get
            {
                if (this.mPages == null)
                {
                    this.ReloadPage();
                }
                return this.mPages;
            }
        }
        [XmlIgnore, JsonIgnore]
        public int PageCount
        {
            get
            {
                if (this.mPages == null)
                {
                    this.ReloadPage();
                }
                return this.mPageCount;
            }
        }
        
        /// <summary>
        /// Takes a snapshot. Later edits to Units or their Pages are not seen by Pages, PageCount
        /// or the path helpers until this is called again.
        /// </summary>
        public void ReloadPage()
        {
            var pages = (from u in this.Units
                         from p in u.Pages
                         select p).ToList<BookPage>();
            this.mPageCount = pages.Count;
            int i = 0;
            this.mPages = new BookPage[this.mPageCount];
            foreach (var p in pages)
            {
                this.mPages[i++] = p;
            }
        }

        [XmlIgnore, JsonIgnore]
        private int mPageCount = 0;
        [XmlIgnore, JsonIgnore]
        private BookPage[] mPages = null;


        #endregion

        /// <summary>
        /// Builds a fresh list on each call instead of using the cache, and clamps a bad index
        /// rather than failing. With 5 pages, -2 gives the first page and 7 gives the last; with no
        /// pages the result is null.
        /// </summary>
        public BookPage GetBookPage(int pageIndex)
        {
            var pages = (from u in this.Units
                                 from p in u.Pages
                                 select p).ToList<BookPage>();

            try
            {
                return pages[pageIndex];
            }
            catch (ArgumentOutOfRangeException e)
            {
                Console.WriteLine("Book::GetBookPage Exception, pageIndex:{0}", pageIndex, e);
                return (pages.Count == 0) ? null : ((pageIndex < 0) ? pages[0] : pages[pages.Count - 1]);
            }
        }
    }

  
}
