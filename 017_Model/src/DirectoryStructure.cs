/*
 * Resolves the folder layout the application uses at run time. Each path is computed on first read
 * and cached in a static field. Most paths sit under InstallPath, which defaults to the parent of
 * the folder holding this assembly; a few come from Program Files, the registry or the application
 * config. Because derived paths are cached independently, InstallPath and Resources_BasePath must
 * be assigned before any path built from them is first read, or the earlier value stays in use.
 * Some getters create their folder on disk as a side effect.
 */
using System;
using System.IO;
using System.Configuration;
using System.Reflection;
using Utils;
using Logger;

namespace Model
{
    /// <summary>
    /// 路径结构配置
    /// </summary>
    public static class DirectoryStructure
    {
        #region Field

        /// <summary>
        /// An empty or whitespace value in these backing fields means "not yet resolved", so a
        /// getter recomputes on each read until it stores a non-blank value.
        /// </summary>
        private static string _sysProgramPath = string.Empty;
        private static string _installPath = string.Empty;
        private static string _binPath = string.Empty;
        private static string _addinPath = string.Empty;
        private static string _shellPath = string.Empty;
        private static string _logPath = string.Empty;
        private static string _tempPath = string.Empty;
        private static string _cachePath = string.Empty;
        private static string _resourcesPath = string.Empty;
        private static string _themesPath = string.Empty;
        private static string _userDataPath = string.Empty;
        private static string _modulesPath = string.Empty;
        private static string _engineBinPath = string.Empty;
        private static string _toolsPath = string.Empty;
        private static string _lorriroImePath = string.Empty;
        private static string _configPath = string.Empty;

        private static string _resources_BasePath = string.Empty;
        private static string _subjecttoolPath = string.Empty;
        private static string _poemPath = string.Empty;
        private static string _mattsPath = string.Empty;
        private static string _virLabPath = string.Empty;
        private static string _whiteboardResourceTempPath = string.Empty; 

        #endregion

        #region Properties
        /// <summary>
        /// _cardPluginPath starts null rather than empty; IsNullOrWhiteSpace treats both the same,
        /// so CardPluginPath still resolves it lazily like the others.
        /// </summary>
        private static string _cardPluginPath;
        
