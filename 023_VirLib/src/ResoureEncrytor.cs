/*
 * Packs a single file or a whole folder into one output package through
 * ResourceAccess.MakeResourcePackageFile, which is given a folder in both branches. A lone file is
 * therefore copied into a temporary folder first, packaged, and then the folder is removed.
 * Failures are logged and reported as false instead of thrown.
 */
using Model;
using ResourceIO;
using System;
using System.IO;
using Utils;

namespace VirLib
{
    /// <summary>
    /// 资源加密，把一个文件夹或者文件加密成raw文件 
    /// </summary>
    public class ResoureEncrytor
    {
        #region 实例操作
        /// <summary>
        /// Created when the type is initialised. Instance returns this one object and only builds a
        /// new one if the field is null.
        /// </summary>
        private static ResoureEncrytor re = new ResoureEncrytor();
        public static ResoureEncrytor Instance
        {
            get
            {
                if (re == null)
                {
                    re = new ResoureEncrytor();
                }
                return re;
            }
        }
        #endregion

        /// <summary>
        /// 加密文件一个文件夹或者文件
        /// </summary>
        /// <param name="inFileName">需加密文件，如果isSingleFile为 True 是一个文件路径，否则为目录路径</param>
        /// <param name="outFileName">加密后的目标文件</param>
        /// <param name="isSingleFile">加密对象是否是单个文件</param>
        /// <returns>true成功，false：失败</returns>
        public bool Encrypt(string inFileName,string outFileName,bool isSingleFile)
        {
            try
            {

                if (isSingleFile)
                {
                    //要加密的是一个文件时就先建一个临时文件夹
                    //将该文件复制到此文件夹中
                    string fileDir = inFileName.Substring(0, inFileName.LastIndexOf("\\"));
                    // For input C:\a\b.txt the temporary folder is C:\a\<new guid> and the copy is
                    // C:\a\<new guid>\b.txt, because the second Substring keeps the leading
                    // backslash. A path with no backslash makes Substring throw, so the method
                    // returns false.
                    string guid=fileDir + "\\" + Guid.NewGuid();
                    string newFile = guid +inFileName.Substring(inFileName.LastIndexOf("\\"));
                    Directory.CreateDirectory(guid);
                    File.Copy(inFileName, newFile);
                    ResourceAccess.MakeResourcePackageFile(outFileName, new global::Model.ResourcePackage(), guid, null);
                    //清理缓存文件
                    Directory.Delete(guid,true);
                }
                else
                {
                    //文件夹加密
                    if (!Directory.Exists(inFileName))
                    {
                        return false;
                    }
                    else
                    {
                        ResourceAccess.MakeResourcePackageFile(outFileName, new global::Model.ResourcePackage(), inFileName, null);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("文件加密失败！", ex);
                return false;
            }
        }


    }
}
