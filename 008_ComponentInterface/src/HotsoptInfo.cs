/*
 * Base class for the clickable hotspot shapes of a book page, holding the fields that rectangles
 * and ellipses share: audio id, z-order, text, editability, the owning page and an optional pop-up
 * menu. Parse reads these from a shape element and its popmenu children. ControlInfos, GetStyle,
 * VisibleMenu and ToXML all go through the menu when one exists. Subclasses supply Bound, clone
 * and the outer XML element, and ParseInt is the shared number reader used here and by other info
 * classes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;

namespace ComponentInterface
{
    public class HotsoptInfo : IUIInfo, ISerialize
    {
        public int ZIndex;
        /// <summary>
        /// 音频ID
        /// </summary>
        private int audio = -1;
        public int Audio
        {
            get { return audio; }
            set { audio = value; }
        }

        /// <summary>
        /// 文本
        /// </summary>
        public string Text = string.Empty;
        /// <summary>
        /// 菜单
        /// </summary>
        private PopMenuInfo mMenuInfo;
        /// <summary>
        /// 热点所属页
        /// </summary>
        protected BookPageInfo mBookInfo;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bookInfo">所属页</param>
        public HotsoptInfo(BookPageInfo bookInfo)
        {
            this.mBookInfo = bookInfo;
        }
        /// <summary>
        /// Copies every shared field; the menu and page are shared by reference, and Bound is left
        /// to the subclass.
        /// </summary>
        protected HotsoptInfo(HotsoptInfo info)
        {
            this.ZIndex = info.ZIndex;
            this.Audio = info.Audio;
            this.Text = info.Text;
            this.mMenuInfo = info.mMenuInfo;
            this.mBookInfo = info.mBookInfo;
            this.canEdit = info.canEdit;
        }
        /// <summary>
        /// 转整数
        /// </summary>
        /// <param name="intStr"></param>
        /// <returns></returns>
        public static int ParseInt(string intStr)
        {
            // Absent or empty text gives -1, and so does any text Convert.ToInt32 rejects: "42"
            // gives 42, while "4.2", "abc" or a value beyond int range all give -1.
            if (string.IsNullOrEmpty(intStr))
            {
                return -1;
            }
            try
            {
                return Convert.ToInt32(intStr);
            }
            catch (Exception e)
            {
                e.ToString();
                return -1;
            }
        }

        /// <summary>
        /// 是否可编辑
        /// </summary>
        private bool canEdit;
        public bool CanEdit
        {
            get { return canEdit; }
            set { canEdit = value; }
        }

        /// <summary>
        /// 解析XML节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public virtual bool Parse(XmlElement node)
        {
            if (node == null)
            {
                return false;
            }

            this.Audio = ParseInt(node.GetAttribute("eb:HotspotControl.Audio"));
            this.ZIndex = ParseInt(node.GetAttribute("Panel.ZIndex"));
            // A missing or unreadable z-index becomes 0. So does an explicit -1, since ParseInt
            // already uses -1 for failure.
            this.ZIndex = this.ZIndex == -1 ? 0 : this.ZIndex;
            this.Text = node.GetAttribute("eb:Hotspot.Text");
            //解析菜单属性
            foreach (var n in node.ChildNodes)
            {
                XmlElement e = n as XmlElement;
                if (e != null && e.Name.Equals("popmenu"))
                {
                    // Several popmenu children all feed one menu object. PopMenuInfo.Parse clears
                    // its control list each time, so only the controls of the last one remain.
                    if (this.mMenuInfo == null)
                    {
                        this.mMenuInfo = new PopMenuInfo();
                    }
                    this.mMenuInfo.Parse(e);
                }
            }
            return true;
        }

        /// <summary>
        /// 获取所有控件
        /// </summary>
        public List<ControlInfo> ControlInfos
        {
            get
            {
                // Without a menu, a shared static empty list is returned, cleared on each call, so
                // callers iterating it see no entries.
                if (this.mMenuInfo == null)
                {
                    sNullList.Clear();
                    return sNullList;
                }
                return this.mMenuInfo.Controls;
            }
        }
        /// <summary>
        /// 获取指定控件
        /// </summary>
        /// <param name="id">控件编号</param>
        /// <returns></returns>
        public GroupUIInfo GetGroupInfo(string id)
        {
            // Resolves a group by id through the owning page, so the hotspot must have been built
            // with a page.
            return this.mBookInfo.GetGroup(id);
        }
        /// <summary>
        /// 获取菜单样式
        /// </summary>
        /// <param name="s">样式节点</param>
        /// <returns></returns>
        public string GetStyle(string s)
        {
            if (this.mMenuInfo == null)
            {
                return string.Empty;
            }
            return mMenuInfo.GetStyle(s);
        }
        /// <summary>
        /// 是否显示菜单
        /// </summary>
        public bool VisibleMenu
        {
            get
            {
                if (this.mMenuInfo == null)
                {
                    return false;
                }
                return this.mMenuInfo.Visible;
            }
        }

        /// <summary>
        /// 边界矩形
        /// </summary>
        public virtual Rect Bound { get; set; }

        public virtual string ToXML()
        {
            string result = string.Empty;
            if (mMenuInfo != null)
            {
                // The menu's style is lowercased, and each menu entry writes its own control
                // element inside popmenu; with no menu the result is empty.
                result = "<popmenu style=\"" + mMenuInfo.Style.ToLower() + "\">";
                foreach (var p in ControlInfos)
                {
                    result += p.ToXML();
                }
                result += "</popmenu>";
            }
            return result;
        }

        public IUIInfo Clone()
        {
            // The interface Clone forwards to the typed clone that subclasses override.
            return this.clone();
        }

        public virtual HotsoptInfo clone()
        {
            // The base has no shape of its own to copy, so it gives null.
            return null;
        }

        private static List<ControlInfo> sNullList = new List<ControlInfo>();
    }
}
