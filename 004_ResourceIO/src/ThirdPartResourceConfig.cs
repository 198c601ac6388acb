/*
 * Holds the third-party resource settings: a string-keyed dictionary of items and a temp folder.
 * GetResourceConfig loads the file with XmlSerializer, then resolves paths against the config
 * file's own folder. An empty TempFolder gets a default, a relative TempFolder becomes absolute,
 * and remote items get their relative CacheDb placed under TempFolder. A missing file or any error
 * gives null, and errors are logged.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Model;
using Utils;

namespace ResourceIO
{
    [Serializable]
    public class ThirdPartResourceConfig
    {
        #region Properties
        private SerializableDictionary<string, ThirdPartResourceConfigItem> resourceList;
        private string _tempFolder;

        public ThirdPartResourceConfig()
        {
            // Starts with an empty dictionary, so a config with no entries still has a non-null
            // ResourceList.
            ResourceList = new SerializableDictionary<string, ThirdPartResourceConfigItem>();
            _tempFolder = "";
        }
        public SerializableDictionary<string, ThirdPartResourceConfigItem> ResourceList
        {
            get { return resourceList; }
            set { resourceList = value; }
        }

        public string TempFolder
        {
            get { return _tempFolder; }
            set { _tempFolder = value; }
        }
        #endregion

        #region Methods
        public static ThirdPartResourceConfig GetResourceConfig(string configFile)
        {
            if (!File.Exists(configFile))
                return null;

            XmlSerializer serializer = new XmlSerializer(typeof(ThirdPartResourceConfig));

            try
            {
                // FileShare.ReadWrite lets the file be read while another process has it open for
                // writing.
                using (Stream stream = new FileStream(configFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    ThirdPartResourceConfig config = (ThirdPartResourceConfig)serializer.Deserialize(stream);
                    string currDirectory = new DirectoryInfo(Path.GetDirectoryName(configFile)).FullName;
                    if (string.IsNullOrEmpty(config.TempFolder))
                    {
                        config.TempFolder = @"..\resources\cache";
                    }
                    // Example: for C:\app\conf\x.xml with no TempFolder, "..\resources\cache"
                    // becomes C:\app\resources\cache. An absolute URI or a rooted path is left as
                    // it is.
                    if (!Uri.IsWellFormedUriString(config.TempFolder, UriKind.Absolute)
                        && !Path.IsPathRooted(config.TempFolder))
                    {
                        config.TempFolder = Path.GetFullPath(Path.Combine(currDirectory, config.TempFolder));
                    }
                    foreach (ThirdPartResourceConfigItem item in config.ResourceList.Values)
                    {
                        // Only items whose Location is an absolute URI have CacheDb rewritten.
                        // With the folder above, "a.db" becomes C:\app\resources\cache\a.db.
                        if (Uri.IsWellFormedUriString(item.Location, UriKind.Absolute) &&
                            !Path.IsPathRooted(item.CacheDb))
                        {
                            item.CacheDb = Path.GetFullPath(Path.Combine(config.TempFolder, item.CacheDb));
                        }
                    }
                    return config;
                }
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(ex);
            }
            return null;
        }
        #endregion
    }
}
