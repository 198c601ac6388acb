using System;
using System.Linq;
using System.Text;
using System.IO;

using Model;
using System.ComponentModel.Composition;

namespace ResourceIO
{
    /// <summary>
    /// 资源路径管理类
    /// </summary>
    [Export("ResourcePath")]
    public static class ResourcePath
    {
        /// <summary>
        /// 获取资源索引所对应的文件存放路径
        /// </summary>
        /// <param name="index">资源索引</param>
        /// <returns>资源文件所在的路径</returns>
        /// <exception cref="ArgumentException">当索引中书本信息未设置时，抛出此异常</exception>
        public static string GetResourcePath(ResourceIndex index)
        {
            return GetResourcePath(index, index.Category);
        }

        /// <summary>
        /// 获取资源索引所对应的文件存放路径
        /// </summary>
        /// <param name="index">资源索引</param>
        /// <param name="category">资源分类</param>
        /// <returns>资源文件所在的路径</returns>
        /// <exception cref="ArgumentException">当索引中书本信息未设置时，抛出此异常</exception>
        public static string GetResourcePath(ResourceIndex index, ResourceCategory category)
        {
            // Paths sit under the category's store location and the book code. Book B1, Unit U2,
            // Course C3 and Code R9 give <store>\B1\U2\C3\R9\. Empty parts are skipped, and card
            // packages leave out their own Code.
            if (index.Book == null)
            {
                throw new ArgumentException("Book index information is null.");
            }
            string resPath = ResourceAccess.ResourceConfig.GetResourceLocation(category);
            string resBookPath = Path.Combine(resPath, index.Book.Code);            
            StringBuilder pathBuilder = new StringBuilder();

            if (!string.IsNullOrEmpty(index.Unit))
            {
                pathBuilder.Append(index.Unit).Append("\\");
            }
            if (!string.IsNullOrEmpty(index.Course))
            {
                pathBuilder.Append(index.Course).Append("\\");
            }
            if (!string.IsNullOrEmpty(index.PackageCode))
            {
                pathBuilder.Append(index.PackageCode).Append("\\");
            }
            if (index.ResourceType != ResourceType.Package
                && !string.IsNullOrEmpty(index.Code))
            {
                pathBuilder.Append(index.Code).Append("\\");
            }

            return Path.Combine(resBookPath, pathBuilder.ToString());
        }

        /// <summary>
        /// 获取资源分类名称
        /// </summary>
        /// <param name="category">The ResourceCategory value.</param>
        /// <returns>小写的分类名称</returns>
        public static string GetCategoryName(ResourceCategory category)
        {
            // This lower-case name is the key ResourceConfig uses for its entries. For a value not
            // defined in the enum, GetName returns null and this throws.
            return Enum.GetName(typeof(ResourceCategory), category).ToLower();
        }

        /// <summary>
        /// 通过类别和bookCode获取对应的相对路径
        /// </summary>
        /// <param name="category"></param>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        public static string GetBookPath(ResourceCategory category, string bookCode)
        {
            // Gives <resources root>\<category>\<bookCode>\, with a trailing separator.
            return Path.Combine(RootPath, string.Format(@"{0}\{1}\", GetCategoryName(category), bookCode));
        }

        private static string RootPath
        {
            get { return DirectoryStructure.ResourcesPath; }
        }
    }
}
