/*
 * Checks by process name whether programs are running and ends them, using
 * Process.GetProcessesByName, which takes names without an extension. Each method scans the system
 * afresh and keeps no state between calls.
 */
using System;
using System.Diagnostics;

namespace ResourcesUpgrade
{
    public class ProcessMutexCheck
    {
        /// <summary>
        /// 判断指定名称的进程是否存在
        /// </summary>
        /// <param name="processName">进程名称</param>
        /// <param name="processNumber">进程数量</param>
        /// <returns>进程存在则返回true,否则返回false</returns>
       public bool CheckProcessRuning(string processName, int processNumber)
        {
            bool flag = false;
            Process[] proccessList = Process.GetProcessesByName(processName);
            // True only when at least processNumber instances run; with 2, a single instance gives
            // false.
            if (proccessList.Length >= processNumber)
            {
                flag = true;        
            }
            return flag;
        }
       /// <summary>
       /// 检测多个进程是否存在.
       /// </summary>
       /// <param name="processNames">进程名称列表.</param>
       /// <returns>进程是否存在.</returns>
        public bool CheckProcessRuning(string[] processNames)
        {
            bool flag = false;
            // Stops at the first name with any running instance.
            for (int i = 0, iLength = processNames.Length; i < iLength; i++)
            {
                string _processName = processNames[i];
                Process[] proccessList = Process.GetProcessesByName(_processName);
                if (proccessList.Length >= 1)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }
        public bool ProcessKill(string[] processNames)
        {
            bool flag = false;
            try
            {
                // Kills every instance of the first name found running, then stops, so later names
                // are left alone. The result is true once a process is found, even if a Kill
                // throws; that error is only logged.
                for (int i = 0, iLength = processNames.Length; i < iLength; i++)
                {
                    string _processName = processNames[i];
                    Process[] proccessList = Process.GetProcessesByName(_processName);
                    if (proccessList.Length >= 1)
                    {
                        flag = true;
                        foreach (Process p in proccessList)
                        {
                            p.Kill();
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("ProcessKill Error[{0}].", new object[] { ex.Message });
            }
            return flag;
        }

    }
}
