/*
 * Holds the state shared by single controls inside a group: id, title, custom key, visibility and
 * a bounding rectangle, which Parse fills from an XML element's attributes. GroupUIInfo.Parse gets
 * an instance by element name, calls clone with the owning group, and then calls Parse on that
 * copy. Subclasses extend Parse and supply clone, their type and ToXML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using ComponentInterface;
using ComponentInterface.Utils;

namespace ComponentInterface
{
    public abstract class BasicUIInfo : ISerialize
    {
        #region Create Property
        protected bool mVisible = true;
        protected string mId = string.Empty;
        protected string mStyle = string.Empty;
        protected string mCustom = string.Empty;
        protected string mTitle = string.Empty;
        protected Rect mBound = new Rect();
        #endregion 

        #region Attribute
        public Rect Bound
        {
            get { return mBound; }
        }

        public Size Size
        {
            get { return mBound.Size; }
        }

        public string Id
        {
            get
            {
                return mId;
            }
            set
            {
                mId = value;
            }
        }

        public bool Visible
        {
            get { return mVisible; }
            set { mVisible = value; }
        }

        public string Custom
        {
            get { return mCustom; }
            set { mCustom = value; }
        }

        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; }
        }
        
        #endregion 

        #region IPackage

        /// <summary>
        /// Returns false only for a null node. GetAttribute yields an empty string for an absent
        /// attribute, so a missing id, title or custom becomes empty rather than null.
        /// </summary>
        public virtual bool Parse(XmlElement node)
        {
            if (node == null)
                return false;

            string bound = node.GetAttribute("bound");
            if (!string.IsNullOrEmpty(bound))
            {
                string[] items = bound.Split(';');
                // Only a four-part value is applied. For example, "10;20;300;200" gives X 10, Y
                // 20, Width 300 and Height 200; any other count leaves the previous bound
                // untouched.
                if (items.Length == 4)
                {
                    mBound.X = MathUtils.ParseInt(items[0]);
                    mBound.Y = MathUtils.ParseInt(items[1]);
                    mBound.Width = MathUtils.ParseInt(items[2]);
                    mBound.Height = MathUtils.ParseInt(items[3]);
                }
            }

            mId = node.GetAttribute("id");
            mTitle = node.GetAttribute("title");
            mCustom = node.GetAttribute("custom");
            // Parse only ever clears Visible and never sets it. A control with any non-empty
            // custom value is hidden, just like one with visible="false", which is matched
            // ignoring case.
            if (node.GetAttribute("visible").Equals("false", StringComparison.CurrentCultureIgnoreCase) || ! string.IsNullOrEmpty(mCustom))
                mVisible = false;

            return true;

        }
        public abstract BasicUIInfo clone(GroupUIInfo group);

        public abstract BasicUIType GetUIType();
        public abstract string GetUITypeStr();
        public abstract string ToXML();
        /// <summary>
        /// Copies only visibility and id; bound, title and custom keep their defaults until Parse
        /// fills them.
        /// </summary>
        protected BasicUIInfo(BasicUIInfo info)
        {
            mVisible = info.mVisible;
            mId = info.mId;

        }

        protected BasicUIInfo()
        {
        }
        #endregion
    }
}
