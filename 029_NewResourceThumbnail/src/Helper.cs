/*
 * Text helpers for fitting resource names into limited space: GetStrLen measures a string by its
 * encoded byte count rather than its character count, and ShortedStr uses that measure to keep a
 * head and a tail of about half the budget each around an ellipsis.
 */
using System;
using System.Linq;
using System.Text;
using Model;
using System.Windows;
using System.Windows.Media.Animation;
using WhiteboardModel;

namespace NewResourceThumbnail
{
    public static class Helper
    {
        /// <summary>
        /// 获取字符串或者汉字的长度
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int GetStrLen(string str)
        {
            // Null and empty strings both measure 0.
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            int len = str.Length;
            try
            {
                // Counts bytes under Encoding.Default, so a character that encodes to several
                // bytes adds more than one; if encoding throws, the character count taken above is
                // returned.
                byte[] byteArray = Encoding.Default.GetBytes(str);
                len = byteArray.Length;
            }
            catch (Exception err)
            {
                Logger.Log.Error(string.Format("ResourceLibraryHelper GetStrLen 错误,str={0}.", str) + ",Error[{0}].", err);
            }
            return len;
        }


        /// <summary>
        /// 将字符串截短,并在中间用...代替
        /// </summary>
        /// <param name="str"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string ShortedStr(string str, int len)
        {
            StringBuilder strBuilder = new StringBuilder();
            string subStrHead = string.Empty;
            string subStrTail = string.Empty;

            int strLen = str.Length;

            // A string already within len bytes comes back unchanged.
            if (GetStrLen(str) <= len)
                return str;

            // Finds the shortest prefix of at least len / 2 bytes; with len 6, "abcdefghij" stops
            // at "abc".
            for (int i = 0; i < strLen; i++)
            {
                subStrHead = str.Substring(0, i);
                if (GetStrLen(subStrHead) >= len / 2)
                {
                    strBuilder.Append(subStrHead);
                    break;
                }
            }
            strBuilder.Append("...");
            // Mirrors the head search from the end, so the same example takes "hij" and returns
            // "abc...hij", three characters longer than len.
            for (int i = strLen - 1; i > 0; i--)
            {
                subStrTail = str.Substring(i, strLen - i);
                if (GetStrLen(subStrTail) >= len / 2)
                {
                    strBuilder.Append(subStrTail);
                    break;
                }
            }
            return strBuilder.ToString();
        }
    }
}
