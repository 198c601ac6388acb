/*
 * Declares a download task that adds nothing to DownloadTask; its constructor passes the given
 * hashtable straight to the base class.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using Utils;
using Model;
using GatewayProxy.Interface;

namespace GatewayProxy.Download
{
    /// <summary>
    /// 资源下载
    /// </summary>
    public class DownloadResourceTask : DownloadTask
    {
        public DownloadResourceTask(System.Collections.Hashtable table)
            : base(table)
        {
            
        }
    }
}
