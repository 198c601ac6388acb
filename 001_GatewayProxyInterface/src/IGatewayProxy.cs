/*
 * Contract to download, upload and search resources; only search returns a string.
 */
namespace GatewayProxy.Interface
{
    public interface IGatewayProxy
    {
        void DownloadFile(string resourceId);

        void UploadFile(string resourceFilePath, string resourceMeta);

        string SearchResource(string condition, string filterFields);
    }
}