        /// <summary>
        /// 系统程序路径
        /// </summary>
        public static string SysProgramPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_sysProgramPath))
                {
                    // The 32-bit Program Files folder is preferred. GetFolderPath returns an empty
                    // string when that folder is not defined on the system, and in that case the
                    // plain Program Files folder is used.
                    string progpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86);
                    if (string.IsNullOrEmpty(progpath))
                    {
                        progpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
                    }
                    _sysProgramPath = progpath;
                }
                return _sysProgramPath;
            }
        }

        /// <summary>
        /// 模块安装根路径
        /// </summary>
        public static string InstallPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_installPath))
                {
                    // InstallPath is the parent of the folder holding this assembly. If the
                    // assembly is C:\App\bin\Model.dll, the directory is C:\App\bin and
                    // InstallPath is C:\App.
                    string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    //截去最后一层目录
                    path = Path.GetDirectoryName(path);
                    _installPath = path;
                }
                return _installPath;
            }
            // Assigning a blank value clears the override, so the next read recomputes from the
            // assembly location. Paths already cached from the old InstallPath, such as LogPath or
            // TempPath, do not follow a new value.
            set { _installPath = value; }
        }

        /// <summary>
        /// bin路径
        /// </summary>
        public static string BinPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_binPath))
                {
                    // BinPath is the folder holding this assembly itself, one level below the
                    // default InstallPath, and it ignores any InstallPath override.
                    _binPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                }
                return _binPath;
            }
        }

        /// <summary>
        /// 插件路径
        /// </summary>
        public static string AddinPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_addinPath))
                {
                    // Example: with InstallPath C:\App this caches C:\App\addin. ShellPath,
                    // LogPath, TempPath, ToolsPath, ConfigPath, ThemesPath, ModulesPath,
                    // CardPluginPath and EngineBinPath follow the same pattern with their own
                    // folder names, and none of them create the folder.
                    _addinPath = Path.Combine(InstallPath, "addin");
                }
                return _addinPath;
            }
        }

        /// <summary>
        /// shell路径
        /// </summary>
        public static string ShellPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_shellPath))
                {
                    _shellPath = Path.Combine(InstallPath, "AppShell");
                }
                return _shellPath;
            }
        }

        /// <summary>
        /// 日志路径
        /// </summary>
        public static string LogPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_logPath))
                {
                    _logPath = Path.Combine(InstallPath, "log");
                }
                return _logPath;
            }
        }


        /// <summary>
        /// 临时路径
        /// </summary>
        public static string TempPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_tempPath))
                {
                    _tempPath = Path.Combine(InstallPath, "temp");
                }
                return _tempPath;
            }
        }

        /// <summary>
        /// 小工具路径
        /// </summary>
        public static string ToolsPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_toolsPath))
                {
                    _toolsPath = Path.Combine(InstallPath, "Tools");
                }
                return _toolsPath;
            }
        }

        /// <summary>
        /// 输入法路径
        /// </summary>
        public static string LorriRoImePath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_lorriroImePath))
                {
                    // Built from ToolsPath rather than InstallPath, so it sits one level deeper,
                    // inside the Tools folder.
                    _lorriroImePath = Path.Combine(ToolsPath, "LorriRoIme");
                }
                return _lorriroImePath;
            }
        }

        /// <summary>
        /// 配置文件路径
        /// </summary>
        public static string ConfigPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_configPath))
                {
                    _configPath = Path.Combine(InstallPath, "Config");
                }
                return _configPath;
            }
        }

        /// <summary>
        /// 缓存目录
        /// </summary>
        public static string CachePath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_cachePath))
                {
                    // When the SystemCachePath app setting is non-blank, it overrides the default
                    // and is used exactly as written; otherwise the cache lives at
                    // InstallPath\cache.
                    string value = ConfigurationManager.AppSettings["SystemCachePath"];
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        _cachePath = Path.Combine(InstallPath, "cache");
                    }
                    else
                    {
                        _cachePath = value;
                    }
                    // The folder is created only on first resolution; later reads return the
                    // cached path without checking the disk again.
                    if (!Directory.Exists(_cachePath))
                    {
                        Directory.CreateDirectory(_cachePath);
                    }

                }

                return _cachePath;
            }
        }

        /// <summary>
        /// 资源路径
        /// </summary>
        public static string ResourcesPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_resourcesPath))
                {
                    // A registry value under the current user's hive takes precedence. Any
                    // exception thrown while reading it is caught and ignored, which leaves the
                    // field blank.
                    try
                    {
                        //先读取注册表，取ResourcePath的值
                        object rp = Register.GetRegValue("HKEY_CURRENT_USER\\Software\\lorriRo Info BELTARA\\BBT", "ResourcePath");
                        // A non-null value is used through its string form; if that string is
                        // blank, the fallback below still applies.
                        if (rp != null)
                        {
                            //修改资源路径
                            _resourcesPath = rp.ToString();
                        }
                    }
                    catch (Exception)
                    {
                    }

                    if (string.IsNullOrWhiteSpace(_resourcesPath))
                    {
                        // Fallback when no usable registry value was found, e.g. C:\App\resources.
                        _resourcesPath = Path.Combine(InstallPath, "resources");
                    }

                }
                return _resourcesPath;
            }
            set
            {
                // An assigned value is used as is; assigning a blank one makes the next read
                // consult the registry again.
                _resourcesPath = value;
            }
        }


        /// <summary>
        /// 主题路径
        /// </summary>
        public static string ThemesPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_themesPath))
                {
                    _themesPath = Path.Combine(InstallPath, "themes");
                }
                return _themesPath;
            }
        }

        /// <summary>
        /// 用户数据路径
        /// </summary>
        public static string UserDataPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_userDataPath))
                {
                    // The folder name is today's date in yyyy-MM-dd form, fixed at first read. A
                    // process running past midnight therefore keeps using the first day's folder.
                    // The folder is created if missing.
                    string today = DateTime.Today.ToString("yyyy-MM-dd");
                    _userDataPath = Path.Combine(InstallPath, "userdata", today);
                    if (!Directory.Exists(_userDataPath))
                    {
                        Directory.CreateDirectory(_userDataPath);
                    }
                }
                return _userDataPath;
            }
        }

        /// <summary>
        /// 模块路径
        /// </summary>
        public static string ModulesPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_modulesPath))
                {

                    _modulesPath = Path.Combine(InstallPath, "modules");
                }
                return _modulesPath;
            }
        }

        /// <summary>
        /// 卡片路径
        /// </summary>
        public static string CardPluginPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_cardPluginPath))
                {

                    _cardPluginPath = Path.Combine(InstallPath, "AdvancedCard");
                }
                return _cardPluginPath;
            }
        }

        /// <summary>
        /// 语音引擎路径
        /// </summary>
        public static string EngineBinPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_engineBinPath))
                {
                    _engineBinPath = Path.Combine(InstallPath, "engine");
                }
                return _engineBinPath;
            }
        }


        /// <summary>
        /// Root for the base-resource folders. SubjectToolPath and VirLabPath are built under it,
        /// so set it before either of those is first read.
        /// </summary>
        public static string Resources_BasePath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_resources_BasePath))
                {
                    _resources_BasePath = Path.Combine(InstallPath, "resources_base");
                }
                return _resources_BasePath;
            }
            set { _resources_BasePath = value; }
        }

        public static string SubjectToolPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_subjecttoolPath))
                {
                    // Example: with the default base, this is
                    // InstallPath\resources_base\subjecttool. A blank assignment restores this
                    // default on the next read.
                    _subjecttoolPath = Path.Combine(Resources_BasePath, "subjecttool");
                }
                return _subjecttoolPath;
            }
            set { _subjecttoolPath = value; }
        }

        public static string PoemPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_poemPath))
                {
                    // There is no default: until a non-blank value has been assigned, the getter
                    // returns an empty string and caches nothing.
                    return string.Empty;
                }
                return _poemPath;
            }
            set
            {
                // Each assignment is logged, but null, empty or whitespace values are ignored, so
                // once set the path cannot be cleared back to empty.
                Log.Info("poemPath === {0}", value);
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrWhiteSpace(value))
                {
                    _poemPath = value;
                }
            }
        }

        public static string MattsPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_mattsPath))
                {
                    return string.Empty;
                }
                return _mattsPath;
            }
            set
            {
                // Same rules as PoemPath: every assignment is logged, blank values are ignored,
                // and the getter returns an empty string until the first set.
                Log.Info("mattsPath === {0}", value);
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrWhiteSpace(value))
                {
                    _mattsPath = value;
                }
            }
        }

        public static string VirLabPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_virLabPath))
                {
                    // Like SubjectToolPath, derived from Resources_BasePath at first read, e.g.
                    // ...\resources_base\virLab.
                    _virLabPath = Path.Combine(Resources_BasePath, "virLab");
                }
                return _virLabPath;
            }
            set { _virLabPath = value; }
        }

        public static string BoartTempPath
        {
            get
            {
                // Not cached: every read rebuilds the path and creates the folder if missing, so a
                // folder deleted between reads is recreated. EBookTempPath below works the same
                // way under TempPath\EBook.
                string path = Path.Combine(TempPath, "WhiteBoard");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        public static string EBookTempPath
        {
            get
            {
                string path = Path.Combine(TempPath, "EBook");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        #endregion
    }
}
