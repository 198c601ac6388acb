/*
 * Maps file extensions to media categories. A static constructor creates one list per category,
 * and Init fills them. After that, GetFilter builds a file-dialog filter string,
 * GetWidgetTypeByExt picks the WidgetType for a file, and IsSupported tells whether an extension
 * appears in the lists it checks. Every list holds lower-case extensions with a leading dot, such
 * as ".mp3", and both lookups lower-case their argument before an exact match, so callers must
 * include the dot. The lists are filled once and only read afterwards.
 */
using System.Collections.Generic;
using System.Linq;

namespace EBookLib
{
    /// <summary>
    /// 支持文件格式类
    /// </summary>
    public static class FileExtInfo
    {
        /// <summary>
        /// 图片文件扩展名
        /// </summary>
        private static List<string> imgExt;
        /// <summary>
        /// 音频文件扩展名
        /// </summary>
        private static List<string> audioExt;
        /// <summary>
        /// 视频文件扩展名
        /// </summary>
        private static List<string> videoExt;
        /// <summary>
        /// flash文件扩展名
        /// </summary>
        private static List<string> flashExt;
        /// <summary>
        /// 便签文件扩展名
        /// </summary>
        private static List<string> noteExt;
        /// <summary>
        /// 动画幕布文件扩展名
        /// </summary>
        private static List<string> fcurtainExt;
        /// <summary>
        /// 画板文件扩展名
        /// </summary>
        private static List<string> geopadExt;
        /// <summary>
        /// 名片文件扩展名
        /// </summary>
        private static List<string> cardExt;
        /// <summary>
        /// office文件扩展名
        /// </summary>
        private static List<string> officeExt;
        /// <summary>
        /// html文件扩展名
        /// </summary>
        private static List<string> htmlExt;
        /// <summary>
        /// 名片包文件扩展名
        /// </summary>
        private static List<string> cardPackExt;

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        static FileExtInfo()
        {
            // All eleven lists must exist before Init runs, because Init adds to them directly;
            // the static constructor finishes before any public member is first used.
            imgExt = new List<string>();
            audioExt = new List<string>();
            videoExt = new List<string>();
            flashExt = new List<string>();
            fcurtainExt = new List<string>();
            geopadExt = new List<string>();
            cardExt = new List<string>();
            officeExt = new List<string>();
            htmlExt = new List<string>();
            cardPackExt = new List<string>();
            noteExt = new List<string>();

            Init();
        }
        #endregion
        #region 函数
        /// <summary>
        /// 初始化
        /// </summary>
        private static void Init()
        {
            // Entries stay lower-case with the leading dot because lookups compare the lowered
            // argument by exact string match, so ".JPG" matches only after ToLower.
            imgExt.Add(".jpg");
            imgExt.Add(".jpeg");
            imgExt.Add(".png");
            imgExt.Add(".bmp");
            imgExt.Add(".gif");

            audioExt.Add(".mp3");
            audioExt.Add(".wma");
            audioExt.Add(".wav");

            videoExt.Add(".rmvb");
            videoExt.Add(".mp4");
            videoExt.Add(".avi");
            videoExt.Add(".wmv");
            videoExt.Add(".asf");
            videoExt.Add(".3gp");
            videoExt.Add(".flv");
            videoExt.Add(".mpg");
            videoExt.Add(".mpeg");

            flashExt.Add(".swf");

            noteExt.Add(".note");

            fcurtainExt.Add(".fcrt");

            // ".gsp" is listed here and again under office. GetWidgetTypeByExt tests geopadExt
            // first, so ".gsp" resolves to GeoPad, and IsSupported returns true either way.
            geopadExt.Add(".gsp");

            officeExt.Add(".doc");
            officeExt.Add(".docx");
            officeExt.Add(".ppt");
            officeExt.Add(".pptx");
            officeExt.Add(".xls");
            officeExt.Add(".xlsx");
            officeExt.Add(".txt");
            officeExt.Add(".pdf");
            officeExt.Add(".pps");
            officeExt.Add(".ppsx");
            officeExt.Add(".rtf");
            officeExt.Add(".chm");
            officeExt.Add(".gsp");

            cardExt.Add(".scard");

            htmlExt.Add(".html");
            htmlExt.Add(".htm");
            htmlExt.Add(".mht");

            // cardPackExt feeds only GetFilter. IsSupported and GetWidgetTypeByExt never consult
            // it, so ".card" reports unsupported and maps to Proc3rd through the final else.
            cardPackExt.Add(".card");
        }

