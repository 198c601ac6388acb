/*
 * Builds the list of hotspots for a page from an element's children, creating a rectangle, ellipse
 * or path hotspot for each matching child.
 */
namespace ComponentInterface
{
    using System;
    using System.Collections.Generic;

    using System.Xml;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
	using System.IO;

    public class HotsoptControlInfo
    {
        public List<HotsoptInfo> Hotsopts = new List<HotsoptInfo>();

        public static HotsoptControlInfo Parse(BookPageInfo bookInfo, XmlElement node)
        {
            // A null element gives null, not an empty list.
            if (node == null)
            {
                return null;
            }
            HotsoptControlInfo hotsoptInfo = new HotsoptControlInfo();
            foreach (XmlNode child in node.ChildNodes)
            {
                XmlElement elem = child as XmlElement;
                if (elem == null)
                {
                    continue;
                }
                HotsoptInfo hotsopt = null;
                // Names must match exactly. Text, comments and other element names are skipped.
                if (elem.Name.Equals("Rectangle"))
                {
                    // Each hotspot gets the page info passed in.
                    hotsopt = new RectangleInfo(bookInfo);
                }
                else if (elem.Name.Equals("Ellipse"))
                {
                    hotsopt = new EllipseInfo(bookInfo);
                }
                else if (elem.Name.Equals("Path"))
                {
                    hotsopt = new PathInfo(bookInfo);
                }
                else
                { 
                    continue; 
                }
                // A child whose Parse returns false is dropped, so the list may be shorter than
                // the matched children, or empty.
                if (hotsopt.Parse(elem))
                {
                    hotsoptInfo.Hotsopts.Add(hotsopt);
                }
            }
            return hotsoptInfo;
        }
    }
}
