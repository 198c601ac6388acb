using System;
using System.Configuration;
using System.IO;

namespace MelroFen.Common
{
    /// <summary>
    /// Reads appSettings from a config file of its own (ConfigFile) instead of the program's.
    /// </summary>
    public class CustomConfig
    {
        public string ConfigFile { get; set; }

        /// <summary>
        /// Returns the value of key converted to T, or defaultValue when the file or key is missing.
        /// </summary>
        public T GetAppSetting<T>(string key, T defaultValue)
        {
            if (string.IsNullOrEmpty(ConfigFile) || !File.Exists(ConfigFile))
                return defaultValue;
            ExeConfigurationFileMap map = new ExeConfigurationFileMap { ExeConfigFilename = ConfigFile };
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            KeyValueConfigurationElement item = config.AppSettings.Settings[key];
            if (item == null)
                return defaultValue;
            return (T)Convert.ChangeType(item.Value, typeof(T));
        }
    }
}
