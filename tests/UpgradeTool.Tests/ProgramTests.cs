/*
 * Runs UpgradeTool.exe under Mono in a temporary copy of the build folder. SMTP is redirected to a
 * local server that stores each received mail as a file. The first test registers the product and
 * checks the sent mail's address and decoded body. The second leaves the product out and expects
 * no mail.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using SmtpServer;
using Xunit;

namespace UpgradeTool.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// The uninstall key the tool reads the product name and version from.
        /// </summary>
        private const string ProductKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\bbt20";

        /// <summary>
        /// Runs UpgradeTool.exe under Mono in a folder of its own, with its SMTP settings pointed at
        /// the given port. Program Files is "" under Mono, so the ini is read from that folder.
        /// </summary>
        private static string Run(int smtpPort)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Creates the folder that the tool reads productinfo.ini from.
            Directory.CreateDirectory(Path.Combine(dir, "lorriRo_IUTS", "IUTS"));
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            string config = Path.Combine(dir, "UpgradeTool.exe.config");
            // Replaces the quoted "25" in the copied config with the local server's port.
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"25\"", "\"" + smtpPort + "\""));
            File.WriteAllText(Path.Combine(dir, "lorriRo_IUTS", "IUTS", "productinfo.ini"),
                "[ProductInfo]\r\nProvince=Anhui|34\r\nCity=Hefei|01\r\nVillage=Shushan\r\nSchool=No1 Primary School of Shushan\r\nRegisterDate=3/15/2020 10:30:00\r\n");
            var start = new ProcessStartInfo("mono", "UpgradeTool.exe") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
            using (Process tool = Process.Start(start))
            {
                // Standard output is read to the end before WaitForExit so a full pipe cannot
                // block the child process.
                string output = tool.StandardOutput.ReadToEnd();
                tool.WaitForExit();
                Directory.Delete(dir, true);
                return output;
            }
        }

        [Fact]
        public void MailsTheReportOfTheInstalledProduct()
        {
            string mailDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            using (var smtp = new SmtpStandIn(0, mailDir))
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey))
                {
                    // The version 2.1 written here appears in the expected serial "bbt2.1std-…".
                    key.SetValue("DisplayName", "Classroom");
                    key.SetValue("DisplayVersion", "2.1");
                }
                try
                {
                    Assert.Contains("Send information succeed!", Run(smtp.Port));
                }
                finally
                {
                    Registry.LocalMachine.DeleteSubKeyTree(ProductKey, false);
                }
            }
            // Exactly one mail file must have arrived.
            string mail = File.ReadAllText(Directory.GetFiles(mailDir).Single());
            Assert.Contains("support@mail.example", mail);
            // Everything after the first blank line is the body. Convert.FromBase64String skips
            // the leading CR LF pairs left in the substring.
            string body = Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("\r\n\r\n"))));
            Assert.Contains("Anhui|34", body);
            Assert.Contains("No1 Primary School of Shushan", body);
            // The serial number: product, registry version and branch, then the MD5 of CPU, disk
            // and MAC serials, which WMI leaves empty under Mono.
            Assert.Contains("bbt2.1std-" + Utils.MD5Helper.Encrypt(""), body);
        }

        [Fact]
        public void WithoutTheProductInTheRegistryNothingIsSent()
        {
            string mailDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            using (var smtp = new SmtpStandIn(0, mailDir))
            {
                // Without the product key the tool reports failure, and the mail folder stays
                // empty.
                Assert.Contains("Gather information failed!", Run(smtp.Port));
            }
            Assert.Empty(Directory.GetFiles(mailDir));
        }
    }
}
