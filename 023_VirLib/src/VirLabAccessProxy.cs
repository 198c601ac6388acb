/*
 * Wraps a VirLibAccess rooted at a base directory, converting between the absolute paths callers
 * use and the base-relative paths the inner store keeps. Add encrypts the package into a .dat file
 * under a folder from PathMaker and copies the thumbnail beside it. QueryRes prefixes BasePath
 * onto stored paths, and Delete and Update load records through it, so they work with absolute
 * paths. Before removing files, both count records with the same stored Package and keep the files
 * when others share them. Phase and subject lists fall back to built-in defaults when the store
 * has none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonUtils;
using VirLib.Model;

namespace VirLib
{
    public class VirLabAccessProxy : IVirLibAccess
    {
        /// <summary>
        /// Stored relative when no thumbnail is given; after QueryRes it appears as BasePath plus
        /// this name, which is what the delete checks compare against.
        /// </summary>
        private const string defaultThumbnail = "defaultThumbnail.jpg";
        /// <summary>
        /// Inner store that holds only base-relative paths.
        /// </summary>
        IVirLibAccess vla;
        public string BasePath { get; set; }
        public VirLabAccessProxy()
            : this(AppDomain.CurrentDomain.BaseDirectory)
        {
        }
       
        /// <summary>
        /// Paths here are built by plain concatenation, so basePath must end with a backslash:
        /// C:\Lib becomes C:\Lib\, while a path already ending in one is kept as is.
        /// </summary>
        public VirLabAccessProxy(string basePath)
        {
            if (!basePath.EndsWith(@"\"))
            {
                basePath = basePath.TrimEnd(new Char[] { '\\' });
                basePath += @"\";
            }
            BasePath = basePath;
            vla = new VirLibAccess(basePath);
        }

        /// <summary>
        /// Returns an empty string when the package is missing, encryption fails or the start file
        /// lies outside the package; otherwise returns the inner store's result.
        /// </summary>
        public string Add(Resource res)
        {
            // Package may be a single file or a directory; IsSingleFile tells the encryptor which.
            if (string.IsNullOrEmpty(res.Package) || (!File.Exists(res.Package) && !Directory.Exists(res.Package)))
            {
                return string.Empty;
            }
            // Works on a clone so the caller's Resource keeps its absolute paths.
            Resource newRes = res.Clone() as Resource;
            // The substring keeps the leading backslash, so a Package of C:\src\demo contributes
            // \demo.dat after the PathMaker folder. A Package with no backslash makes
            // Substring(-1) throw.
            string relativepackagePath = PathMaker.GetOrCreatePath(res, BasePath) + res.Package.Substring(res.Package.LastIndexOf(@"\")) + ".dat";
            string packagePath = BasePath + relativepackagePath;
            // On failure nothing is written to the store.
            if (!ResoureEncrytor.Instance.Encrypt(res.Package, packagePath, res.IsSingleFile))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(res.Thumbnail) || !File.Exists(res.Thumbnail))
            {
                newRes.Thumbnail = defaultThumbnail;
            }
            else
            {
                string relativePicPath = PathMaker.GetOrCreatePath(res, BasePath) + res.Thumbnail.Substring(res.Thumbnail.LastIndexOf(@"\"));
                string picPath = BasePath + relativePicPath;
                // Overwrites, so thumbnails with the same name in the same folder replace each
                // other.
                File.Copy(res.Thumbnail, picPath, true);
                newRes.Thumbnail = relativePicPath;
            }
            newRes.Package = relativepackagePath;

            // StartFile is stored relative to the package; for a Package of C:\src\demo.swf it
            // becomes demo.swf.
            if (res.Package == res.StartFile || string.IsNullOrEmpty(res.StartFile)) //如果包的路径和启动文件的路径相同
            {
                newRes.StartFile = res.Package.Substring(res.Package.LastIndexOf(@"\") + 1);
            }
            else if (res.StartFile.Contains(res.Package))
            {
                newRes.StartFile = res.StartFile.Substring(res.Package.Length + 1);
            }
            else
            {
                return string.Empty;
            }

            return vla.Add(newRes);
        }

        /// <summary>
        /// Looks the record up through QueryRes so its paths are absolute and usable with File
        /// calls. The first match is processed and the inner Delete result is returned; 0 when
        /// nothing matches.
        /// </summary>
        public int Delete(string id)
        {
            QueryParam newParam = new QueryParam();
            newParam.EqualParam.Add(new KeyValuePair<string, string>("Id", id));
            List<Resource> queryResult = QueryRes(newParam);

            if (queryResult != null && queryResult.Count > 0)
            {
                bool isDelete = true;
                foreach (Resource res in queryResult)
                {
                    isDelete = true;
                    // Rebuilds the stored relative package path so QueryCount can find every
                    // record that references the same file.
                    string path = PathMaker.GetOrCreatePath(res, BasePath);
                    string realPath = path + res.Package.Substring(res.Package.LastIndexOf(@"\"));
                    // 删除包文件和图片
                    QueryParam param = new QueryParam(); 
                    param.CountParam = new KeyValuePair<string, string>("Package", realPath);
                    int value = vla.QueryCount(param);
                    // Another record shares the package, so its files are left in place.
                    if (value > 1)
                    {
                        isDelete = false;
                    }
                    if (!string.IsNullOrEmpty(res.Package) && File.Exists(res.Package))
                    {
                        if (isDelete)
                        {
                            File.Delete(res.Package);    
                        }
                        
                    }
                    // The default thumbnail is never deleted, since every record without its own
                    // thumbnail uses it.
                    if (!string.IsNullOrEmpty(res.Thumbnail) && File.Exists(res.Thumbnail)
                        && !res.Thumbnail.Equals(BasePath + defaultThumbnail))
                    {
                        if (isDelete)
                        {
                            File.Delete(res.Thumbnail);                            
                        }
                    }
                    return vla.Delete(id);
                }
                return queryResult.Count;
            }
            return 0;
        }

        /// <summary>
        /// newRes must carry the same absolute Package and StartFile that QueryRes returned. A
        /// changed Phase or Subject is treated as a move, so files are copied to the new folder and
        /// the old ones are removed unless shared.
        /// </summary>
        public int Update(string id, Resource newRes)
        {
            // saveRes receives the relative paths to store, while newRes keeps the absolute ones
            // for file operations.
            Resource saveRes = newRes.Clone() as Resource;
            QueryParam newParam = new QueryParam();
            newParam.EqualParam.Add(new KeyValuePair<string, string>("Id", id));
            List<Resource> queryResult = QueryRes(newParam);

            if (queryResult == null || queryResult.Count < 1)
            {
                return 0;
            }

            Resource oldRes = queryResult[0];
            // Throws when Package or StartFile differs from the stored record.
            if (newRes.Package != oldRes.Package || newRes.StartFile != oldRes.StartFile)
            {
                throw new Exception("Can not modify data File or StartFile");
            }
            // Target location under the folder PathMaker gives for the updated resource.
            string path = PathMaker.GetOrCreatePath(newRes, BasePath);
            string packagePath = path + newRes.Package.Substring(newRes.Package.LastIndexOf(@"\"));
            string realPackagePath = BasePath + packagePath;

            bool isNeedCopy = false;
            bool isDelete = true;
            if (newRes.Phase != oldRes.Phase || newRes.Subject != oldRes.Subject)
            {
                isNeedCopy = true;
            }
            // 删除包文件和图片
            string opath = PathMaker.GetOrCreatePath(oldRes, BasePath);
            string oldRealPath = opath + oldRes.Package.Substring(oldRes.Package.LastIndexOf(@"\"));
            QueryParam param = new QueryParam();
            param.CountParam = new KeyValuePair<string, string>("Package", oldRealPath);
            // The sharing check uses the old location, because that is where the files currently
            // sit.
            int value = vla.QueryCount(param);
            if (value > 1)
            {
                isDelete = false;
            }
            if (isNeedCopy)
            {
                if (!string.IsNullOrEmpty(oldRes.Package) && File.Exists(oldRes.Package))
                {
                    // Copy first, then delete the original only when no other record references
                    // it.
                    File.Copy(oldRes.Package, realPackagePath, true);
                    if (isDelete)
                    {
                        File.Delete(oldRes.Package);
                    }
                }
                saveRes.Package = packagePath;
            }
            else
            {
                // The folder is unchanged, so stripping BasePath gives the stored form:
                // C:\Lib\P\demo.dat becomes P\demo.dat.
                saveRes.Package = saveRes.Package.Substring(BasePath.Length);
            }
            // A new thumbnail is copied into the new folder; a missing file falls back to the
            // default.
            if (newRes.Thumbnail != oldRes.Thumbnail)
            {
                if (string.IsNullOrEmpty(newRes.Thumbnail) || !File.Exists(newRes.Thumbnail))
                {
                    saveRes.Thumbnail = defaultThumbnail;
                }
                else
                {
                    string relativePicPath = PathMaker.GetOrCreatePath(newRes, BasePath) + newRes.Thumbnail.Substring(newRes.Thumbnail.LastIndexOf(@"\"));
                    string picPath = BasePath + relativePicPath;
                    // The old thumbnail is removed unless it is the default or shared with another
                    // record.
                    if (File.Exists(oldRes.Thumbnail) && !oldRes.Thumbnail.Equals(BasePath + defaultThumbnail))
                    {
                        if (isDelete)
                        {
                            File.Delete(oldRes.Thumbnail);    
                        }
                        
                    }
                    File.Copy(newRes.Thumbnail, picPath, true);
                    saveRes.Thumbnail = relativePicPath;
                }
            }
            else if (isNeedCopy)
            {
                string relativePicPath = PathMaker.GetOrCreatePath(newRes, BasePath) + newRes.Thumbnail.Substring(newRes.Thumbnail.LastIndexOf(@"\"));
                string picPath = BasePath + relativePicPath;
                if (!string.IsNullOrEmpty(oldRes.Thumbnail) && File.Exists(oldRes.Thumbnail) 
                    && !oldRes.Thumbnail.Equals(BasePath + defaultThumbnail))
                {
                    File.Copy(oldRes.Thumbnail, picPath, true);
                    if (isDelete)
                    {
                        File.Delete(oldRes.Thumbnail);
                    }
                }
                saveRes.Thumbnail = oldRes.Thumbnail.Equals(BasePath + defaultThumbnail) ? defaultThumbnail : relativePicPath;
            }
            else
            {
                // Nothing moved, so BasePath is stripped, as for the package.
                saveRes.Thumbnail = saveRes.Thumbnail.Substring(BasePath.Length);
            }

            return vla.Update(id, saveRes);
        }

        /// <summary>
        /// Modifies the inner store's Resource objects in place; empty paths stay empty instead of
        /// becoming BasePath.
        /// </summary>
        public List<Resource> QueryRes(QueryParam param)
        {
            List<Resource> lstResource = vla.QueryRes(param);
            if (lstResource != null && lstResource.Count > 0)
            {
                foreach (Resource res in lstResource)
                {
                    res.Package = string.IsNullOrEmpty(res.Package) ? string.Empty : BasePath + res.Package; ;
                    res.Thumbnail = string.IsNullOrEmpty(res.Thumbnail) ? string.Empty : BasePath + res.Thumbnail; ;
                }
            }

            return lstResource;
        }

        /// <summary>
        /// Paging is not offered here; callers use QueryRes.
        /// </summary>
        public List<Resource> QueryResByPage(QueryParam param, ref int totalCount, int page = -1, int pageSize = 15)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Counts against stored relative paths, unlike QueryRes output.
        /// </summary>
        public int QueryCount(QueryParam param)
        {
            return vla.QueryCount(param);
        }

        public bool Merge(string sourceDb)
        {
            return vla.Merge(sourceDb);
        }

        /// <summary>
        /// Extends and returns the inner store's list, so that list must not be null.
        /// </summary>
        public List<string> GetAllPhase()
        {
            List<string> lstPhase = vla.GetAllPhase();
            if (lstPhase.Count <= 0)
            {   
                lstPhase.Add("幼儿园");
                lstPhase.Add("小学");
                lstPhase.Add("初中");
                lstPhase.Add("高中");
                lstPhase.Add("大学");
            }
            return lstPhase;
        }

        /// <summary>
        /// Same fallback for subjects: built-in names are added only when the store returns none.
        /// </summary>
        public List<string> GetAllSubject()
        {
            List<string> lstPhase = vla.GetAllSubject();
            if (lstPhase.Count <= 0)
            {
                lstPhase.Add("语文");
                lstPhase.Add("数学");
                lstPhase.Add("英语");
                lstPhase.Add("物理");
                lstPhase.Add("化学");
                lstPhase.Add("生物");
                lstPhase.Add("地理");
                lstPhase.Add("政治");
            }
            return lstPhase;
        }
    }
}
