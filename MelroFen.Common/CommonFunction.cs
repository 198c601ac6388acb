using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace MelroFen.Common
{
    public class CommonFunction
    {
        /// <summary>
        /// The running processes with this name (file name without extension).
        /// </summary>
        public static Process[] FindProcess(string processName)
        {
            Process[] found = Process.GetProcessesByName(processName);
            if (found.Length > 0 || Type.GetType("Mono.Runtime") == null)
                return found;
            // Under Mono a managed program runs as "mono": find its .exe on the command line.
            return Process.GetProcesses().Where(p => IsMonoRunning(p.Id, processName)).ToArray();
        }

        private static bool IsMonoRunning(int pid, string processName)
        {
            try
            {
                return File.ReadAllText("/proc/" + pid + "/cmdline").Split('\0').Skip(1)
                    .Any(a => string.Equals(Path.GetFileName(a), processName + ".exe", StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts appPath with args; under Mono a managed .exe is started through mono.
        /// Returns false when it could not be started.
        /// </summary>
        public static bool WinExecEx(string appPath, string args, ProcessWindowStyle style)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(appPath, args);
                if (Type.GetType("Mono.Runtime") != null && string.Equals(Path.GetExtension(appPath), ".exe", StringComparison.OrdinalIgnoreCase))
                {
                    info = new ProcessStartInfo("mono", string.Format("\"{0}\" {1}", appPath, args));
                }
                info.UseShellExecute = false;
                info.WindowStyle = style;
                info.CreateNoWindow = style == ProcessWindowStyle.Hidden;
                info.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(appPath));
                return Process.Start(info) != null;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("WinExecEx " + appPath, ex);
                return false;
            }
        }
    }
}
