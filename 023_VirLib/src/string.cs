using System;
using System.Linq;

namespace VirLib
{
    public static  class @string
    {
        /// <summary>
        /// 判断字符串是否为Null或者Empty
        /// </summary>
        /// <param name="self">需要被判断的字符串本身</param>
        /// <returns>如果字符串为null或者Empty返回true，否则返回false</returns>
        public static bool IsNullOrEmpty(this string self)
        {
            if (self == null || self.Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 替换sql语句里面top为limit
        /// </summary>
        /// <example>"select top 20 id from aa where id!=0"替换成"select id from aa where id!=0 limit 0, 20"</example>
        /// <param name="str">sql语句</param>
        /// <returns>替换后的sql语句</returns>
        public static string SqlStrTopToLimit(this string str)
        {
            // The match is case-sensitive, so "TOP" passes through unchanged.
            if (str.IndexOf("top") > -1)
            {
                // For "select top 20 id from aa" this gives "select ", " 20 id " and " aa". It
                // relies on "top" and "from" each appearing once.
                String[] fron_end = str.Split(new String[] { "top", "from" }, StringSplitOptions.None);
                // This keeps only digits and dots, so " 20 id " becomes "20", the row count used
                // in "limit 0, 20".
                String front = System.Text.RegularExpressions.Regex.Replace(fron_end[1].ToString(), "[^\\d.\\d]", "");
                String end = fron_end[1].ToString().Replace(front, "");
                return fron_end[0].ToString() + " " + end + " from" + fron_end[2].ToString() + " limit 0, " + front;
            }
            else
                return str;
        }			
    }
}
