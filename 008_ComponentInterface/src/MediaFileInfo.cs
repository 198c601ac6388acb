/*
 * Describes a media file control that reads src, thumb, type and realPath on top of the base
 * attributes, and writes src, title and realPath back as a file element. VideoInfo builds on it.
 */
using System.Windows;
using System.Xml;
using ComponentInterface.Utils;
using System.Security;

namespace ComponentInterface
{
    public class MediaFileInfo : BasicUIInfo
    {
        #region Implements GroupBaseInfo
        public override BasicUIType GetUIType()
        {
            return BasicUIType.File;
        }
        public override string GetUITypeStr()
        {
            return "file";
        }
        /// <summary>
        /// Values are escaped with SecurityElement.Escape so quotes and angle brackets stay valid
        /// inside attributes; thumb and type are not written.
        /// </summary>
        public override string ToXML()
        {
            return string.Format("<file src=\"{0}\" title=\"{1}\" realPath=\"{2}\"/>", SecurityElement.Escape( Source), SecurityElement.Escape(Title), SecurityElement.Escape(RealPath));
        }
        #endregion

        #region Create Properties

        protected string mSrc = string.Empty;
        protected string mThumb = string.Empty;
        protected string mType = string.Empty;
        // The document this media belongs to. Ability to access clear text logical document difinition of this media 
        // will be helpful for some propeties of media other than its own
        protected string mRealPath = string.Empty;
        #endregion 

        #region Constructor
        public MediaFileInfo()
        {
        }

        public MediaFileInfo(MediaFileInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Base parsing runs first, so a null node fails before any media attribute is read.
        /// </summary>
        public override bool Parse(XmlElement node)
        {
            if (!base.Parse(node))
                return false;

            mSrc = node.GetAttribute("src");
            mThumb = node.GetAttribute("thumb");
            mType = node.GetAttribute("type");
            mRealPath = node.GetAttribute("realPath");

            return true;
        }

        /// <summary>
        /// Returns a fresh instance rather than a copy; the group argument is not used, and Parse
        /// fills the instance afterwards.
        /// </summary>
        public override BasicUIInfo clone(GroupUIInfo group)
        {
            return new MediaFileInfo();
        }
        #endregion 

        #region Public Fields

        public string Source
        {
            get { return mSrc; }
            set { mSrc = value; }
        }

        public string Thumb
        {
            get { return mThumb; }
            set { mThumb = value; }
        }

        public string RealPath
        {
            get { return mRealPath; }
            set { mRealPath = value; }
        }
        #endregion

        #region  Create Method

        /// <summary>
        /// Returns the title, which is empty until Parse sets it.
        /// </summary>
        public override string ToString()
        {
            return mTitle;
        }

        #endregion

    }
}
