/*
 * Takes an icon path and an extension on the command line, waits for Enter, then registers or
 * updates that extension's icon in the registry. Afterwards it ends the first running process
 * named explorer. Any exception prints a failure line instead.
 */
using System;
using System.Linq;

namespace RegResourceIcon
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                string extendName = string.Empty;
                string icopath = string.Empty;
                // Expects exactly two arguments, the icon path first and then an extension such as
                // ".txt"; any other count exits with no output.
                if (args.Length != 2) return;
                if (!string.IsNullOrEmpty(args[0]))
                {
                    icopath = args[0];
                }
                if (!string.IsNullOrEmpty(args[1]))
                {
                    extendName = args[1];
                }
                Console.ReadLine();
                FileTypeRegInfo fileTypeRegInfo = new FileTypeRegInfo(extendName);

                fileTypeRegInfo.ExtendName = extendName;
                fileTypeRegInfo.IcoPath = icopath;

                Console.Write("----------------------开始注册---------------------------");
                //注册关联文件类型
                if (!FileTypeRegister.FileTypeRegistered(extendName))
                {
                    // RegisterFileType returns early for an existing key, so existing extensions
                    // are sent to UpdateFileTypeRegInfo instead.
                    FileTypeRegister.RegisterFileType(fileTypeRegInfo);
                }
                else
                {
                    FileTypeRegister.UpdateFileTypeRegInfo(fileTypeRegInfo);
                }

                Console.Write("----------------------注册成功---------------------------");
                System.Diagnostics.Process[] pareprocess = System.Diagnostics.Process.GetProcesses();

                // ProcessName omits the ".exe" suffix and Equals is case-sensitive, so only an
                // exact "explorer" matches.
                var prog = pareprocess.Where(proc => proc.ProcessName.Equals("explorer")).FirstOrDefault();
                if (prog != null)
                {
                    prog.Kill();
                }
            }
            catch (Exception)
            {
                Console.Write("----------------------注册失败---------------------------");
            }
        }
    }
}
