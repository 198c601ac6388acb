/*
 * Upload task for a resource thumbnail; all behaviour comes from UploadTask.
 */
using System.Collections;

namespace GatewayProxy.Upload
{
    public class UploadResourceThumbnailTask : UploadTask
    {
        public UploadResourceThumbnailTask(Hashtable table) : base(table) { }
    }
}
