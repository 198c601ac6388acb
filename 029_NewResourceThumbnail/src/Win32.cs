/*
 * Declares user32's RegisterDeviceNotification and the device-interface filter it takes, laid out
 * sequentially so the filter can be marshalled to native memory.
 */
using System;
using System.Runtime.InteropServices;

namespace NewResourceThumbnail
{
    /// <summary>
    /// user32's device-change registration (DEV_BROADCAST_DEVICEINTERFACE).
    /// </summary>
    static class Win32
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class DevBroadcastDeviceinterface
        {
            /// <summary>
            /// Stays 0 unless the caller sets it; the Win32 API requires the structure's byte size
            /// here before registering.
            /// </summary>
            public int dbcc_size;
            public int dbcc_devicetype = 5; // DBT_DEVTYP_DEVICEINTERFACE
            public int dbcc_reserved;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }

        /// <summary>
        /// The filter goes in as an IntPtr, so the structure must be marshalled to unmanaged memory
        /// first; the API returns a null handle on failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, int flags);
    }
}
