/*
 * Base class for the groups on a page. It parses the group element's attributes and children into
 * events, child controls, a custom-key lookup and an optional layout. It also resolves media and
 * resource paths relative to the owning page and book. Child controls are built by taking an
 * instance from UIInfoFactory by element name, cloning it for this group and letting the clone
 * parse itself; anything not recognized goes to the subclass through ParseChild. The style string
 * is parsed into a StyleCollection on first use and then cleared, so Style, the copy constructor
 * and subclass ToXML methods read styles back from the collection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.IO;

using DokanLib;
using Model;
using ComponentInterface.Utils;

namespace ComponentInterface
{
    public abstract class GroupUIInfo : IUIInfo, ISerialize
    {
        #region Create Property
        protected bool mVisible = true;
        protected string mId = string.Empty;
        protected string mThumb = string.Empty;
        protected string mStyle = string.Empty;
        protected Rect mBound = new Rect();

        //目前只处理Event类型的节点
        protected List<EventInfo> mEvents = new List<EventInfo>();
        public List<EventInfo> Events { get { return mEvents; } }
        /// <summary>
        /// Child controls in document order; GetUIInfo and the subclasses' GetInfo scan this list.
        /// </summary>
        private List<BasicUIInfo> mBases = new List<BasicUIInfo>();
        public List<BasicUIInfo> ControlInfos
        {
            get { return mBases; }
        }
        // 可编辑的属性 标记该元素是否可以编辑
        protected bool canEdit = false;
        #endregion

        #region Public Fields
        /// <summary>
        /// Set from a layout child by Parse or through the Layout setter; several members treat
        /// null as having no layout.
        /// </summary>
        protected LayoutInfo mLayout;
        /// <summary>
        /// The owning page. Without it, PageIndex is -1 and PagePath and BookPath return empty,
        /// while GetMediaPath needs it to be set.
        /// </summary>
        protected BookPageInfo mPageInfo;

        public Rect Bound
        {
            get { return mBound; }
            set { mBound = value; }
        }

        /// <summary>
        /// Reading Style builds the style collection, so it also clears the raw style string.
        /// </summary>
        public string Style
        {
            get { return GetControlStyles(); }
        }

        public Size Size
        {
            get { return mBound.Size; }
        }

        public string Id
        {
            get { return mId; }
            set { mId = value; }
        }

        public BookPageInfo PageInfo
        {
            get
            {
                return mPageInfo;
            }
            set
            {
                mPageInfo = value;
            }
        }
        /// <summary>
        /// Returns -1 when no page is attached.
        /// </summary>
        public int PageIndex
        {
            get
            {
                if (mPageInfo != null)
                    return mPageInfo.PageIndex;

                return -1;
            }
        }

        [Obsolete("Use GetMediaPath instead")]
        public string PagePath
        {
            get{
                int idx = PageIndex;
                if (idx != -1)
                    return mPageInfo.Book.GetPagePath(idx);
                return string.Empty;
            }
        }

        /// <summary>
        /// Prefers the copy of source under the user page folder when that file exists and
        /// otherwise falls back to the book's own page folder. Both paths are made absolute, so a
        /// relative source such as "media\a.mp3" resolves against each folder in turn.
        /// </summary>
        public string GetMediaPath(string source)
        {
            //可以从tempPackage中获得媒体资源
            string newPath = Path.GetFullPath(Path.Combine(PageInfo.Book.GetUserPagePath(PageIndex), source));
            string oldPath = Path.GetFullPath(Path.Combine(mPageInfo.Book.GetPagePath(PageIndex), source));

            return File.Exists(newPath) ? newPath : oldPath;
        }
        /// <summary>
        /// Leading backslashes are stripped so Path.Combine treats path as relative to the
        /// resources base rather than as rooted. The package is then mounted and startFile is
        /// joined to its mount point; if mounting fails, the empty result makes Path.Combine return
        /// startFile alone.
        /// </summary>
        public string GetVirLabResource(string path, string startFile)
        {
            return Path.Combine(MountResourcePackageFile(Path.Combine(DirectoryStructure.Resources_BasePath, path.TrimStart(@"\".ToCharArray()))), startFile);
        }
        /// <summary>
        /// Mounts the fixed matts.dat package the same way and joins keyWord to its mount point.
        /// </summary>
        public string GetMattsResource(string keyWord)
        {
            return Path.Combine(MountResourcePackageFile(Path.Combine(DirectoryStructure.Resources_BasePath, "matts.dat")), keyWord);
        }
        /// <summary>
        /// Returns the package's mount folder, or an empty string when
        /// MountedResourceItem.MountFile gives null.
        /// </summary>
        public static string MountResourcePackageFile(string isoFile)
        {
            MountedResourceItem item = MountedResourceItem.MountFile(isoFile);
            if (item != null)
                return item.MountToPath;
            return string.Empty;
        }
        #endregion 

        #region Attribute
        public bool Visible
        {
            get { return mVisible; }
            set { mVisible = value; }
        }

        public bool IsShowInPlayMode
        {
            get
            {
                if (StylesCollection.ContainsKey("tiny") && StylesCollection["isShow"] == "true")
                    return true;
                return false;
            }
        }

        /// <summary>
        /// True only when the style has tiny set to exactly "true".
        /// </summary>
        public virtual bool IsMiniIconType
        {
            get
            {
                if (StylesCollection.ContainsKey("tiny") && StylesCollection["tiny"] == "true")
                    return true;

                return false;
            }
        }
        /// <summary>
        /// False when there is no layout; otherwise the layout decides. MediaPortInfo overrides
        /// this.
        /// </summary>
        public virtual bool IsPopControl
        {
            get
            {
                if (mLayout == null)
                    return false;
                return mLayout.IsPopControl;
            }
        }
        public LayoutInfo Layout
        {
            get { return mLayout; }
            set { mLayout = value; }
        }

        /// <summary>
        /// Reads one style entry from the layout, or returns empty when there is no layout.
        /// </summary>
        public string GetLayoutStyle(string s)
        {
            if (mLayout == null)
                return string.Empty;
            return mLayout.GetStyle(s);
        }

        /// <summary>
        /// Returns the child control registered under the custom key "title", if any.
        /// </summary>
        public BasicUIInfo Title
        {
            get
            {
                if (mCustomCtrl.ContainsKey("title"))
                    return mCustomCtrl["title"];
                return null;
            }
        }

        public virtual string Thumb
        {
            get { return mThumb; }
        }
        public BasicUIInfo GetCustomCtrl(string name)
        {
            if (mCustomCtrl.ContainsKey(name))
                return mCustomCtrl[name];
            return null;
        }

        private StyleCollection mStyleCollection = null;
        /// <summary>
        /// Built on first access from the raw style text, after which mStyle is emptied, so later
        /// code sees the style only through this collection.
        /// </summary>
        public StyleCollection StylesCollection
        {
            get
            {
                if (mStyleCollection == null)
                {
                    mStyleCollection = new StyleCollection();
                    mStyleCollection.Parse(mStyle);
                    mStyle = string.Empty;
                }
                return mStyleCollection;
            }
        }
        /// <summary>
        /// Joins every entry as key:value; in the collection's enumeration order. For example,
        /// entries tiny=true and isShow=false become "tiny:true;isShow:false;", and an empty
        /// collection gives an empty string.
        /// </summary>
        public string GetControlStyles()
        {
            StyleCollection col = StylesCollection;
            string str = "";

            foreach (KeyValuePair<string, string> obj in col )
            {
                str += obj.Key;
                str += ":";
                str += obj.Value;
                str += ";";
            }

            return str;
        }

        public bool CanEdit
        {
            get { return canEdit; }
            set { canEdit = value; }
        }
        #endregion 

        #region Collections
        /// <summary>
        /// Child controls keyed by their custom value; a later control with the same key replaces
        /// the earlier one.
        /// </summary>
        private SortedDictionary<string, BasicUIInfo> mCustomCtrl = new SortedDictionary<string, BasicUIInfo>();
        #endregion

        #region IPackage
        /// <summary>
        /// The book's file path, or empty when no page is attached.
        /// </summary>
        public string BookPath
        {
            get
            {
                int idx = PageIndex;
                if (idx != -1)
                    return mPageInfo.Book.FilePath;
                return string.Empty;
            }
        }
        /// <summary>
        /// Reads the attributes first, then walks the child elements once, in order. Parse only
        /// moves Visible and CanEdit away from their defaults (true and false) and never back.
        /// </summary>
        public virtual bool Parse(XmlElement node)
        {
            if (node == null)
                return false;

            mId = node.GetAttribute("id");
            mStyle = node.GetAttribute("style");
            if (node.GetAttribute("visible").Equals("false", StringComparison.CurrentCultureIgnoreCase))
                mVisible = false;

            mThumb = node.GetAttribute("thumb");

            string editableStr = node.GetAttribute("editable");
            if (editableStr.Equals("true", StringComparison.CurrentCultureIgnoreCase))
                canEdit = true;

            // Needs four semicolon-separated parts, as in BasicUIInfo; otherwise the bound stays
            // as it was.
            string bound = node.GetAttribute("bound");
            if (!string.IsNullOrEmpty(bound))
            {
                string[] items = bound.Split(';');
                if (items.Length == 4)
                {
                    mBound.X = MathUtils.ParseInt(items[0]);
                    mBound.Y = MathUtils.ParseInt(items[1]);
                    mBound.Width = MathUtils.ParseInt(items[2]);
                    mBound.Height = MathUtils.ParseInt(items[3]);
                }
            }
            // Each child element is routed by name in a fixed order: event, then any name
            // UIInfoFactory knows, then layout, then ParseChild. The first match handles the
            // element and the remaining checks are skipped.
            foreach (Object obj in node)
            {
                XmlElement subNode = obj as XmlElement;
                if (subNode == null)
                    continue;
                if (subNode.Name.Equals("event"))
                {
                    // Events that parse to null are dropped.
                    EventInfo ev = EventInfo.Parse(GetUIType(), subNode);
                    if (ev != null)
                        mEvents.Add(ev);
                    continue;
                }

                BasicUIInfo baseUI = UIInfoFactory.GetBaseUI(subNode.Name);
                if (baseUI != null)
                {
                    // The factory's instance is not used directly. A clone made for this group is
                    // parsed and kept only if Parse succeeds.
                    BasicUIInfo ctrl = baseUI.clone(this);
                    if (ctrl.Parse(subNode))
                    {
                        mBases.Add(ctrl);

                        if (!string.IsNullOrEmpty(ctrl.Custom))
                        {
                            mCustomCtrl[ctrl.Custom] = ctrl;
                        }
                    }
                    continue;
                }
                if (subNode.Name.Equals("layout"))
                {
                    // Each layout child replaces any earlier layout. A Grid layout also takes its
                    // column count from col, with 1 passed to MathUtils.ParseInt as the second
                    // argument.
                    mLayout = LayoutInfo.Create(subNode.GetAttribute("src"), subNode);
                    if (mLayout != null)
                    { 
                        if(mLayout.Type == LayoutType.Grid)
                            mLayout.Columns = MathUtils.ParseInt(subNode.GetAttribute("col"), 1);
                    }
                    continue;
                }

                // The return value is ignored, so elements the subclass does not handle are
                // skipped.
                ParseChild(subNode);
            
            }

            return true;
        }

        /// <summary>
        /// 根据id 来查找控件
        /// </summary>
        public BasicUIInfo GetUIInfo(string id)
        {
            foreach (BasicUIInfo uiInfo in mBases)
            {
                if (uiInfo.Id == id)
                    return uiInfo;
            }
            return null;
        }
        /// <summary>
        /// Returns the first child control of the given type in document order, or null.
        /// </summary>
        public BasicUIInfo GetUIInfo(BasicUIType id)
        {
            foreach (BasicUIInfo uiInfo in mBases)
            {
                if (uiInfo.GetUIType() == id)
                    return uiInfo;
            }
            return null;
        }

        /// <summary>
        /// Maps the action to its event name. An action with no name yields null; otherwise the
        /// first event with that name is returned.
        /// </summary>
        public EventInfo GetEventInfo(ActionType action)
        {
            string ev = EventInfo.Convert(action);
            if (string.IsNullOrEmpty(ev))
                return null;

            foreach (EventInfo info in mEvents)
            {
                if (info.Action == ev)
                    return info;
            }
            return null;
        }

        public abstract GroupUIType GetUIType();
        public abstract string GetUITypeStr();
        /// <summary>
        /// The IUIInfo entry point; each subclass decides how it copies itself through clone.
        /// </summary>
        public virtual IUIInfo Clone()
        {
            return clone();
        }
        public abstract GroupUIInfo clone();
        public abstract string ToXML();
        #endregion

        #region Support for serialize

        /// <summary>
        /// The new lists receive the source's entries, so both groups refer to the same child
        /// control objects. The style is carried as raw text, re-serialized from the collection
        /// when the source has already parsed it, because parsing clears mStyle.
        /// </summary>
        protected GroupUIInfo(GroupUIInfo info)
        {
            mPageInfo = info.PageInfo;
            canEdit = info.canEdit;
            mVisible = info.mVisible;
            mThumb   = info.mThumb;
            mStyle   = info.mStyleCollection == null ? info.mStyle : info.GetControlStyles();
            mId      = info.mId;
            mBound   = info.mBound;
            mLayout  = info.Layout;

            mEvents.AddRange(info.mEvents);
            mBases.AddRange(info.mBases);
            foreach (KeyValuePair<string, BasicUIInfo> kv in info.mCustomCtrl)
                mCustomCtrl[kv.Key] = kv.Value;
        }

        protected GroupUIInfo()
        {
            
        }

        /// <summary>
        /// Called by Parse for each child element that none of the built-in cases handled.
        /// </summary>
        public abstract bool ParseChild(XmlElement node);
        #endregion
    }
}
