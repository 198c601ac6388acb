/*
 * Associates a file extension with an icon under HKEY_CLASSES_ROOT. The extension key's default
 * value names a class key, and that class key's DefaultIcon default value holds the icon path.
 * Whether the extension key already exists decides between skipping registration and allowing an
 * update.
 */
using Microsoft.Win32;
using System;

namespace RegResourceIcon
{
    public class FileTypeRegister
    {
        // 注册指定文文件类型
        public static void RegisterFileType(FileTypeRegInfo regInfo)
        {
            // 是否已经注册过此类型
            if (FileTypeRegistered(regInfo.ExtendName))
            {
                return;
            }
            // Drops the first character and upper-cases the rest, so ".txt" becomes
            // "TXT_FileType"; an empty extension makes Substring throw.
            string regPath = regInfo.ExtendName.Substring(1, regInfo.ExtendName.Length - 1).ToUpper() + "_FileType";
            //在HKEY_CLASS_ROOT下创建扩展名子项
            RegistryKey regKey = Registry.ClassesRoot.CreateSubKey(regInfo.ExtendName);
            // The empty name writes the key's default value.
            regKey.SetValue("", regPath);

            regKey.Close();

            //在HKEY_CLASS_ROOT下创建XXX_FileType子项
            RegistryKey regKeyParent = Registry.ClassesRoot.CreateSubKey(regPath);

            //创建default Icon子项
            RegistryKey regKeySub = regKeyParent.CreateSubKey("DefaultIcon");
            regKeySub.SetValue("", regInfo.IcoPath);

            regKeyParent.Close();
        }

        //更新文件类型的注册信息
        public static bool UpdateFileTypeRegInfo(FileTypeRegInfo regInfo)
        {
            //尚未注册的ExtName
            if (!FileTypeRegistered(regInfo.ExtendName))
            {
                return false;
            }

            string extName = regInfo.ExtendName;
            string regPath = extName.Substring(1, extName.Length - 1).ToUpper() + "_FileType";
            RegistryKey regKeyParent = Registry.ClassesRoot.CreateSubKey(regPath);
            // Creates the class key or its DefaultIcon subkey if missing, since only the
            // extension key was checked.
            RegistryKey regKeySub = regKeyParent.CreateSubKey("DefaultIcon");
            regKeySub.SetValue("", regInfo.IcoPath);

            regKeyParent.Close();
            return true;
        }
        //检测是否已经注册此类文件
        public static bool FileTypeRegistered(string extendName)
        {

            // The extension key merely existing counts as registered; neither its value nor the
            // class key is checked.
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(extendName);
            if (regKey != null)
            {
                return true;
            }
            return false;
        }
    }
}
