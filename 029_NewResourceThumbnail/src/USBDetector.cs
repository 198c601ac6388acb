/*
 * Watches device-change window messages and reports USB device-interface arrivals and removals
 * through StateChanged. RegisterDeviceNotification must be called with a window handle so that the
 * system sends these notifications to that window. HwndHandler has the signature of a WPF
 * HwndSource hook and forwards each message to ProcessWinMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace NewResourceThumbnail
{
    class USBDetector
    {
        const int WmDevicechange = 0x0219;
        const string USBClassID = "A5DCBF10-6530-11D2-901F-00C04FB951ED";

        #region event

        public event EventHandler<USBStateChangedEventArgs> StateChanged;

        #endregion event

        public IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            this.ProcessWinMessage(msg, wParam, lParam);
            // Returning zero without setting handled leaves the message for other hooks and for
            // the window procedure.
            return IntPtr.Zero;
        }

        public void ProcessWinMessage(int msg, IntPtr wParam, IntPtr lParam)
        {
            // Messages other than WM_DEVICECHANGE, and device-change events other than arrival and
            // remove-complete, are ignored, and nothing is raised when StateChanged has no
            // subscribers.
            if (msg == WmDevicechange)
            {
                switch (wParam.ToInt32())
                {
                    case 0x8000: /*DBT_DEVICEARRIVAL*/
                        if (StateChanged != null)
                        {
                            // Offset 4 in the broadcast header is the device type field, so only
                            // device-interface notifications raise the event.
                            if (Marshal.ReadInt32(lParam, 4) == 2) //DBT_DEVTYP_DEVICEINTERFACE
                            {
                                new USBStateChangedEventArgs(USBState.Arrival).Raise(this, ref StateChanged);
                            }
                        }
                        break;
                    case 0x8004: /*DBT_DEVICEREMOVECOMPLETE*/
                        if (StateChanged != null)
                        {
                            if (Marshal.ReadInt32(lParam, 4) == 2) //DBT_DEVTYP_DEVICEINTERFACE
                            {
                                new USBStateChangedEventArgs(USBState.Removed).Raise(this, ref StateChanged);
                            }
                        }
                        break;
                }
            }

        }

        public IntPtr RegisterDeviceNotification(IntPtr hwnd)
        {
            Win32.DevBroadcastDeviceinterface deviceInterface;
            deviceInterface = new Win32.DevBroadcastDeviceinterface();
            // The struct's marshalled size goes into dbcc_size, and the same size is used for the
            // unmanaged buffer hwndRecipient, which receives a copy of the filter before
            // registration.
            int size = Marshal.SizeOf(deviceInterface);
            deviceInterface.dbcc_size = size;
            deviceInterface.dbcc_reserved = 0;

            deviceInterface.dbcc_classguid = new Guid(USBClassID).ToByteArray();
            IntPtr hwndRecipient = Marshal.AllocHGlobal(size);      // Allocate memory for that structure
            Marshal.StructureToPtr(deviceInterface, hwndRecipient, true);   // Copy DeviceInterface structure into that memory

            IntPtr handle = Win32.RegisterDeviceNotification(hwnd, hwndRecipient, 0x00000004 | 0x00000000);

            return handle;
        }
    }
}
