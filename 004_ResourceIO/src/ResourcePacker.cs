/*
 * Packs resource folders into image files through DokanLib, and mounts or unmounts such images.
 * Before packing, it writes each resource's XML descriptors and thumbnail into the folder so the
 * image carries them. PackResourceFiles does the packing and is shared by both
 * MakeResourcePackageFile overloads. Those overloads add descriptor writing and the
 * copy-then-delete handling of a separate target path. Without a target path, a new folder under
 * the temp path receives the image.
 */
using System;
using System.Text;
using System.IO;
using Model;

namespace ResourceIO
{    
    public static class ResourcePacker
    {
        /// <summary>
        /// 将资源打包成.card或者.scard文件
        /// </summary>        
        /// <param name="isoFile">打包文件config,如果此参数为空或者null,将新建一个 .card或者.scard文件</param>
        /// <param name="resourcePath">需要打包的文件目录</param>
        /// <param name="copyToTemp">是否将资源必要数据拷贝至临时目录进行打包</param>
        /// <returns>返回打包后的ISO映像文件</returns>
        public static string PackResourceFiles(string isoFile, ResourceIndex indexInfo, string resourcePath, bool copyToTemp = false)
        {
            // With no target, a new GUID-named folder is created and the file is named after the
            // code: Code R9 on a Package gives R9.card, any other type R9.scard.
            if (string.IsNullOrEmpty(isoFile))
            {
                string tempFolder = Path.Combine(DirectoryStructure.TempPath, Guid.NewGuid().ToString());
                Directory.CreateDirectory(tempFolder);

                String extName = indexInfo.ResourceType == Model.ResourceType.Package ? ".card" : ".scard";
                isoFile = Path.Combine(tempFolder, indexInfo.Code + extName);
            }
            else
            {
                // Mounting is paused for the target's folder while the file is written.
                // ResumeMount in the finally runs on every path, including the new-file case where
                // nothing was paused.
                DokanLib.MountedResourceItem.PauseMount(Path.GetDirectoryName(isoFile));
            }
            try
            {                
                // Either the folder is added to a new image, or the constructor builds the image
                // from the folder; both end with Save. Errors are logged and rethrown.
                if (copyToTemp)
                {
                    DokanLib.DokanFile file = new DokanLib.DokanFile(isoFile);
                    file.AddDirectory(resourcePath);
                    file.Save();
                }
                else
                {
                    DokanLib.DokanFile file = new DokanLib.DokanFile(isoFile, resourcePath, true);
                    file.Save();
                }
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(ex);
                throw ex;
            }
            finally
            {
                DokanLib.MountedResourceItem.ResumeMount();
            }
            return isoFile;
        }

        /// <summary>
        /// 将资源单元(卡片,资源包)打包成可发布的资源包
        /// </summary>
        /// <param name="saveToIsoFile">保存的iso文件,如果此参数为空或者null,将新建一个 .card或者.scard文件</param>
        /// <param name="resourceInfo">打包的资源单元信息</param>
        /// <param name="resourcePath">需要打包的文件目录</param>
        /// <returns></returns>
        public static string MakeResourcePackageFile(string saveToIsoFile, Model.ResourcePackage resourceInfo, string resourcePath)
        {
            // Throws when the source folder is missing. The package gets its ID before the loop so
            // each child's PackageCode takes that value.
            if (string.IsNullOrEmpty(resourcePath) || !Directory.Exists(resourcePath))
            {
                throw new ArgumentException("resourcePath");
            }

            resourceInfo.IndexInfo.MakeResourceID();
            resourceInfo.IndexInfo.AutoFixInfor(ResourceCategory.Undefined);                        

            // Descriptors and thumbnails go into the source folders before packing so the image
            // contains them. The package's own descriptor is written after the loop, so it records
            // its children with their IDs and PackageCode.
            String childResDir;
            foreach(ResourceObject childres in resourceInfo.Resources)
            {
                childres.IndexInfo.PackageCode = resourceInfo.IndexInfo.ID;
                childres.IndexInfo.MakeResourceID();
                childres.IndexInfo.AutoFixInfor(ResourceCategory.Undefined);
                // Each child's files are expected in a subfolder named after its code, for example
                // resourcePath\R9.
                childResDir = Path.Combine(resourcePath, childres.IndexInfo.Code);

                SaveResourceThumbnailFile(childres, childResDir);
                SaveResourceDescriptorFile(childres, childResDir);
            }
            SaveResourceDescriptorFile(resourceInfo, resourcePath);

            // When a target was given and packing produced a different path, the result is copied
            // over the target. The finally then deletes the intermediate file, even if the copy
            // failed. Without a target, the temp file is returned and kept.
            string resourceIsoFile = saveToIsoFile;
            try
            {                
                resourceIsoFile = PackResourceFiles(saveToIsoFile, resourceInfo.IndexInfo, resourcePath);
                if (!string.IsNullOrEmpty(saveToIsoFile))
                {
                    if (!resourceIsoFile.Equals(saveToIsoFile, StringComparison.CurrentCultureIgnoreCase))
                    {
                        File.Copy(resourceIsoFile, saveToIsoFile, true);
                    }
                }
            }
            finally
            {
                if (!string.IsNullOrEmpty(saveToIsoFile) && resourceIsoFile != saveToIsoFile)
                {
                    File.Delete(resourceIsoFile);
                }
            }

            return resourceIsoFile;
        }
        /// <summary>
        /// Same flow for a single resource, except its ID is not regenerated, and its descriptor
        /// and thumbnail go into resourcePath itself.
        /// </summary>
        public static string MakeResourcePackageFile(string saveToIsoFile, Model.ResourceObject resourceInfo, string resourcePath)
        {
            if (string.IsNullOrEmpty(resourcePath) || !Directory.Exists(resourcePath))
            {
                throw new ArgumentException("resourcePath");
            }

            ResourceIndex indexInfo = resourceInfo.IndexInfo;
            indexInfo.AutoFixInfor(ResourceCategory.Undefined);

            SaveResourceThumbnailFile(resourceInfo, resourcePath);            
            SaveResourceDescriptorFile(resourceInfo, resourcePath);

            string resourceIsoFile = saveToIsoFile;
            try
            {
                resourceIsoFile = PackResourceFiles(saveToIsoFile, resourceInfo.IndexInfo, resourcePath);
                if (!string.IsNullOrEmpty(saveToIsoFile))
                {
                    if (!resourceIsoFile.Equals(saveToIsoFile, StringComparison.CurrentCultureIgnoreCase))
                    {
                        File.Copy(resourceIsoFile, saveToIsoFile, true);
                    }
                }
            }
            finally
            {
                if (!string.IsNullOrEmpty(saveToIsoFile) && resourceIsoFile != saveToIsoFile)
                {
                    File.Delete(resourceIsoFile);
                }
            }
            return resourceIsoFile;
        }

