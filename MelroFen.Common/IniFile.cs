using System.Text;
using System.Runtime.InteropServices;
using System.Windows;

namespace MelroFen.Common
{
    /// <summary>   
    /// 声明INI文件的写操作函数 WritePrivateProfileString()  
    /// 声明INI文件的读操作函数 GetPrivateProfileString()
    /// </summary>   
    public class IniFile
    {
        public string path;

        /// <summary>
        /// Writes through the Windows private-profile API. A null Value removes the key, and a null
        /// Key removes the whole section.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);
        
        /// <summary>   
        /// 构造方法   
        /// </summary>   
        /// <param name="INIPath">文件路径</param>   
        public IniFile(string INIPath)
        {
            // A path without a directory is looked up in the Windows directory, not the working
            // directory.
            path = INIPath;
        }

        /// <summary>   
        /// 写INI文件   
        /// </summary>   
        /// <param name="Section">项目名称(如 [TypeName] )</param>   
        /// <param name="Key">键</param>   
        /// <param name="Value">值</param>   
        public void IniWriteValue(string Section, string Key, string Value)
        {
            IniFile.WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>   
        /// 读取INI文件   
        /// </summary>   
        /// <param name="Section">项目名称(如 [TypeName] )</param>   
        /// <param name="Key">键</param>   
        public string IniReadValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(255);
            // The buffer holds 255 characters including the terminator, so values longer than 254
            // characters come back cut. A missing section or key returns the empty default.
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }
    }
}
