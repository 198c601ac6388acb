/*
 * Reports whether the running system is a Windows NT-family release at or above a given version.
 * It compares the major and minor numbers of Environment.OSVersion with fixed thresholds. On any
 * platform other than Win32NT every property is false. Each getter reads the version afresh;
 * nothing is cached.
 */
using System;
using System.Windows;
using System.Security.Principal;

namespace NewResourceThumbnail.Common
{
    public class SystemVersionHelper
    {
        public static bool IsWindows2000OrNewer
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && !(Environment.OSVersion.Version.Major < 5); }
        }


        public static bool IsWindowsXpOrNewer
        {
            // XP is version 5.1, so any major of 6 or more passes, and major 5 needs a minor of at
            // least 1.
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && (Environment.OSVersion.Version.Major >= 6 || Environment.OSVersion.Version.Major == 5 && !(Environment.OSVersion.Version.Minor < 1)); }
        }


        public static bool IsWindowsVistaOrNewer
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && !(Environment.OSVersion.Version.Major < 6); }
        }

        public static bool IsWindows7OrNewer
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && (Environment.OSVersion.Version.Major > 6 || Environment.OSVersion.Version.Major == 6 && !(Environment.OSVersion.Version.Minor < 1)); }
        }

        public static bool IsWindows8OrNewer
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && (Environment.OSVersion.Version.Major > 6 || Environment.OSVersion.Version.Major == 6 && !(Environment.OSVersion.Version.Minor < 2)); }
        }

    }
    
}
