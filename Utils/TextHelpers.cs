using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Utils
{
    public static class LanguageTextHelper
    {
        /// <summary>
        /// The text with every non-ASCII character (e.g. Chinese) and every single quote removed.
        /// </summary>
        public static string GetEnglishCharactorsWithoutSingleQuote(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c < 128 && c != '\'')
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public static class FileFuncHelper
    {
        /// <summary>
        /// Copies the file, replacing the target.
        /// </summary>
        public static void CopyFile(string sourceFile, string targetFile)
        {
            File.Copy(sourceFile, targetFile, true);
        }
    }
}

namespace Utils.Utils
{
    public static class TextWidthHelper
    {
        /// <summary>
        /// The width of the text set in one line of the given font.
        /// </summary>
        public static double MeasureTextWidth(string text, double fontSize, string fontFamily)
        {
            FormattedText formatted = new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(fontFamily), fontSize, Brushes.Black);
            return formatted.WidthIncludingTrailingWhitespace;
        }
    }
}
