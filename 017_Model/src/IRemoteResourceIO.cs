using System;
using System.Collections.Generic;

namespace Model
{
    /// <summary>
    /// Resources are addressed by string ID throughout. The resource tree cache stores JSON as a
    /// string under a name. GetDownloadedResources returns one page and reports the overall total
    /// through the ref totalCount. Its defaults, page -1 and pageSize 20, are compiled into each
    /// caller, so changing them needs callers rebuilt.
    /// </summary>
    public interface IRemoteResourceIO
    {
        /// <summary>
        /// 取消一个任务
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool CancelTaskByID(String id, int actionType);

        /// <summary>
        /// 检查一个资源是否已下载
        /// </summary>
        /// <returns></returns>
        bool IsResourceDownloaded(String id);

        /// <summary>
        /// 检查一个资源是否需要更新
        /// </summary>
        /// <returns></returns>
        bool IsResourceUpdate(String id);

        /// <summary>
        /// 检查一个资源是否已经上传过
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool IsResourceUploaded(String id);

        /// <summary>
        /// 获取已经下载的资源
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        List<ResourceIndex> GetDownloadedResources(ResourceQueryParams queryParam, ref int totalCount, int page = -1, int pageSize = 20);

        /// <summary>
        /// 删除一个资源的缓存
        /// </summary>
        /// <param name="resourceId"></param>
        void DeleteResourceCache(String resourceId);

        /// <summary>
        /// 获取资源文件的下载URL
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        String GetResourceDownloadUrl(String resourceId);

        /// <summary>
        /// 获得缩略图的地址
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        String GetThumbnailUrl(String resourceId);

        /// <summary>
        /// 下载缩略图
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="paras"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        String DownloadThumbnail(string resourceId, Object paras, int width, int height);

        /// <summary>
        /// 获取远程资源目录缓存
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        String GetCachedResourceTree(String name);

        /// <summary>
        /// 保存远程资源目录
        /// </summary>
        /// <param name="name"></param>
        /// <param name="json"></param>
        void SaveResourceTreeCache(String name, String json);

        /// <summary>
        /// Takes no argument, so it cannot target one resource's files.
        /// </summary>
        void DeleteTempFiles();
    }
}
