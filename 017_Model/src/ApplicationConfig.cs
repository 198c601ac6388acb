/*
 * Static application settings loaded once per process. The static constructor sets built-in
 * defaults, and LoadConfig then overwrites them from Config\AppConfig.xml under the install path.
 * Each property has a private setter, so only that load changes it. A key missing from the file
 * leaves the default, or null, false or 0 for properties without one. The parsed Configuration is
 * kept so that raw keys can be read through AppSettings.
 */
using System;
using System.IO;
using System.Configuration;

namespace Model
{
	public class ApplicationConfig
	{
        /// <summary>
        /// Defaults must be assigned before LoadConfig; in the other order they would overwrite
        /// values read from the file.
        /// </summary>
        static ApplicationConfig()
        {
            ProductID = "bbt";
            ProductVersion = "3.0";
            ProductBranch = PRODUCT_BRANCH_STANDARD;
            Theme = "default";
            LoadConfig();
        }

        #region User Specified Data
        /// <summary>
        /// Known values for ProductBranch. The default is the standard branch, but the file may set
        /// any text.
        /// </summary>
        public const string PRODUCT_BRANCH_STANDARD = "std";
        public const string PRODUCT_BRANCH_LITE = "lite";
        public const string PRODUCT_BRANCH_ENTERPRISE = "ent";
        public const string PRODUCT_BRANCH_STANDALONE = "sngl";
        public const string PRODUCT_BRANCH_EBOOK = "ebook";

        public static string ProductID { get; private set; }
        public static string ProductVersion { get; private set; }
        public static string ProductBranch { get; private set; }
        public static bool IsShowBookStore { get; private set; }
        public static string LocationId { get; private set; }
        public static string Theme { get; private set; }
        public static string UserRegisterUrl { get; private set; }
        public static string UserResetPasswdUrl { get; private set; }
        public static string ResourceCloudUrl { get; private set; }
        public static string EditProfileUrl { get; private set; }
        public static string IntranetEditProfileUrl { get; private set; }
        public static string ModifyPasswordUrl { get; private set; }
        public static string IntranetModifyPasswordUrl { get; private set; }

        /// <summary>
        /// 视野更新周期
        /// </summary>
        public static int BookFileUpdateCycle { get; private set; }

        /// <summary>
        /// 教材更新周期
        /// </summary>
        public static int BookLibraryUpdateCycle { get; private set; }

        public static string IP { get; private set; }

        public static string CloudSSOUrl { get; private set; }

        public static bool IsAutoWriteRegistry { get; private set; }

        #endregion

        /// <summary>
        /// Stays null when the config file is absent, so AppSettings can only be read after a file
        /// was found and opened.
        /// </summary>
        static Configuration _config;

        /// <summary>
        /// Exposes the raw key collection for settings that have no dedicated property.
        /// </summary>
        public static KeyValueConfigurationCollection AppSettings
        {
            get 
            {
                return _config.AppSettings.Settings;
            }
        }

        private static void LoadConfig()
        {
            // Resolves to InstallPath\Config\AppConfig.xml. A missing file is not an error and
            // keeps all the defaults.
            string configPath = System.IO.Path.Combine(DirectoryStructure.InstallPath, "Config", "AppConfig.xml");

            if (!File.Exists(configPath))
                return;

            ExeConfigurationFileMap newMap = new ExeConfigurationFileMap();
            newMap.ExeConfigFilename = configPath;
            // Opens the XML as an exe-style configuration file, so keys come from its appSettings
            // section.
            _config = ConfigurationManager.OpenMappedExeConfiguration(newMap, ConfigurationUserLevel.None);

            if (_config.AppSettings.Settings["ProductID"] != null)
                ProductID = _config.AppSettings.Settings["ProductID"].Value;

            if (_config.AppSettings.Settings["ProductVersion"] != null)
                ProductVersion = _config.AppSettings.Settings["ProductVersion"].Value;

            if (_config.AppSettings.Settings["ProductBranch"] != null)
                ProductBranch = _config.AppSettings.Settings["ProductBranch"].Value;

            if (_config.AppSettings.Settings["IsShowBookStore"] != null)
                IsShowBookStore = bool.Parse(_config.AppSettings.Settings["IsShowBookStore"].Value);

            if (_config.AppSettings.Settings["LocationId"] != null)
                LocationId = _config.AppSettings.Settings["LocationId"].Value;

            if (_config.AppSettings.Settings["Theme"] != null)
                Theme = _config.AppSettings.Settings["Theme"].Value;

            if (_config.AppSettings.Settings["UserTrackServerIP"] != null)
                IP = _config.AppSettings.Settings["UserTrackServerIP"].Value.Replace(@"http://", "");

            if (_config.AppSettings.Settings["UserRegisterUrl"] != null)
                UserRegisterUrl = _config.AppSettings.Settings["UserRegisterUrl"].Value;

            if (_config.AppSettings.Settings["UserResetPasswdUrl"] != null)
                UserResetPasswdUrl = _config.AppSettings.Settings["UserResetPasswdUrl"].Value;

            if (_config.AppSettings.Settings["ResourceCloudUrl"] != null)
                ResourceCloudUrl = _config.AppSettings.Settings["ResourceCloudUrl"].Value;

            if (_config.AppSettings.Settings["CloudSSOUrl"] != null)
                CloudSSOUrl = _config.AppSettings.Settings["CloudSSOUrl"].Value;

            if (_config.AppSettings.Settings["EditProfileUrl"] != null)
                EditProfileUrl = _config.AppSettings.Settings["EditProfileUrl"].Value;

            if (_config.AppSettings.Settings["IntranetEditProfileUrl"] != null)
                IntranetEditProfileUrl = _config.AppSettings.Settings["IntranetEditProfileUrl"].Value;

            if (_config.AppSettings.Settings["ModifyPasswordUrl"] != null)
                ModifyPasswordUrl = _config.AppSettings.Settings["ModifyPasswordUrl"].Value;

            if (_config.AppSettings.Settings["IntranetModifyPasswordUrl"] != null)
                IntranetModifyPasswordUrl = _config.AppSettings.Settings["IntranetModifyPasswordUrl"].Value;

            if (_config.AppSettings.Settings["BookLibraryUpdateCycle"] != null)
            {
                int j;
                // A value that is not an integer leaves j at 0, so the cycle becomes 0, e.g. "7"
                // gives 7 and "abc" gives 0. The same holds for BookFileUpdateCycle below.
                int.TryParse(_config.AppSettings.Settings["BookLibraryUpdateCycle"].Value.ToString().Trim(), out j);
                BookLibraryUpdateCycle = j;
            }
            if (_config.AppSettings.Settings["BookFileUpdateCycle"] != null)
            {
                int j;
                int.TryParse(_config.AppSettings.Settings["BookFileUpdateCycle"].Value.ToString(), out j);
                BookFileUpdateCycle = j;
            }

            if (_config.AppSettings.Settings["AutoWriteRegistry"] != null)
            {
                // Unparseable text yields false, the same result as an absent key.
                bool j=false;
                IsAutoWriteRegistry = false;
                bool.TryParse(_config.AppSettings.Settings["AutoWriteRegistry"].Value, out j);
                IsAutoWriteRegistry = j;
            }
        }
    }
}
