/*
 * Builds a relative folder path for a resource from its phase and subject, makes sure that folder
 * exists under a base path, and returns only the relative part.
 */
using System;
using VirLib.Model;
using System.IO;

namespace VirLib
{
    /// <summary>
    /// 课件路径管理器
    /// </summary>
    public static class PathMaker
    {
        /// <summary>
        /// 根据资源信息创建或者获取课件所在的相对路径
        /// </summary>
        /// <param name="res">课件对象</param>
        /// <param name="basePath">基础路径，资源的存储数据根路径</param>
        /// <returns></returns>
        public static string GetOrCreatePath(Resource res, string basePath)
        {
            //学段
            string phase = res.Phase;
            //学科
            string subject = res.Subject;
            //返回的路径
            string relPath = string.Empty;
            //绝对路径
            string path = string.Empty;

            bool firstNotEmpty = false;
            if (!string.IsNullOrEmpty(phase))
            {
                firstNotEmpty = true;
                relPath += phase;
            }
            if (!string.IsNullOrEmpty(subject))
            {
                if (firstNotEmpty)
                {
                    // With both values set, phase and subject are joined by a backslash, so phase
                    // P and subject S give P\S. With only one set, that value is used alone, and
                    // with neither set the path falls back to UnSort.
                    relPath = relPath + "\\" + subject;
                }
                else
                {
                    relPath += subject;
                }
            }
            if (string.IsNullOrEmpty(relPath))
            {
                relPath = "UnSort";
            }

            try
            {
                // The base path is joined by plain concatenation, so it needs its own trailing
                // separator. CreateDirectory also creates any missing parent folders.
                path = basePath + relPath;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return relPath;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
