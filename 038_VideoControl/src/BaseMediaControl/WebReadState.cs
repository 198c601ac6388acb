/*
 * Groups a web request, its read stream, a memory stream and a buffer.
 */
namespace BaseMediaControl
{
    class WebReadState
    {
        public System.Net.WebRequest webRequest;
        public System.IO.MemoryStream memoryStream;
        public System.IO.Stream readStream;
        public byte[] buffer;
    }
}
