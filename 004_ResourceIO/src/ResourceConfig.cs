/*
 * Loads the resource store configuration from an XML file, or builds a default one when the file
 * is missing. It turns relative store, database and cache paths into absolute ones based on the
 * config file's folder. Entries are keyed by lower-case category name, and each one lazily creates
 * an IResourceIO proxy matching its category and caches it on the entry. Local stores share
 * database connections through a static, process-wide table keyed by lower-cased file path.
 * GetServerLocation reads the XML directly and skips all of this resolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Xml.Linq;
using Utils;

namespace ResourceIO
{
    [Serializable]
    public class ResourceConfig
    {
        /// <summary>
        /// Static, so every ResourceConfig instance hands out the same connection for the same
        /// database file.
        /// </summary>
        static Dictionary<string, Utils.IDBAccess> dbConenctions = new Dictionary<string, Utils.IDBAccess>();
        public ResourceConfig()
        {
            // XmlSerializer also goes through this constructor, so these are the values left when
            // the XML omits the elements.
            ResourceIoList = new SerializableDictionary<string, ResourceConfigItem>();
            _tempFolder = "";
        }

        private SerializableDictionary<string, ResourceConfigItem> resourceIoList;
        public SerializableDictionary<string, ResourceConfigItem> ResourceIoList
        {
            get
            {
                return resourceIoList;
            }
            set
            {
                resourceIoList = value;
            }
        }
      
        private string _tempFolder;
        public string TempFolder
        {
            get
            {
                return _tempFolder;
            }
            set
            {
                _tempFolder = value;
            }
        }

        [XmlIgnore]
        public string ConfigFile { get; set; }

        /// <summary>
        /// Returns the category of the first entry flagged IsPrimary, in the order the dictionary
        /// yields them, or Remote when none is flagged.
        /// </summary>
        [XmlIgnore]
        public Model.ResourceCategory PrimaryRemoteCategory
        {
            get
            {
                Model.ResourceCategory category = Model.ResourceCategory.Remote;

                foreach (var item in resourceIoList.Values)
                {
                    if (item.IsPrimary)
                    {
                        category = item.Category;
                        break;
                    }
                }
                return category;
            }
        }

        /// <summary>
        /// A missing file yields the default configuration built around the file's folder. Any
        /// exception while reading or resolving is logged and turns into a null result, so callers
        /// must handle null.
        /// </summary>
        public static ResourceConfig GetResourceConfig(string configFile)
        {
            if (!File.Exists(configFile))
            {                
                return GetDefaultResourceConfig(Path.GetDirectoryName(configFile));
            }

            XmlSerializer xmlSer = new XmlSerializer(typeof(ResourceConfig));

            try
            {
                using (Stream readFile = new FileStream(configFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    ResourceConfig serInst = (ResourceConfig)xmlSer.Deserialize(readFile);
                    serInst.ConfigFile = configFile;

                    string parentPath = new DirectoryInfo(Path.GetDirectoryName(configFile)).FullName;

                    // With the config at C:\App\Config\ResourceConfig.xml, an empty TempFolder
                    // becomes ..\resources\cache and then C:\App\resources\cache. An absolute URI
                    // or a rooted path is kept as written.
                    if (string.IsNullOrEmpty(serInst.TempFolder))
                    {
                        serInst.TempFolder = @"..\resources\cache";
                    }
                    if (!Uri.IsWellFormedUriString(serInst.TempFolder, UriKind.Absolute)
                        && !Path.IsPathRooted(serInst.TempFolder))
                    {
                        serInst.TempFolder = Path.GetFullPath(Path.Combine(parentPath, serInst.TempFolder));
                    }

                    foreach (var item in serInst.ResourceIoList.Values)
                    {
                        // Only these five categories count as remote here. Other categories,
                        // including Regional, Provinces and YUN, follow the local path rules below
                        // whenever their Location is not an absolute URI.
                        bool isRemoteItem = false;
                        switch (item.Category)
                        {
                            case Model.ResourceCategory.Remote:
                            case Model.ResourceCategory.mileFen:
                            case Model.ResourceCategory.School:
                            case Model.ResourceCategory.NetDrive:
                            case Model.ResourceCategory.Package:
                                isRemoteItem = true;
                                // A remote entry whose Location is not an absolute URI is logged
                                // but left unchanged, and neither path rule below applies to it,
                                // so its DbFile stays as written.
                                if (!Uri.IsWellFormedUriString(item.Location, UriKind.Absolute))
                                {
                                    if (string.IsNullOrEmpty(item.Location))
                                    {
                                        Utils.LogUtil.Log.Error(String.Format("网盘资源、区域资源、云资源、校本资源 地址格式配置错误,item.Location={0},item.category={1}！", "空或null", item.Category.ToString()));
                                    }
                                    else
                                    {
                                        Utils.LogUtil.Log.Error(String.Format("网盘资源、区域资源、云资源、校本资源 地址格式配置错误,item.Location={0},item.category={1}！", item.Location, item.Category.ToString()));
                                    }
                                }
                                break ;
                            default :
                                isRemoteItem = false;
                                break;
                        }
                        // For a local entry, a relative Location is resolved against the config
                        // folder and DbFile against Location: Location C:\App\resources\ebook with
                        // the default DbFile ..\localresources.dat gives
                        // C:\App\resources\localresources.dat.
                        if (!Uri.IsWellFormedUriString(item.Location, UriKind.Absolute)
                            && !isRemoteItem)
                        {
                            if (!Path.IsPathRooted(item.Location))
                            {
                                item.Location = Path.GetFullPath(Path.Combine(parentPath, item.Location));
                            }
                            item.DbFile = Path.GetFullPath(Path.Combine(item.Location, item.DbFile));
                        }
                        // Entries at a URI keep their database under TempFolder:
                        // C:\App\resources\cache with ..\localresources.dat gives
                        // C:\App\resources\localresources.dat.
                        if (Uri.IsWellFormedUriString(item.Location, UriKind.Absolute) 
                            && !Path.IsPathRooted(item.DbFile))
                        {
                            item.DbFile = Path.GetFullPath(Path.Combine(serInst.TempFolder, item.DbFile));
                        }
                    }

                    return serInst;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(ex);
                return null;
            }            
        }
        /// <summary>
        /// resPath is the config file's folder. TempFolder is set first because CreateItem puts the
        /// database of an entry with an empty location under TempFolder. The ebook, card and
        /// userdiy stores sit in sibling folders under ..\resources. The remote, netdrive and
        /// school entries have no location and are flagged primary.
        /// </summary>
        private static ResourceConfig GetDefaultResourceConfig(string resPath)
        {
            ResourceConfig serInst = new ResourceConfig();            
            ResourceConfigItem item = new ResourceConfigItem();            
            serInst.TempFolder = Path.GetFullPath(Path.Combine(resPath, @"..\resources\cache"));
            string location;

            location = Path.GetFullPath(Path.Combine(resPath, @"..\resources", ResourcePath.GetCategoryName(Model.ResourceCategory.EBook)));
            serInst.CreateItem(location, Model.ResourceCategory.EBook);

            location = Path.GetFullPath(Path.Combine(resPath, @"..\resources", ResourcePath.GetCategoryName(Model.ResourceCategory.Card)));
            serInst.CreateItem(location, Model.ResourceCategory.Card);

            location = Path.GetFullPath(Path.Combine(resPath, @"..\resources", ResourcePath.GetCategoryName(Model.ResourceCategory.UserDiy)));
            serInst.CreateItem(location, Model.ResourceCategory.UserDiy);

            serInst.CreateItem("", Model.ResourceCategory.Remote, true);
            serInst.CreateItem("", Model.ResourceCategory.NetDrive, true);
            serInst.CreateItem("", Model.ResourceCategory.School, true);

            return serInst;
        }

        /// <summary>
        /// The key is the lower-case category name, so there is one key per category.
        /// </summary>
        private void CreateItem(string resPath, Model.ResourceCategory resourceCategory, bool isPrimary = false)
        {
            ResourceConfigItem item = new ResourceConfigItem(resPath, resourceCategory);
            item.IsPrimary = isPrimary;
            // DbFile starts as ..\localresources.dat. A store at C:\App\resources\ebook gets
            // C:\App\resources\localresources.dat. An empty path resolves against TempFolder
            // instead, which here gives the same file.
            item.DbFile = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(resPath) ? TempFolder : resPath, item.DbFile));

            this.ResourceIoList.Add(item.Name, item);            
        }

        public string GetResourceLocation(Model.ResourceCategory category)
        {
            return GetResourceLocation(ResourcePath.GetCategoryName(category));
        }
        /// <summary>
        /// Unknown names give an empty string rather than null.
        /// </summary>
        public string GetResourceLocation(string itemName)
        {
            if (!this.ResourceIoList.ContainsKey(itemName))
            {
                return string.Empty;
            }

            ResourceConfigItem item = this.ResourceIoList[itemName];

            return item.Location;
        }
        /// <summary>
        /// Returns null for an unknown name. The proxy is built on first request and kept on the
        /// entry, so later calls share it; categories the switch does not handle keep returning
        /// null.
        /// </summary>
        public Model.IResourceIO GetResourceProxy(string itemName)
        {
            if (!this.ResourceIoList.ContainsKey(itemName))
            {
                return null;
            }

            ResourceConfigItem item = this.ResourceIoList[itemName];

            if (item.ResourceProxy == null)
            {
                switch (item.Category)
                {
                    case Model.ResourceCategory.Undefined:
                    case Model.ResourceCategory.EBook:
                    case Model.ResourceCategory.Card:
                    case Model.ResourceCategory.UserDiy:
                    case Model.ResourceCategory.Template:
                        // Local stores open, or reuse, the shared connection for the entry's
                        // database file.
                        item.ResourceProxy = new LocalResourceProxy(item.Category, item.Location, GetDbConnection(item.DbFile));
                        break;
                    case Model.ResourceCategory.Remote:
                    case Model.ResourceCategory.School:
                    case Model.ResourceCategory.Regional:
                    case Model.ResourceCategory.Provinces:
                    case Model.ResourceCategory.mileFen:
                        item.ResourceProxy = new RemotalResourceProxy(item.Category, item.Location, TempFolder, item.DbFile);
                        break;
                    case Model.ResourceCategory.NetDrive:
                        // The network disk's handler, at the location of the "netdrive" entry.
                        item.ResourceProxy = new NetDriveResourceProxy(item.Category, TempFolder, item.DbFile);
                        break;
                    case Model.ResourceCategory.YUN:
                        item.ResourceProxy = new YunResourceProxy(item.Category, item.Location, TempFolder, item.DbFile);
                        break;
                    // A package entry builds one NetDrive proxy and stores it on the entries keyed
                    // "milefenpackage" and "package", whichever exist. The requested entry gets it
                    // only when its own key is one of these; otherwise its proxy stays null and
                    // null is returned.
                    case Model.ResourceCategory.Package:
                        {
                            string remoteCateKey = string.Format("{0}{1}", Model.ResourceCategory.mileFen.ToString().ToLower(), Model.ResourceCategory.Package.ToString().ToLower());
                            string publicResKey = string.Format("{0}", Model.ResourceCategory.Package.ToString().ToLower());
                            Model.IResourceIO pkgProxy = new NetDriveResourceProxy(item.Category, TempFolder, item.DbFile);

                            if (this.ResourceIoList.ContainsKey(remoteCateKey))
                            {
                                this.ResourceIoList[remoteCateKey].ResourceProxy = pkgProxy;                                    
                            }
                            if (this.ResourceIoList.ContainsKey(publicResKey))
                            {
                                this.ResourceIoList[publicResKey].ResourceProxy = pkgProxy;
                            }                                                              
                        }
                        break;
                        
                }
            }
            
            return item.ResourceProxy;
        }

        /// <summary>
        /// A missing file is created with the store's tables. Paths that differ only in case share
        /// one connection.
        /// </summary>
        public IDBAccess GetDbConnection(string dbFile)
        {
            // The original-case path is the one opened; only the cache key is lower-cased. A
            // cached null is treated as missing and the database is opened again.
            string dbPath = dbFile;
            dbFile = dbFile.ToLower();

            if (dbConenctions.ContainsKey(dbFile) && dbConenctions[dbFile] != null)
            {
                return dbConenctions[dbFile];
            }

            lock (dbConenctions) 
            {
                dbConenctions[dbFile] = LocalResourceDb.OpenDatabase(dbPath);
            }
            return dbConenctions[dbFile];
        }

        #region 兼容老代码
        /// <summary>
        /// 用于兼容以前从服务端安装获取服务路径的代码
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public static string GetServerLocation(Model.ResourceCategory category)
        {
            // Reads Config\ResourceConfig.xml in the parent of the executing assembly's folder and
            // compares each item key to the lower-case category name, ignoring case. Returns the
            // first match's Location exactly as written, or an empty string when no key matches.
            string path       = string.Empty;
            string parentPath = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).Parent.FullName;
            string filePath   = Path.Combine(parentPath, "Config", "ResourceConfig.xml");
            string catStr     = category.ToString().ToLower();
            XElement xRoot = XElement.Load(filePath);
            List<XElement> listxElement = xRoot.Elements("ResourceIoList").Elements("item").ToList();
            int intCount = listxElement.Count;
            for (int i = 0; i < intCount; i++)
            {
                string strKey = listxElement[i].Element("key").Value;
                if (strKey.ToLower().Equals(catStr))
                {
                    path = listxElement[i].Element("value").Element("ResourceConfigItem").Element("Location").Value;
                    break;
                }
            }
            return path;
        }
        #endregion
    }

    /// <summary>
    /// Entry for one store. The parameterless constructor serves XmlSerializer and sets the
    /// relative defaults that GetResourceConfig resolves later.
    /// </summary>
    [Serializable]
    public class ResourceConfigItem
    {
        public ResourceConfigItem()
        {
            ResourceProxy = null;       
            IsPrimary = false;            
            _dbFile = @"..\localresources.dat";
            _location = @"..\resources";
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one takes Name from the category and Location
        /// as given; only DbFile gets the default.
        /// </summary>
        public ResourceConfigItem(string location, Model.ResourceCategory category)
        {
            string name = ResourcePath.GetCategoryName(category);
            this.Category = category;
            this.IsPrimary = false;
            this.Location = location;
            this.Name = name;
            this.ResourceProxy = null;
            _dbFile = @"..\localresources.dat";
        }

        /// <summary>
        /// Not serialized; GetResourceProxy fills it on demand.
        /// </summary>
        [XmlIgnore]
        public Model.IResourceIO ResourceProxy { get; set; }
        private string _dbFile;
        public string DbFile
        {
            get
            {
                return _dbFile;
            }
            set
            {
                _dbFile = value;
            }
        }
        public string Name { get; set; }

        public Model.ResourceCategory Category { get; set; }

        public bool IsPrimary { get; set; }

        private string _location;
        public string Location
        {
            get { return _location; }
            set
            {
                _location = value;
            }
        }
    }
}
