/*
 * Fetches a resource's index descriptor and turns the reply into a ResourceIndexDescriptor. The
 * request body is a fixed JSON object, and the post table is the base table plus an optional
 * get_type taken from the constructor table. GetTaskInfos is meant to be polled. Under a
 * per-instance lock it converts a waiting reply once, stores the descriptor in TaskResult and
 * clears threadWorker.Result. On every call it then copies the base status and error code into the
 * shared taskInfos object.
 */
using GatewayProxy.PostData;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Model;
using GatewayProxy.Interface;
using System.Threading.Tasks;
using Utils;

namespace GatewayProxy
{
    public class GetResourceDescriptorTask : TransportDataTask
    {
        /// <summary>
        /// Per-instance lock, so that only one caller converts and clears a given reply.
        /// </summary>
        private object lockObj = new object();

        public GetResourceDescriptorTask(Hashtable table)
            : base(table)
        {

        }

        public override string GetRequestParameter(Hashtable paras)
        {
            // The paras argument is ignored; a caller-supplied get_type travels in the post table
            // instead.
            return "{\"get_type\":\"index\"}";
        }

        public override System.Collections.Hashtable GetPostParamsTable(string str)
        {
            Hashtable temparams = base.GetPostParamsTable(str);
            if (paramsTable.Contains("get_type"))
            {
                // Hashtable.Add throws ArgumentException if the base table already holds a
                // get_type key.
                temparams.Add("get_type", paramsTable["get_type"].ToString());
            }
            return temparams;
        }

        public override TaskInfos GetTaskInfos()
        {
            lock (lockObj)
			{
                // Converts only when a reply is waiting and no result is stored yet; clearing
                // Result afterwards stops the same reply being parsed twice.
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    ResourceIndexDescriptor descriptor = null;
                    //成功取回资源描述数据后，做json解析
                    if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
                    {
                        LogUtil.Log.Error(string.Format("获取资源描述错误：{0}", threadWorker.Result.StatusCode));
                        // A non-OK status leaves descriptor null, so TaskResult is null again
                        // after the assignment below.
                        taskInfos.TaskResult = null;
                        threadWorker.Result = null;
                    }
                    else
                    {
                        string resultStr = threadWorker.Result.ResultStr;
                        if (!string.IsNullOrEmpty(resultStr))
                        {
                            try
                            {
                                JObject rsStr = JObject.Parse(resultStr);
                                // Only the first element of the data array is read; md5, length
                                // and filename come from its general object.
                                rsStr = (JObject)rsStr["data"][0];
                                descriptor = new ResourceIndexDescriptor();
                                descriptor.Md5 = ((rsStr["general"])["md5"]).ToString();
                                descriptor.Length = int.Parse(((rsStr["general"])["length"]).ToString());
                                descriptor.Filename = ((rsStr["general"])["filename"]).ToString();
                                descriptor.ChunkSize = 0;
                                int totalNumber = 0;
                                int returnedNumber = 0;
                                // The helper parses the whole body a second time to get the
                                // metadata. When it returns no entries, Filename is reset to null
                                // while Md5 and Length keep their values.
                                List<ResourceMetaData> resourceMetaData = UADHelper.GetEffectiveResourceMetaByPage(resultStr, out totalNumber, out returnedNumber);
                                if (0 != returnedNumber)
                                {
                                    descriptor.Filemeta = ResourceConverter.ResourceMetaDataToResourceIndex(resourceMetaData[0]);
                                }
                                else
                                {
                                    descriptor.Filename = null;
                                }
                                descriptor.Statistics = new ResStatistics();
                                descriptor.Statistics.DownloadCount = int.Parse(((rsStr["statistics"])["downloadcount"]).ToString());
                            }
                            catch (Exception)
                            {
                                // A missing key or a non-numeric length or downloadcount ends up
                                // here. If that happens after the descriptor was created, the
                                // partly filled object is still stored below.
                                LogUtil.Log.Error("生成ResourceIndexDescriptor失败！");
                            }
                        }
                    }
                    taskInfos.TaskResult = descriptor;
                    threadWorker.Result = null;
                }
                // Status and error code are refreshed on every poll, even when no new reply was
                // converted.
                taskInfos.TaskStatus = base.TaskStateCode;
                taskInfos.ErrorCode = base.TaskErrorCode;
			}
            return taskInfos;
        }
    }
}
