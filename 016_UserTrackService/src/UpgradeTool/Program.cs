/*
 * Console entry point that gathers registration details for one installed product and mails them
 * to support. Main first calls GetRegisterProductInfo, which fills the shared static productInfo
 * from an ini file, appSettings, the uninstall registry key and a hardware fingerprint. It sends
 * the email only when a product name was found in the registry.
 */
using System;
using System.Configuration;
using System.IO;
using UserTrackService;

namespace UpgradeTool
{
    class Program
    {
        /// <summary>
        /// Shared by all methods below. It stays null until GetRegisterProductInfo assigns it, and
        /// GetInstallationInfo writes into it, so that method must run after the assignment.
        /// </summary>
        static ProductInfo productInfo;
        static ComputerInfo hardwareInfo;
        static void GetRegisterProductInfo()
        {
            // Any exception in these steps is swallowed, leaving productInfo with whatever fields
            // were set before the failure.
            try
            {
                // No ~32 writing for 64bit
                string programFilesInPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                if (string.IsNullOrEmpty(programFilesInPath))
                {
                    // Win2003 x86 no such special folder
                    programFilesInPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                }
                var productInfoPath = Path.Combine(programFilesInPath, "lorriRo_IUTS", "IUTS", "productinfo.ini");
                productInfo = ProductInfo.GetProductInfoInstance(productInfoPath);
                productInfo.ProductID = "bbt";
                // This appSettings value is provisional. GetInstallationInfo overwrites
                // ProductVersion with the registry DisplayVersion, or with "" when that value is
                // absent.
                productInfo.ProductVersion = ConfigurationManager.AppSettings["ProductVersion"];
                productInfo.ProductBranch = ConfigurationManager.AppSettings["ProductBranch"];
                // A missing ProductBranch key yields null, which becomes "std"; an empty value is
                // kept as empty.
                if(productInfo.ProductBranch ==  null)
                {
                    productInfo.ProductBranch = "std";
                }
                // Also replaces ProductInfoPath with the registry InstallDir;
                // GetProductInfoInstance had set it to the ini path.
                GetInstallationInfo();
                hardwareInfo = new ComputerInfo();
                hardwareInfo.RetrieveComputerInfo();
                string network = "";
                // With no IP-enabled adapter the MAC part stays empty, and the fingerprint rests
                // on the CPU and disk serials alone.
                if(hardwareInfo.NetworkCards.Count > 0)
                {
                    network = hardwareInfo.NetworkCards[0].Mac;
                }
                // Example: ID "bbt", version "2.0" and branch "std" give "bbt2.0std-", followed by
                // the MD5 helper's output for the concatenated CPU serial, disk serial and MAC.
                productInfo.ClientSN = string.Format("{0}{1}{2}-{3}", productInfo.ProductID, productInfo.ProductVersion, productInfo.ProductBranch, 
                        Utils.MD5Helper.Encrypt(hardwareInfo.CPU.SN + hardwareInfo.HardDisk.SN + network)); // 客户端序列号，防止牌子机多个产品重复
            }
            catch(Exception)
            {
            }
        }

        private static void GetInstallationInfo()
        {
            const string regPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\bbt20";

            var installPath = Utils.Register.GetRegValue(regPath, "InstallDir");
            productInfo.ProductInfoPath = (installPath == null) ? "" : installPath.ToString();
            var name = Utils.Register.GetRegValue(regPath, "DisplayName");
            productInfo.ProductName = (name == null) ? "" : name.ToString();
            var version = Utils.Register.GetRegValue(regPath, "DisplayVersion");
            productInfo.ProductVersion = (version == null) ? "" : version.ToString();
        }

        static void Main(string[] args)
        {
            Console.WriteLine("Detecting the information of product...");

            GetRegisterProductInfo();
            // ProductName comes only from the registry DisplayName, so an empty name means the
            // uninstall key or that value was not found.
            if(!string.IsNullOrEmpty(productInfo.ProductName))
            {
                Console.WriteLine("Gather information succeed, start sending information...");
                if (EMail.SendMail(productInfo))
                {
                    Console.WriteLine("Send information succeed!");
                }
                else
                {
                    Console.WriteLine("Send information failed!");
                }
            }
            else
            {
                Console.WriteLine("Gather information failed!");
            }
        }
    }
}
