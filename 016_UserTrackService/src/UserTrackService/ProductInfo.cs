/*
 * Holds registration details for one product installation and loads them once from the
 * [ProductInfo] section of an ini file through the Win32 GetPrivateProfileString call.
 * GetProductInfoInstance returns a process-wide instance built on the first call with
 * double-checked locking. Later calls return that same object, whatever path they pass. The
 * instance is mutable and shared, so values one caller assigns are seen by every other holder.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace UserTrackService
{
    [Serializable]
    public class ProductInfo
    {
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public string ProductName { get; set; }
        public string ProductInfoPath { get; set; }
        public string ProductID { get; set; }
        public string ProductVersion { get; set; }
        public string ProductBranch { get; set; }
        public string ServerAddress { get; set; }
        public string School { get; set; }
        public string Grade { get; set; }
        public string Class { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Village { get; set; }
        public string DongleSN { get; set; }
        public string SoftwareSN { get; set; }
        public string RegisterDate { get; set; }
        public string ClientSN { get; set; }

        public ProductInfo()
        {
        }

        /// <summary>
        /// Reads one key into a 500-character buffer. A missing key or file yields the "" default,
        /// values longer than the buffer come back truncated, and a failing native call also leaves
        /// "".
        /// </summary>
        private static string GetPropertyString(string iniFilePath, string blockName, string propertyName)
        {
            StringBuilder temp = new StringBuilder(500);
            try
            {
                GetPrivateProfileString(blockName, propertyName, string.Empty, temp, 500, iniFilePath);
            }
            catch (Exception) { }
            return temp.ToString();
        }

        public static ProductInfo GetProductInfoInstance(string iniFilePath)
        {
            // The unlocked test skips the lock once the instance exists. The second test inside
            // the lock keeps two racing first calls from both building an instance.
            if (infoInstance == null)
            {
                lock (lockObj)
                {
                    if (infoInstance == null)
                    {
                        var instance = new ProductInfo();
                        // Without the file, the cached instance has every property null, including
                        // ProductInfoPath, and it stays cached for later calls.
                        if (!System.IO.File.Exists(iniFilePath))
                        {
                            infoInstance = instance;
                            return infoInstance;
                        }
                        instance.ProductInfoPath = iniFilePath;
                        instance.Province = GetPropertyString(iniFilePath, "ProductInfo", "Province");
                        instance.City = GetPropertyString(iniFilePath, "ProductInfo", "City");
                        instance.School = GetPropertyString(iniFilePath, "ProductInfo", "School");
                        instance.Class = GetPropertyString(iniFilePath, "ProductInfo", "Class");
                        instance.Village = GetPropertyString(iniFilePath, "ProductInfo", "Village");
                        instance.Grade = GetPropertyString(iniFilePath, "ProductInfo", "Grade");
                        instance.ServerAddress = GetPropertyString(iniFilePath, "ProductInfo", "ServerAddress");
                        var date = GetPropertyString(iniFilePath, "ProductInfo", "RegisterDate");
                        try
                        {
                            if (!String.IsNullOrEmpty(date))
                            {
                                // Reorders a month/day/year value with a time part: "M/D/YYYY
                                // hh:mm:ss" splits into four parts and becomes "YYYY-M-D
                                // hh:mm:ss". With fewer than four parts the index throws, the
                                // catch ignores it, and the raw text is kept.
                                string[] mDate = date.Split(new char[] { '/', ' ', '-' });
                                date = string.Format("{0}-{1}-{2} {3}", mDate[2], mDate[0], mDate[1], mDate[3]);
                            }
                        }
                        catch (Exception) { }
                        instance.RegisterDate = date;
                        infoInstance = instance;
                    }
                }
            }
            return infoInstance;
        }
        private static object lockObj = new object();
        /// <summary>
        /// Marked volatile so a thread that skips the lock sees the fully built instance.
        /// </summary>
        private static volatile ProductInfo infoInstance;
    }
}
