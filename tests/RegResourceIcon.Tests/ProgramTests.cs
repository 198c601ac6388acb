/*
 * Tests that the registration program writes an extension's file class and DefaultIcon icon into
 * HKEY_CLASSES_ROOT. Run calls the program's entry point in-process with redirected console
 * streams. Each test uses a random extension and deletes both keys in finally.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace RegResourceIcon.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Invokes Main through reflection and captures everything it prints. A newline is supplied
        /// on standard input so a wait for Enter returns, and both console streams are restored
        /// even if Main throws.
        /// </summary>
        private static string Run(params string[] args)
        {
            MethodInfo main = typeof(FileTypeRegister).Assembly.EntryPoint;
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            var output = new StringWriter();
            Console.SetIn(new StringReader(Environment.NewLine));
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }

        [Fact]
        public void RegistersThenUpdatesTheIconOfAnExtension()
        {
            // A random extension avoids clashing with real ones. Its class key is derived from it,
            // e.g. ".mfab12cd34" gives "MFAB12CD34_FileType".
            string ext = ".mf" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string classKey = ext.Substring(1).ToUpper() + "_FileType";
            try
            {
                // The success message must be printed, and the extension's default value must name
                // the class key.
                Assert.Contains("注册成功", Run("/icons/a.ico", ext));
                Assert.Equal(classKey, Registry.ClassesRoot.OpenSubKey(ext).GetValue(""));
                Assert.Equal("/icons/a.ico", Registry.ClassesRoot.OpenSubKey(classKey + "\\DefaultIcon").GetValue(""));

                // Registering again updates the existing icon value.
                Assert.Contains("注册成功", Run("/icons/b.ico", ext));
                Assert.Equal("/icons/b.ico", Registry.ClassesRoot.OpenSubKey(classKey + "\\DefaultIcon").GetValue(""));
            }
            finally
            {
                // Passing false means an absent key is not an error during cleanup.
                Registry.ClassesRoot.DeleteSubKeyTree(ext, false);
                Registry.ClassesRoot.DeleteSubKeyTree(classKey, false);
            }
        }

        [Fact]
        public void SetsTheIconOfAnExtensionWhoseClassKeyIsMissing()
        {
            string ext = ".mf" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string classKey = ext.Substring(1).ToUpper() + "_FileType";
            try
            {
                // The extension key exists but has no class key, so the program must create the
                // class key itself.
                Registry.ClassesRoot.CreateSubKey(ext).Close();

                Assert.Contains("注册成功", Run("/icons/a.ico", ext));
                Assert.Equal("/icons/a.ico", Registry.ClassesRoot.OpenSubKey(classKey + "\\DefaultIcon").GetValue(""));
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree(ext, false);
                Registry.ClassesRoot.DeleteSubKeyTree(classKey, false);
            }
        }

        [Fact]
        public void WrongArgumentCountDoesNothing()
        {
            // With a single argument the program prints nothing.
            Assert.Equal(string.Empty, Run("/icons/a.ico"));
        }
    }
}
