/*
 * Upload task for a resource file, with nothing beyond the UploadTask constructor.
 */
using Model;
using System.Collections;
using Utils;
using GatewayProxy.Interface;
namespace GatewayProxy.Upload
{
    public class UploadResourceTask : UploadTask
    {
        public UploadResourceTask(Hashtable table): base(table)
        {
        }
    }
}
