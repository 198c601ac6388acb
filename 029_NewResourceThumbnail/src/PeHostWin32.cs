/*
 * Declares the user32 calls and constants used to read the cursor position in screen coordinates
 * and to change a window's extended style bits.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NewResourceThumbnail
{
    public class PeHostWin32
    {
        /// <summary>
        /// Two 32-bit fields in X, Y order, matching the native layout that GetCursorPos fills.
        /// </summary>
        public struct POINT
        {
            public Int32 X;
            public Int32 Y;
            public POINT(Int32 x, Int32 y)
            {
                this.X = x;
                this.Y = y;
            }
        }

        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to select the extended style.
        /// </summary>
        public static int GWL_EXSTYLE = -20;
        public static int WS_EX_LAYERED = 0x00080000;
        public static int WS_EX_TRANSPARENT = 0x00000020;
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int newVal);
    }
}
