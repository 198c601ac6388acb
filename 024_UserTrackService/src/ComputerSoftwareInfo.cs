/*
 * Builds a list of installed programs from the Uninstall registry key under HKEY_LOCAL_MACHINE. On
 * a 64-bit OS it reads both the 32-bit and 64-bit registry views. On a 32-bit OS it reads only the
 * 32-bit view. The constructor creates SoftwaresList empty, and RetrieveSoftwareList appends one
 * SoftwareInfoItem to it for each accepted subkey that has a DisplayName. The list is never
 * cleared, so each call adds to whatever is already there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using Utils;

namespace UserTrackService
{
    public class ComputerSoftwareInfo
    {
        /// <summary>
        /// Matches any brace-enclosed text, so subkeys whose names contain such a segment are
        /// skipped.
        /// </summary>
        static Regex _rCom = new Regex(@"\{.*?\}");
        /// <summary>
        /// The digits are optional, so any subkey name containing "KB" is skipped.
        /// </summary>
        static Regex _rHotfix = new Regex(@"KB(\d+)?");

        public ComputerSoftwareInfo()
        {
            SoftwaresList = new List<SoftwareInfoItem>();
        }

        public List<SoftwareInfoItem> SoftwaresList { get; set; }

        internal void RetrieveSoftwareList()
        {
           var regKeyPath= @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            if (System.Environment.Is64BitOperatingSystem)
                regKeyPath = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            // The Registry64 view always opens the plain Uninstall path. The Registry32 view opens
            // regKeyPath, which is the Wow6432Node path on a 64-bit OS.
            foreach (var view in System.Environment.Is64BitOperatingSystem ? new[] { RegistryView.Registry32, RegistryView.Registry64 } : new[] { RegistryView.Registry32 })
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(view == RegistryView.Registry64 ? @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall" : regKeyPath))
            {
                var subKeys = new string[0];
                // Tries up to three times. If every attempt throws, subKeys stays empty and this
                // view adds nothing.
                for (var i = 0; i < 3; i++)
                {
                    try
                    {
                        subKeys = key.GetSubKeyNames(); 
                       break;
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log.Debug("RetrieveSoftwareList error", ex);
                    }
               }

                //计算机已安装的软件列表
                var list = from item in subKeys where (_rCom.Match(item).Success == false) && (_rHotfix.Match(item).Success == false) orderby item select item;

                if (list == null)
                {
                    return ;
                }


                foreach (var item in list)
                {
                    using (RegistryKey eKey = key.OpenSubKey(item))
                    {
                        var obj1 = eKey.GetValue("DisplayName");
                        // Subkeys without a DisplayName are not listed. DisplayVersion and
                        // InstallLocation are optional, and when absent they leave the matching
                        // property null.
                        if (obj1 == null)
                            continue;
                       var version= eKey.GetValue("DisplayVersion");
                       var installPath= eKey.GetValue("InstallLocation"); 

                        var item1 = new SoftwareInfoItem();
                        item1.Software = obj1.ToString();
                        if (version != null)
                            item1.Version = version.ToString();
                        if(installPath!=null)
                            item1.InstallPath=installPath.ToString();

                        SoftwaresList.Add(item1);
                    }                   
                   
                }
            }
        }
    }

    public class SoftwareInfoItem
    {
        public string Software { get; set; }
        public string InstallPath { get; set; }
        public string Version { get; set; }
    }
}
