/*
 * Loads product and location settings from an INI file once per process and hands out that single
 * cached ProductInfo. GetProductInfoInstance uses double-checked locking on lockObj and the
 * volatile infoInstance. It reads each value from the "ProductInfo" section through
 * GetPropertyString, which wraps the Win32 GetPrivateProfileString call. The path passed by the
 * first call decides the cached result, and later calls return that result whatever path they
 * pass.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using Utils;
namespace UserTrackService
{
    [Serializable]
    public class ProductInfo
    {
        public ProductInfo()
        { }

        /// <summary>
        /// This field is read outside the lock in GetProductInfoInstance, so it is volatile to make
        /// the write done inside the lock visible to other threads.
        /// </summary>
        private static volatile ProductInfo infoInstance = null;

        /// <summary>
        /// 要查询的Ini文件的完整路径
        /// </summary>
        public string ProductInfoPath { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public string ProductID { get; set; }
        /// <summary>
        /// 产品版本号
        /// </summary>
        public string ProductVersion { get; set; }
        /// <summary>
        /// 产品分支号
        /// </summary>
        public string ProductBranch { get; set; }
        /// <summary>
        /// 默认服务器地址
        /// </summary>
        public string ServerAddress { get; set; }
        /// <summary>
        /// 学校
        /// </summary>
        public string School { get; set; }

        /// <summary>
        /// 年级
        /// </summary>
        public string Grade { get; set; }

        /// <summary>
        /// 班级
        /// </summary>
        public string Class { get; set; }

        /// <summary>
        /// 省份
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 城市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// 区县
        /// </summary>
        public string Village { get; set; }

        /// <summary>
        /// 加密锁序列号
        /// </summary>
        public string DongleSN { get; set; }

        /// <summary>
        /// 授权码序列号
        /// </summary>
        public string SoftwareSN { get; set; }

        /// <summary>
        /// 注册时间
        /// </summary>
        public string RegisterDate { get; set; }

        /// <summary>
        /// 声明用于读取ini文件的函数
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="def"></param>
        /// <param name="retVal"></param>
        /// <param name="size"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(
            string section,
            string key,
            string def,
            StringBuilder retVal,
            int size,
            string filePath);

        /// <summary>
        /// Returns the value text, or an empty string when the key or file is missing, because that
        /// is the default passed in. The 500-character buffer caps the value length, so longer
        /// values come back truncated. Exceptions from the call are logged and the empty buffer is
        /// returned.
        /// </summary>
        private static string GetPropertyString(string iniFilePath, string blockName, string propertyName)
        {
            var sb = new StringBuilder(500);
            try
            {
                GetPrivateProfileString(blockName, propertyName, string.Empty, sb, sb.Capacity,  iniFilePath);

            }
            catch (Exception ex)
            {
                LogUtil.Log.Debug(string.Format("读取productinfo.ini错误！属性名：{2}    ex.GetType().Name:{0}\r\nex.StackTrace:{1}", ex.GetType().Name, ex.StackTrace, propertyName), ex);
            }

            return sb.ToString();
        }

        private static object lockObj = new object();

        public static ProductInfo GetProductInfoInstance(string iniFilePath)
        {
            // The first check skips the lock once the instance exists. The second check inside the
            // lock stops two threads that both saw null from loading twice.
            if (infoInstance == null)
            {
                lock (lockObj)
                {
                    if (infoInstance == null)
                    {
                        var instance = new ProductInfo();
                        // When the file does not exist, an empty instance with every property null
                        // is still cached and returned to all later calls.
                        if (File.Exists(iniFilePath))
                        {
                            // Only the location fields, ServerAddress and RegisterDate are filled
                            // here. The ID, version, branch and serial-number properties keep
                            // their defaults.
                            instance.ProductInfoPath = iniFilePath;
                            instance.Province = GetPropertyString(iniFilePath, "ProductInfo", "Province");
                            instance.City = GetPropertyString(iniFilePath, "ProductInfo", "City");
                            instance.School = GetPropertyString(iniFilePath, "ProductInfo", "School");
                            instance.Class = GetPropertyString(iniFilePath, "ProductInfo", "Class");
                            instance.Village = GetPropertyString(iniFilePath, "ProductInfo", "Village");
                            instance.Grade = GetPropertyString(iniFilePath, "ProductInfo", "Grade");
                            instance.ServerAddress = GetPropertyString(iniFilePath, "ProductInfo", "ServerAddress");
                            var registerDate = GetPropertyString(iniFilePath, "ProductInfo", "RegisterDate");
                            try
                            { 
                            // Reorders a month/day/year time value into year-month-day time.
                            // Splitting "M/D/Y h:m:s" on '/', ' ' and '-' gives [M, D, Y, h:m:s],
                            // which is formatted as "Y-M-D h:m:s". A value with fewer than four
                            // parts throws IndexOutOfRangeException, which the empty catch
                            // swallows, leaving the raw text in RegisterDate.
                            if(!string.IsNullOrEmpty(registerDate))
                            { var necessaryInfo=registerDate.Split('/',' ','-');                             
                                registerDate=string.Format("{0}-{1}-{2} {3}",necessaryInfo[2],necessaryInfo[0],necessaryInfo[1],necessaryInfo[3]);
                            }
                            }
                            catch(Exception){}
                            instance.RegisterDate =registerDate;
                        }
                        infoInstance = instance;
                    }
                }
            }

            return infoInstance;
        }
    }
}
