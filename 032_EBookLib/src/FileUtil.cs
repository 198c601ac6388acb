/*
 * Picks a file name that no existing file in the directory uses, by appending or incrementing a
 * numeric "_N" suffix before the extension. It returns the bare file name, not a full path.
 */
using System;
using System.IO;

namespace EBookLib
{
    public class FileUtil
    {
        /// <summary>
        /// 如果文件存在，则创建一个唯一的文件名
        /// </summary>
        /// <param name="dir">目录</param>
        /// <param name="fileName">文件名</param>
        /// <returns>唯一的文件名</returns>
        public static string CreateUniqueFileName(string dir, string fileName)
        {
            string fullFileName = Path.Combine(dir, fileName);
            //扩展名
            string extension = Path.GetExtension(fileName);
            //不含扩展名的文件名
            string noExtentionName = Path.GetFileNameWithoutExtension(fileName);

            if (File.Exists(fullFileName))
            {
                //以'_'分隔字符串，取最后一段
                int index = noExtentionName.LastIndexOf('_');
                // With no underscore, "a.txt" is retried as "a_2.txt".
                if (index < 0)
                {
                    //文件名中没有'_'
                    string secondName = noExtentionName + "_2" + extension;
                    return CreateUniqueFileName(dir, secondName);
                }

                string suffix = noExtentionName.Substring(index + 1);
                int number = 0;
                // A numeric suffix is counted up until the name is free, e.g. "page_3.png" tries
                // "page_4.png", then "page_5.png".
                if (Int32.TryParse(suffix, out number))
                {
                    number++;
                    fileName = noExtentionName.Substring(0, index) + "_" + number + extension;
                    while (File.Exists(Path.Combine(dir, fileName)))
                    {
                        number++;
                        fileName = noExtentionName.Substring(0, index) + "_" + number + extension;
                    }
                    return fileName;
                }

                // A non-numeric suffix such as "my_file.txt" is retried as "my_file_2.txt", which
                // takes the numeric branch if that name also exists.
                string uniqueName = Path.GetFileNameWithoutExtension(fileName) + "_2" + extension;
                return CreateUniqueFileName(dir, uniqueName);
            }
            return fileName;
        }
    }
}
