/*
 * Holds a response's HTTP status code and raw body string; the status is fixed when built, while
 * the body can be replaced.
 */
namespace GatewayProxy.Interface
{
    using System.Net;

    /// <summary>
    /// 请求结果
    /// </summary>
    public class TaskResult
    {
        /// <summary>
        /// 响应返回状态
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// 返回的响应对象的原始字符串
        /// </summary>
        public string ResultStr
        {
            get { return this._resultJsonStr; }
            set
            {
                this._resultJsonStr = value;
                // Setting the body to null or empty forces a full garbage collection, so a large
                // body that is dropped can be reclaimed at that point.
                if (string.IsNullOrEmpty(this._resultJsonStr))
                {
                    System.GC.Collect();
                }
            }
        }

        private string _resultJsonStr = string.Empty;
        public TaskResult(HttpStatusCode statusCode, string jsonStr)
        {
            this.StatusCode = statusCode;
            // Goes through the setter, so an empty jsonStr starts a collection during construction
            // too.
            this.ResultStr = jsonStr;
        }
    }
}
