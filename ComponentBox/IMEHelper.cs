using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Utils;

namespace ComponentBox
{
    /// <summary>
    /// Opens and closes on-screen keyboards: input programs started beside the application or
    /// from the system path, by name ("osk", the system's keyboard, when none is given).
    /// </summary>
    public class IMEHelper
    {
        private static readonly IMEHelper instance = new IMEHelper();
        private readonly List<string> openedKeyboards = new List<string>();

        public static IMEHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The window of the keyboard last opened, zero while none is open.
        /// </summary>
        public IntPtr KeyboardHandle { get; private set; }

        /// <summary>
        /// Opens the keyboard (or finds it running) and puts the window that types, owner, just
        /// below it.
        /// </summary>
        public void OpenScreenKeyboard(IntPtr owner, string keyboard)
        {
            string name = keyboard ?? "osk";
            Process process = StartProgram(name);
            if (process == null)
            {
                return;
            }
            lock (openedKeyboards)
            {
                if (!openedKeyboards.Contains(name))
                {
                    openedKeyboards.Add(name);
                }
            }
            try
            {
                process.WaitForInputIdle(3000);
                process.Refresh();
                KeyboardHandle = process.MainWindowHandle;
            }
            catch (InvalidOperationException ex)
            {
                Logger.Log.Error("IMEHelper.OpenScreenKeyboard Error[{0}]", ex.Message);
            }
            if (owner != IntPtr.Zero && KeyboardHandle != IntPtr.Zero)
            {
                NativeMethods.SetWindowPos(owner, KeyboardHandle, 0, 0, 0, 0, 3u); //SWP_NOSIZE | SWP_NOMOVE
            }
        }

        public void CloseAllKeyboard()
        {
            lock (openedKeyboards)
            {
                foreach (string name in openedKeyboards)
                {
                    CloseProgram(name);
                }
                openedKeyboards.Clear();
            }
            KeyboardHandle = IntPtr.Zero;
        }

        /// <summary>
        /// The running process of that name, else one started from name.exe beside the
        /// application, else from the system path; null when none can be started.
        /// </summary>
        internal static Process StartProgram(string name)
        {
            Process[] running = Process.GetProcessesByName(name);
            if (running.Length > 0)
            {
                return running[0];
            }
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".exe");
            try
            {
                return Process.Start(File.Exists(file) ? file : name + ".exe");
            }
            catch (Exception ex)
            {
                Logger.Log.Error("IMEHelper.StartProgram {0} Error[{1}]", name, ex.Message);
                return null;
            }
        }

        internal static void CloseProgram(string name)
        {
            foreach (Process process in Process.GetProcessesByName(name))
            {
                try
                {
                    process.Kill();
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("IMEHelper.CloseProgram {0} Error[{1}]", name, ex.Message);
                }
            }
        }
    }
}
