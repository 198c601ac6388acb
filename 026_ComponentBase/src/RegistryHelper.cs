/*
 * Static helpers over HKEY_LOCAL_MACHINE that create a subkey, write a string value, read a
 * comma-separated value as an array, and check by name, ignoring letter case, whether a subkey or
 * value exists under a path. Create, set and get turn any exception into a status (false, 0 or
 * null). The two search methods let exceptions from opening the key reach the caller. All paths
 * are relative to the HKLM root.
 */
using System;
using Microsoft.Win32;

namespace ComponentBase
{
    public static class RegistryHelper
    {
        /// <summary>
        /// 创建注册表项
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CreateItemRegEdit(string path)
        {
            // CreateSubKey also opens a key that already exists, so true means the key is present
            // afterwards; access or path errors give false.
            try
            {
                RegistryKey theSubKey = Microsoft.Win32.Registry.LocalMachine;
                theSubKey.CreateSubKey(path);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 设置注册表项
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int SetValueRegEdit(string path, string name, string value)
        {
            // Returns 1 after a successful write and 0 on any exception, including a missing key,
            // where OpenSubKey returns null and SetValue then throws; the value is stored as a
            // string.
            try
            {
                RegistryKey theSubKey = Microsoft.Win32.Registry.LocalMachine;
                RegistryKey subSubKey = theSubKey.OpenSubKey(path, true);
                subSubKey.SetValue(name, value);
            }
            catch (Exception e)
            {
                return 0;//没权限写
            }
            return 1;//正常写
        }

        /// <summary>
        /// 得到注册表项
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string[] getValueRegEdit(string path, string name)
        {
            string[] result;
            // The value is converted to text and split on commas without trimming, so "a, b"
            // yields "a" and " b"; a missing key or value ends in the catch and returns null.
            try
            {
                RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
                RegistryKey software = hklm.OpenSubKey(path);
                result = software.GetValue(name).ToString().Split(new char[] { ',' });
            }
            catch (Exception e)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// 查找注册表项
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool SearchItemRegEdit(string path, string name)
        {
            string[] nameSpace; ;
            RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;//定义要操作的根节点
            // Only direct child key names are compared, each uppercased along with the argument,
            // so "Foo" matches "FOO"; a missing path returns false.
            RegistryKey software = hklm.OpenSubKey(path);

            if (software == null)//检查要访问的路径，路径不存在返回空
            {
                return false;
            }
            nameSpace = software.GetSubKeyNames();
            foreach (string str in nameSpace)
            {
                if (str.ToUpper() == name.ToUpper())//检查匹配项是否存在
                {
                    hklm.Close();
                    return true;
                }
            }
            hklm.Close();
            return false;
        }

        /// <summary>
        /// 查找注册表键
        /// </summary>
        /// <param name="path"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SearchValueRegEdit(string path, string value)
        {
            string[] valueSpace; ;
            RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;//定义要操作的根节点 
            // Compares value names, not their data, in the same case-insensitive way; a missing
            // path returns false.
            RegistryKey software = hklm.OpenSubKey(path);
            if (software == null)
            {
                return false;
            }
            valueSpace = software.GetValueNames();
            foreach (string str in valueSpace)
            {
                if (str.ToUpper() == value.ToUpper())//检查匹配项是否存在
                {
                    hklm.Close();
                    return true;
                }
            }
            hklm.Close();
            return false;
        }
    }

}
