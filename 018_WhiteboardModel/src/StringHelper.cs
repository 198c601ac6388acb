/*
 * Measures and shortens display strings by encoded byte length rather than character count.
 * GetStrLen supplies the byte count, and ShortedStr uses it both to decide whether to cut and to
 * size the kept head and tail.
 */
using System.Text;
using System;

namespace WhiteboardModel {
    /// <summary>
    ///页面库帮助类
    /// </summary>
    public static class StringHelper {
        /// <summary>
        /// 得到字符串长度，一个汉字为2个长度字符，英文数字为1个长度字符
        /// </summary>
        /// <param name="str">要获取长度的字符串</param>
        /// <returns>字符串的长度</returns>
        public static int GetStrLen(string str) {
            // Null and empty both count as 0.
            if (string.IsNullOrEmpty(str)) {
                return 0;
            }
            int strLen = str.Length;
            try {
                // Encoding.Default is the system ANSI code page, so on a double-byte code page
                // "ab中" gives 4 while ASCII text gives its character count. If encoding fails, the
                // character count is kept.
                byte[] bytesValue = System.Text.Encoding.Default.GetBytes(str);
                strLen = bytesValue.Length;
            }
            catch (Exception ex) {
                Logger.Log.Error(string.Format("ResourceLibraryHelper GetStrLen 错误,str={0}.", str) + ",Error[{0}].", ex);
            }
            return strLen;
        }

        /// <summary>
        /// 缩短超长字符串，缩短后只保留首尾两截
        /// </summary>
        /// <param name="str">要缩短的字符串</param>
        /// <param name="len">缩短后的长度</param>
        /// <returns>返回被缩短的字符串</returns>
        public static string ShortedStr(string str, int len) {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb1 = new StringBuilder();
            string left = string.Empty;
            string right = string.Empty;
            // str must not be null: its Length is read before any check.
            int strLen = str.Length;
            if (GetStrLen(str) <= len) {
                return str;
            }

            // Finds the shortest prefix whose byte length reaches len / 2. At i = 0 the prefix is
            // empty, so len 0 or 1 keeps no head.
            for (int i = 0; i < strLen; i++) {
                left = str.Substring(0, i);
                if (GetStrLen(left) >= len / 2) {
                    sb.Append(left);
                    sb1.Append(left);
                    break;
                }
            }
            sb.Append("...");
            // Finds the shortest suffix reaching len / 2 in the same way. For example,
            // "abcdefghij" with len 6 keeps "abc" and "hij" and returns "abc...hij".
            for (int i = strLen - 1; i > 0; i--) {
                right = str.Substring(i, strLen - i);
                if (GetStrLen(right) >= len / 2) {
                    sb.Append(right);
                    sb1.Append(right);
                    break;
                }
            }

            // If the kept head and tail together rebuild the whole input, the original string is
            // returned without the ellipsis.
            if (!sb1.ToString().Equals(str)) {
                return sb.ToString();
            }
            else {
                return str;
            }
        }
    }
}
