/*
 * Measures strings by their byte count in the system's default encoding, and shortens long ones by
 * keeping a head and a tail joined by "...".
 */
using System;
using System.Linq;
using System.Text;

namespace EBookLib
{
    public static class StringHelper
    {
        /// <summary>
        /// 长度，中文2个字符
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int GetStrLen(string str)
        {
            // Counts bytes under Encoding.Default, so the result depends on the system code page,
            // e.g. 2 per Chinese character with a double-byte code page. If encoding throws, the
            // character count is kept.
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }

            int b = str.Length;
            try
            {
                byte[] strArr = Encoding.Default.GetBytes(str);
                b = strArr.Length;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(string.Format("ResourceLibraryHelper GetStrLen 错误,str={0}.", str) + ",Error[{0}].", ex);
            }

            return b;
        }
        /// <summary>
        /// 截断字符串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string ShortedStr(string str, int len)
        {
            StringBuilder resultStr = new StringBuilder();
            StringBuilder orgStr = new StringBuilder();

            string tempStr = string.Empty;
            string tempStrAfter = string.Empty;
            int orginalLen = str.Length;
            // Returns str unchanged when it already fits; a null str throws at str.Length above.
            if (GetStrLen(str) <= len)
            {
                return str;
            }

            for (int i = 0; i < orginalLen; i++)
            {
                tempStr = str.Substring(0, i);
                // The head is the shortest prefix of at least len/2 bytes, and the tail is the
                // shortest suffix of the same size. Example with single-byte text: "abcdefghij"
                // with len 6 gives "abc" + "..." + "hij".
                if (GetStrLen(tempStr) >= (len / 2))
                {
                    resultStr.Append(tempStr);
                    orgStr.Append(tempStr);
                    break;
                }
            }

            resultStr.Append("...");

            for (int i = orginalLen - 1; i > 0; i--)
            {
                tempStrAfter = str.Substring(i, orginalLen - i);
                if (GetStrLen(tempStrAfter) >= (len / 2))
                {
                    resultStr.Append(tempStrAfter);
                    orgStr.Append(tempStrAfter);
                    break;
                }
            }

            // When head and tail together rebuild the whole string, str is returned without the
            // ellipsis.
            if (!orgStr.ToString().Equals(str))
            {
                return resultStr.ToString();
            }
            else
            {
                return str;
            }
        }
    }
}
