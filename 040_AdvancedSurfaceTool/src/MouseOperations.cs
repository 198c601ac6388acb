using System;
using System.Runtime.InteropServices;

namespace AdvancedSurfaceTool
{
    [Flags]
    public enum MouseEventFlags
    {
        LeftDown = 0x00000002,
        LeftUp = 0x00000004
    }

    /// <summary>
    /// Moves the system cursor and sends mouse clicks, so a click on the surface reaches the
    /// window beneath it (click-through).
    /// </summary>
    public static class MouseOperations
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct MousePoint
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out MousePoint lpMousePoint);

        [DllImport("user32.dll", EntryPoint = "ShowCursor")]
        private static extern int NativeShowCursor(bool bShow);

        [DllImport("user32.dll")]
        private static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo);

        public static void SetCursorPosition(int x, int y)
        {
            SetCursorPos(x, y);
        }

        public static MousePoint GetCursorPosition()
        {
            MousePoint currentMousePoint;
            if (!GetCursorPos(out currentMousePoint))
            {
                currentMousePoint = new MousePoint();
            }
            return currentMousePoint;
        }

        public static void ShowCursor(bool show)
        {
            NativeShowCursor(show);
        }

        /// <summary>
        /// Sends the button event at the cursor's current position (no move).
        /// </summary>
        public static void MouseEvent(MouseEventFlags value)
        {
            mouse_event((int)value, 0, 0, 0, 0);
        }
    }
}
