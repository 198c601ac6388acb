/*
 * Upload task for a book directory file; all behaviour comes from UploadTask.
 */
using System.Collections;

namespace GatewayProxy.Upload
{
    public class UploadBookDirectoryTask : UploadTask
    {
        public UploadBookDirectoryTask(Hashtable table)
            : base(table)
        {
        }
    }
}
