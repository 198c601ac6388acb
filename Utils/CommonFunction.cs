using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Utils
{
    public static class CommonFunction
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        /// <summary>
        /// Deletes the folder with everything in it; a missing folder is left alone.
        /// </summary>
        public static void DeleteDir(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        /// <summary>
        /// Copies the folder srcPath with its files and subfolders to destPath.
        /// </summary>
        public static void CopyDir(string srcPath, string destPath)
        {
            Directory.CreateDirectory(destPath);
            foreach (string file in Directory.GetFiles(srcPath))
                File.Copy(file, Path.Combine(destPath, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(srcPath))
                CopyDir(dir, Path.Combine(destPath, Path.GetFileName(dir)));
        }

        public static IntPtr GetCurrentWindowHandle()
        {
            return Process.GetCurrentProcess().MainWindowHandle;
        }
    }
}
