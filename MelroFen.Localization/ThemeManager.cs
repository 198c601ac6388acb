using System;
using System.Configuration;
using System.IO;
using System.Windows;
using System.Xml.Linq;

namespace MelroFen.Localization
{
    /// <summary>
    /// A theme: the file Localization\&lt;Theme&gt;.xml beside the program, named by the app setting
    /// "Theme" ("default" when unset). Its root carries the TextDirection attribute
    /// (LeftToRight or RightToLeft); below it, one element per node holds one element per key.
    /// </summary>
    public class Theme
    {
        public string Name { get; private set; }

        public FlowDirection TextDirection { get; private set; }

        internal XElement Root { get; private set; }

        internal Theme(string name)
        {
            Name = name;
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization", name + ".xml");
            Root = File.Exists(file) ? XElement.Load(file) : new XElement("Theme");
            string direction = (string)Root.Attribute("TextDirection");
            TextDirection = direction == null ? FlowDirection.LeftToRight : (FlowDirection)Enum.Parse(typeof(FlowDirection), direction);
        }
    }

    public class ThemeManager
    {
        private static readonly ThemeManager instance = new ThemeManager();

        public static ThemeManager Instance
        {
            get { return instance; }
        }

        public Theme Theme { get; private set; }

        private ThemeManager()
        {
            Theme = new Theme(ConfigurationManager.AppSettings["Theme"] ?? "default");
        }
    }

    public static class ThemeExtensions
    {
        /// <summary>
        /// The node name of the current theme.
        /// </summary>
        public static string Node
        {
            get { return ThemeManager.Instance.Theme.Name; }
        }
    }
}
