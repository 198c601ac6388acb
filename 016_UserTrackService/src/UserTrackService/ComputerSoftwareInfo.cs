/*
 * Lists installed programs by walking the uninstall registry key and, on 64-bit Windows, its
 * Wow6432Node counterpart. Subkeys whose names contain a braced section or "KB" are filtered out.
 * For each remaining subkey it reads DisplayName, DisplayVersion and InstallLocation and appends
 * an item to SoftwaresList, skipping entries without DisplayName. RetrieveSoftwareList appends
 * without clearing, so a second call adds the same entries again.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace UserTrackService
{
    /// <summary>
    /// Collects installed programs from the uninstall registry key into SoftwaresList, sorted by
    /// subkey name. The key is opened through the 64-bit registry view; on a 64-bit system the
    /// Wow6432Node branch is read as well.
    /// </summary>
    public class ComputerSoftwareInfo
    {
        public List<SoftwareInfoItem> SoftwaresList { get; set; }
        /// <summary>
        /// Matches any text between braces, so product-code style names such as "{...}" are
        /// skipped.
        /// </summary>
        private static Regex _rCom = new Regex("\\{.*?\\}");
        /// <summary>
        /// The digits are optional, so any subkey name containing "KB" is excluded, not only hotfix
        /// IDs such as "KB123456".
        /// </summary>
        private static Regex _rHotfix = new Regex("KB(\\d+)?");

        public ComputerSoftwareInfo()
        {
            SoftwaresList = new List<SoftwareInfoItem>();
        }

        internal void RetrieveSoftwareList()
        {
            var subkeys = new List<string> { @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall" };
            if (Environment.Is64BitOperatingSystem)
            {
                // On a 64-bit system the Wow6432Node branch is read as well.
                subkeys.Add(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall");
            }
            foreach (var subkey in subkeys)
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(subkey))
            {
                // Stays empty if all three attempts fail, for instance when OpenSubKey returned
                // null because the key does not exist. That key then contributes nothing.
                string[] subkeyNames = new string[] { };
                // 尝试3次
                for (var tryCount = 0; tryCount < 3; tryCount++)
                {
                    try
                    {
                        subkeyNames = key.GetSubKeyNames();
                        break;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                // Within each key the entries are added in name order, and the main key's entries
                // come before the Wow6432Node ones.
                var querys = from item in subkeyNames
                             where !_rCom.Match(item).Success && !_rHotfix.Match(item).Success
                             orderby item
                             select item;
                if (querys == null)
                {
                    continue;
                }
                foreach (var subString in querys)
                {
                    var software = key.OpenSubKey(subString);
                    try
                    {
                        var softwareName = software.GetValue("DisplayName");
                        // continue still runs the finally block, so the subkey handle is released
                        // for skipped entries too.
                        if (softwareName == null)
                        {
                            continue;
                        }
                        var version = software.GetValue("DisplayVersion");
                        var installPath = software.GetValue("InstallLocation");
                        var infos = new SoftwareInfoItem();
                        infos.Software = softwareName.ToString();
                        // Version and InstallPath remain null when the registry values are absent.
                        if (version != null)
                        {
                            infos.Version = version.ToString();
                        }
                        if (installPath != null)
                        {
                            infos.InstallPath = installPath.ToString();
                        }
                        SoftwaresList.Add(infos);
                    }
                    finally
                    {
                        if (software != null)
                        {
                            software.Dispose();
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// One installed program. Software is always set by RetrieveSoftwareList; the other two may be
    /// null.
    /// </summary>
    public class SoftwareInfoItem
    {
        public string Software { get; set; }
        public string InstallPath { get; set; }
        public string Version { get; set; }
    }
}
