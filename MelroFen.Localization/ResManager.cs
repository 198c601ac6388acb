using System.Windows.Media;
using System.Xml.Linq;

namespace MelroFen.Localization
{
    /// <summary>
    /// Localized resources of the current theme: &lt;node&gt;&lt;key font="..."&gt;text&lt;/key&gt;&lt;/node&gt;.
    /// </summary>
    public class ResManager
    {
        private static readonly ResManager instance = new ResManager();

        public static ResManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// prop "" gives the text (the key itself when the theme lacks it); "font" gives the
        /// FontFamily named by the font attribute; any other prop gives that attribute's text.
        /// </summary>
        public object GetResource(string node, string key, string prop)
        {
            XElement nodeElement = ThemeManager.Instance.Theme.Root.Element(node);
            XElement item = nodeElement == null ? null : nodeElement.Element(key);
            if (string.IsNullOrEmpty(prop))
                return item == null ? key : item.Value;
            string value = item == null ? null : (string)item.Attribute(prop);
            if (prop == "font")
                return value == null ? null : new FontFamily(value);
            return value;
        }
    }
}
