/*
 * A thin subclass of GatewayProxyBase whose UploadFile and SearchResource forward straight to the
 * base methods. These members are declared with new rather than override. Calls made through a
 * GatewayProxyBase-typed reference therefore skip them and run the base virtual methods directly.
 */
using System;

using Utils;
using static Utils.LogUtil;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using GatewayProxy;



namespace com.milefen.UADTool
{
    /// <summary>
    /// 通用网关代理类,可以操作资源下载、资源上传、资源检索
    /// </summary>
    public class DefaultGatewayProxy : GatewayProxyBase
    {
        /// <summary>
        /// Handler set by callers; it is checked for null before being invoked in the
        /// task-completion handler.
        /// </summary>
        public Action<string> OnResourceDownloadCompleted;
        public Func<string> OnResourceUpdloadedCompleted;


        /// <summary>
        /// All five settings go to the base constructor unchanged.
        /// </summary>
        public DefaultGatewayProxy(string serverIp, string serverPort, string gatewayUrl, string appkey, string appsecret)
            : base(serverIp, serverPort, gatewayUrl, appkey, appsecret)
        {

        }

        /// <summary>
        /// 获取资源
        /// </summary>
        /// <param name="resourceId"></param>
        new public void DownloadFile(string resourceId)
        {
            UADControl uadControl = new UADControl();
        }

        private string GetResourceUrl(string resourceId)
        {
            return "http://192.168.96.130:8000/jobs/rest?method=downloadresource&name=test.jpg";
        }
        private void uadControl_OnCompletedTaskEvent(GatewayProxy.Interface.Task task)
        {
            if (OnResourceDownloadCompleted != null)
            {
                OnResourceDownloadCompleted("fff");
            }
        }


        private void FireResourceDownloadEvent(string args)
        {
        }

        /// <summary>
        /// 上传资源
        /// </summary>
        /// <param name="resourceFilePath"></param>
        /// <param name="resourceMeta"></param>
        public new void UploadFile(string resourceFilePath,string  resourceMeta)
        {
            // Any exception from the base upload, for example from reading the file or parsing the
            // metadata JSON, reaches the caller.
            base.UploadFile(resourceFilePath, resourceMeta);
        }

        /// <summary>
        /// 搜索资源
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="filterFields"></param>
        public new string SearchResource(string condition,string filterFields)
        {
            // Returns the base result unchanged, including the "[{}]" empty result on failure.
            return base.SearchResource(condition, filterFields);
        }
    }
}