        /// <summary>
        /// 挂载资源包到新目录
        /// </summary>
        /// <param name="isoFile">资源包文件</param>
        /// <returns>挂载后的路径</returns>
        public static string MountResourcePackageFile(string isoFile)
        {
            // Returns the folder the image was mounted to, or an empty string when MountFile gives
            // no item.
            DokanLib.MountedResourceItem item = DokanLib.MountedResourceItem.MountFile(isoFile);

            if (item != null)
            {
                return item.MountToPath;
            }
            return string.Empty;
        }

        public static void UnmountFile(string isoFile)
        {
            DokanLib.MountedResourceItem.UnmountFile(isoFile);
        }

        /// <summary>
        /// Writes two descriptors: index.xmlx from the object as passed and index.xml from the form
        /// GetResourcePackage20 or GetResourceObject20 returns. Each object's ResourceDescriptor is
        /// set before serializing, so the saved XML records its own path. A package writes both
        /// into resourcePath; a single resource prefers existing files in resourcePath\Code and
        /// otherwise uses resourcePath.
        /// </summary>
        private static void SaveResourceDescriptorFile(ResourceBase resourceInfo, string resourcePath)
        {
            ResourceBase resourceInfo20 = null;
            if (resourceInfo is Model.ResourcePackage)
            {
                resourceInfo20 = (resourceInfo as Model.ResourcePackage).GetResourcePackage20();
                resourceInfo.IndexInfo.ResourceDescriptor = Path.Combine(resourcePath, "index.xmlx");                
                resourceInfo20.IndexInfo.ResourceDescriptor = Path.Combine(resourcePath, "index.xml");
            }
            else
            {
                resourceInfo20 = (resourceInfo as Model.ResourceObject).GetResourceObject20();
                string srcQname = Path.Combine(resourcePath, resourceInfo.IndexInfo.Code, "index.xmlx");
                string srcName = Path.Combine(resourcePath, resourceInfo.IndexInfo.Code, "index.xml");
                if (!File.Exists(srcQname))
                {
                    srcQname = Path.Combine(resourcePath, "index.xmlx");
                }
                if (!File.Exists(srcName))
                {
                    srcName = Path.Combine(resourcePath, "index.xml");
                }
                resourceInfo.IndexInfo.ResourceDescriptor = srcQname;
                resourceInfo20.IndexInfo.ResourceDescriptor = srcName;
            }

            // Any Code.xml in the folder is deleted first. Both files are overwritten in UTF-16.
            // Errors are only logged, so packing goes on without the descriptors.
            try
            {
                string oldPng = Path.Combine(resourcePath, resourceInfo.IndexInfo.Code + @".xml");

                if (File.Exists(oldPng))
                {
                    File.Delete(oldPng);
                }

                string s = Utils.SerializeUtil.SerializeToXML<ResourceBase>(resourceInfo);
                string s20 = Utils.SerializeUtil.SerializeToXML<ResourceBase>(resourceInfo20);

                using (StreamWriter xmlWriter = new StreamWriter(resourceInfo.IndexInfo.ResourceDescriptor, false, Encoding.Unicode))
                {
                    xmlWriter.Write(s);
                    xmlWriter.Close();
                }
                using (StreamWriter xmlWriter = new StreamWriter(resourceInfo20.IndexInfo.ResourceDescriptor, false, Encoding.Unicode))
                {
                    xmlWriter.Write(s20);
                    xmlWriter.Close();
                }
            }
            catch (Exception ex)
            {
                Utils.LogUtil.Log.Error(ex);
            }
        }
        /// <summary>
        /// Copies the thumbnail to resourcePath\Code_Thumbnail.jpg, creating the folder when
        /// needed. It does nothing when the thumbnail already is that file (case-insensitive) or
        /// the source does not exist. IndexInfo.Thumbnail is not updated.
        /// </summary>
        private static void SaveResourceThumbnailFile(Model.ResourceBase resourceInfo, string resourcePath)
        {            
            string thumbFile = Path.Combine(resourcePath, resourceInfo.IndexInfo.Code + "_Thumbnail.jpg");            
            if (!thumbFile.Equals(resourceInfo.IndexInfo.Thumbnail, StringComparison.CurrentCultureIgnoreCase))
            {
                if (File.Exists(resourceInfo.IndexInfo.Thumbnail))
                {
                    string destFoder = Path.GetDirectoryName(thumbFile);
                    if (!Directory.Exists(destFoder))
                    {
                        Directory.CreateDirectory(destFoder);
                    }

                    File.Copy(resourceInfo.IndexInfo.Thumbnail, thumbFile, true);
                }
            }
        }
    }
}
