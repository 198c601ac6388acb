/*
 * Describes a media-port group whose one extra child, group, is parsed into a GroupsInfo that
 * supplies the port's controls and page type. It always reports itself as a pop control, looks up
 * sibling groups through its page, and serializes to nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;

namespace ComponentInterface
{
    public class MediaPortInfo : GroupUIInfo
    {
        public override GroupUIType GetUIType()
        {
            return GroupUIType.MediaPort;
        }
        public override string GetUITypeStr()
        {
            return "eb:mediaport";
        }

        private GroupsInfo mGroup;

        private List<ControlInfo> mControls = new List<ControlInfo>();

        public MediaPortInfo()
        {
        }

        public MediaPortInfo(MediaPortInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Matches the four known names exactly and case-sensitively; anything else maps to
        /// Unknown.
        /// </summary>
        public static MediaViewType ParseViewTyp(string str)
        {
            if (str.Equals("page"))
                return MediaViewType.Page;
            if (str.Equals("curtain"))
                return MediaViewType.Curtain;
            if (str.Equals("multi-choice"))
                return MediaViewType.MultiChoice;
            if (str.Equals("polymer"))
                return MediaViewType.Polymer;
            return MediaViewType.Unknown;
        }

        public override bool Parse(XmlElement node)
        {
            if (!base.Parse(node))
                return false;

            return true;
        }

        /// <summary>
        /// Only a group element is taken, and a later group replaces an earlier one.
        /// </summary>
        public override bool ParseChild(XmlElement node)
        {
            if (node.Name.Equals("group"))
            {
                mGroup = GroupsInfo.Parse(node);
                //parse for group info
                return true;
            }
            return false;
        }

        /// <summary>
        /// With no group, a new empty list is returned on each call, so additions to it are not
        /// kept.
        /// </summary>
        public List<ControlInfo> GroupControls
        {
            get
            {
                if (mGroup == null)
                {
                    return new List<ControlInfo>();
                }
                return mGroup.Controls;
            }
        }
        
        public override GroupUIInfo clone()
        {
            return new MediaPortInfo(this);
        }
        /// <summary>
        /// Returns the group's type attribute, or empty when there is no group.
        /// </summary>
        public string PageType
        {
            get
            {
                if (mGroup == null)
                {
                    return string.Empty;
                }
                return mGroup.Type;
            }
        }

        /// <summary>
        /// Null when the port has no page; otherwise returns the page's first layout group with
        /// that id.
        /// </summary>
        public GroupUIInfo GetGroup(string id)
        {
            if (mPageInfo == null)
                return null;
            return mPageInfo.GetGroup(id);
        }
        
        public override bool IsPopControl
        {
            get
            {
                //MP为媒体区域控件，没有外框，所以判断是否为弹出控件
                //一直为true，这样才能实现试读时界面的变化
                return true;
            }
        }
        /// <summary>
        /// Serializes to an empty string, so a media port contributes no element to the page XML.
        /// </summary>
        public override string ToXML()
        {
            return string.Empty;
        }
    }
}
