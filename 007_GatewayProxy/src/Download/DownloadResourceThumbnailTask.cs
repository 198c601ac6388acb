/*
 * An internal DownloadTask subtype with no members of its own; its constructor only forwards the
 * given hashtable to the base class.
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
    internal class DownloadResourceThumbnailTask : DownloadTask
    {
        
        internal DownloadResourceThumbnailTask(System.Collections.Hashtable table)
            : base(table)
        {
            
        }
    }
}