        /// <summary>
        /// 获取过滤条件
        /// </summary>
        /// <returns></returns>
        public static string GetFilter()
        {
            // ToArray returns new arrays, so the "*" prefix added below changes only these copies
            // and the lists keep their plain extensions for the lookups. fcurtainExt and geopadExt
            // are not copied, so ".fcrt" never appears in the filter and ".gsp" appears only
            // through the office list.
            string[] img = imgExt.ToArray();
            string[] audio = audioExt.ToArray();
            string[] video = videoExt.ToArray();
            string[] flash = flashExt.ToArray();
            string[] note = noteExt.ToArray();
            string[] card = cardExt.ToArray();
            string[] office = officeExt.ToArray();
            string[] html = htmlExt.ToArray();
            string[] cardPack = cardPackExt.ToArray();

            // The jagged array exists only for the prefix loop. Each inner array is the same
            // object that img, audio and the others refer to, so the joins below see the prefixed
            // values.
            string[][] exrArr = new string[][] { img, audio, video, flash, note, card, office, html, cardPack };

            for (int i = 0; i < exrArr.Length; i++)
            {
                for (int j = 0; j < exrArr[i].Length; j++)
                {
                    // Example: ".jpg" becomes "*.jpg", the wildcard form a file dialog pattern
                    // needs.
                    exrArr[i][j] = "*" + exrArr[i][j];
                }
            }

            // Builds "description|pattern" pairs for a file dialog's Filter. First comes "All
            // (*.*)" with "*.*", then one combined media entry whose pattern joins every copied
            // category with ";". Then comes one entry per category, whose label lists the patterns
            // joined with "," and whose pattern joins them with ";", e.g. "Image Files
            // (*.jpg,*.jpeg,*.png,*.bmp,*.gif)|*.jpg;*.jpeg;*.png;*.bmp;*.gif".
            string filter = "All (*.*)|*.*|素材媒体(*.*)|" + string.Join(";", img) + ";" + string.Join(";", audio) + ";" + string.Join(";", video) + ";" + string.Join(";", flash) + ";" + string.Join(";", card) + ";" + string.Join(";", office) + ";" + string.Join(";", html) + ";" + string.Join(";", cardPack) + ";"+string.Join(";", note) + "|Image Files (" + string.Join(",", img) + ")|" + string.Join(";", img) + "|Audio Files(" + string.Join(",", audio) + ")|" + string.Join(";", audio) + "|Video Files(" + string.Join(",", video) + ")|" + string.Join(";", video) + "|Flash Files (" + string.Join(",", flash) + ")|" + string.Join(";", flash) + "|BBT Card (" + string.Join(",", card) + ")|" + string.Join(";", card) + "|Office Files (" + string.Join(",", office) + ")|" + string.Join(";", office) + "|Html Files (" + string.Join(",", html) + ")|" + string.Join(";", html) + "|CardPack Files (" + string.Join(",", cardPack) + ")|" + string.Join(";", cardPack) + "|Note Files(" + string.Join(",", note) + ")|" + string.Join(";", note);

            return filter;
        }

        /// <summary>
        /// 获取类型
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static WidgetType GetWidgetTypeByExt(string ext)
        {
            // Lower-casing lets ".MP4" match ".mp4"; a null ext throws here. The Proc3rd default
            // covers every extension that no branch claims.
            ext = ext.ToLower();
            WidgetType type = WidgetType.Proc3rd;

            // The order of the tests decides overlaps: an extension found in two lists gets the
            // type of the first list tested.
            if (flashExt.Contains(ext))
            {
                type = WidgetType.Flash;
            }
            else if (fcurtainExt.Contains(ext))
            {
                type = WidgetType.FadeCurtain;
            }
            else if (geopadExt.Contains(ext))
            {
                type = WidgetType.GeoPad;
            }
            else if (imgExt.Contains(ext))
            {
                type = WidgetType.ImageCtrl;
            }
            else if (audioExt.Contains(ext))
            {
                type = WidgetType.Audio;
            }
            else if (videoExt.Contains(ext))
            {
                type = WidgetType.Video;
            }
            else if (noteExt.Contains(ext))
            {
                type = WidgetType.Note;
            }
            else if (cardExt.Contains(ext))
            {
                type = WidgetType.UnknownCard;
            }
            else if (officeExt.Contains(ext) || htmlExt.Contains(ext))
            {
                // Office and HTML files get Proc3rd explicitly, the same value as the unmatched
                // case, so this branch changes no result unless its type is changed.
                type = WidgetType.Proc3rd;
            }
            else
            {
                type = WidgetType.Proc3rd;//其余全部以第三方处理
            }

            return type;
        }
        /// <summary>
        /// 是否支持
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static bool IsSupported(string ext)
        {
            // Returns true when the lowered extension is in any list except cardPackExt; a null
            // ext throws at ToLower.
            ext = ext.ToLower();
            if (flashExt.Contains(ext) || fcurtainExt.Contains(ext) ||
                geopadExt.Contains(ext) || imgExt.Contains(ext) || audioExt.Contains(ext) || videoExt.Contains(ext) || cardExt.Contains(ext) || officeExt.Contains(ext) || htmlExt.Contains(ext) || noteExt.Contains(ext))
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
