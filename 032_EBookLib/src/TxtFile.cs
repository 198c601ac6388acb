/*
 * Writes text to a file, replacing its contents, and reads a file back. Reading returns an empty
 * string when the file is missing or when reading its contents fails.
 */
using System;
using System.IO;

namespace EBookLib
{
    public class TxtFile
    {
        public static void Write(string filePath, string text)
        {
            if (!File.Exists(filePath))
            {
                File.Create(filePath).Close();
            }
            StreamWriter sw = new StreamWriter(filePath, false);
            sw.Write(text);
            sw.Close();
        }

        public static string Read(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return "";
            }
            string text = "";
            // The false argument turns off byte-order-mark detection, so the reader decodes with
            // its default UTF-8 encoding.
            StreamReader sr = new StreamReader(filePath, false);
            try
            {
                text = sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(string.Format("文件{0}读取失败，可能是因为文件内容为空",filePath),ex);
            }
            sr.Close();
            return text;
        }
    }
}
