/*
 * Declares the resource category codes and the IResourceIO contract. That contract queries and
 * pages resource indexes, downloads and uploads resource files with progress callbacks, saves
 * index data and descriptors, manages named resource trees and returns per-book statistics. Each
 * implementation reports one ResourceCategory.
 */
using System;
using System.Collections.Generic;

namespace Model
{
    /// <summary>
    /// 资源类型
    /// </summary>
    public enum ResourceCategory
    {
        /// <summary>
        /// Each nonzero value is a single distinct bit. Values can therefore be OR-combined, for
        /// example Remote | EBook = 0x000C, and tested with a bitwise AND.
        /// </summary>
        Undefined = 0x0000,
        mileFen = 0x0001,
        UserDiy = 0x0002,
        Remote = 0x0004,
        EBook = 0x0008,
        School = 0x0010,
        Regional = 0x0020,
        NetDrive = 0x0040,
        Demo = 0x0080,
        Provinces = 0x0100,
        YUN = 0x0200,
        Card = 0x0400,
        Template = 0x0800,
        Package = 0x1000,
        Audio = 0x2000,
        Courseware = 0x10000,
        Document = 0x40000,
        Mobilecoursware = 0x80000,
        Local = 0x100000,
        ResCategory_Radar = 0x200000,
        TeacherCourseWare = 0x400000,
        UserDataManage = 0x800000,
        AdvancedPPT = 0x1000000,
        Application = 0x2000000,
        PlatForm = 0x4000000
    }

    public interface IResourceIO
    {
        /// <summary>
        /// page defaults to -1 and pageSize to 20. totalCount is passed by ref, so the
        /// implementation can return a count alongside the list.
        /// </summary>
        List<ResourceIndex> QueryResourceList( ResourceQueryParams queryParams, ref int totalCount, int page = -1, int pageSize = 20);

        /// <summary>
        /// Same as the overload above, but takes a locationId between totalCount and page.
        /// </summary>
        List<ResourceIndex> QueryResourceList(ResourceQueryParams queryParams, ref int totalCount, string locationId, int page = -1, int pageSize = 20);

        string QueryResourceUpdate( List<ResourceIndex> resources);

        /// <summary>
        /// 根据ID获取资源的索引文件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ResourceIndex GetResourceIndex( String id);

        /// <summary>
        /// 根据ID下载一个资源文件
        /// </summary>
        /// <param name="id"></param>
        String GetResourceFile(String id, String saveToFile, OnResourceProgress onProgress, object userData = null);

        void SaveResourceDescriptor(ResourceIndex resourceIndex, String descriptorContent);

        void SaveResourceIndexInfo(String id, ResourceIndex resourceInfo);

        /// <summary>
        /// 将一个iso文件上传到服务器
        /// </summary>
        /// <param name="resourceInfo"></param>
        /// <param name="onProgress"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        String SaveResource(string isoFileName, ResourceIndex resourceInfo, OnResourceProgress onProgress, object userData = null);

        /// <summary>
        /// Takes an ID. It differs from the parameterless ResourceExist below.
        /// </summary>
        bool ResourceExists(String id);

        bool ResourceExist();

        void DeleteResource(String id);

        String GetResourceTree(String name);

        string SaveResourceTree(String name, String treeJson);

        void DeleteResourceTree(String name);

        /// <summary>
        /// The one category this implementation serves.
        /// </summary>
        ResourceCategory Category { get; }

        Dictionary<String, int> GetBooksResourceStatistics();

        /// <summary>
        /// Returns a two-level dictionary for one book code: string keys mapping to string-to-int
        /// counts.
        /// </summary>
        Dictionary<String, Dictionary<String, int>> GetBookDirectoryResourceStatistics(String bookCode);

    }
}
