/*
 * Holds one resource index entry's file metadata, statistics, file name, length, MD5 text and
 * chunk size as settable properties, with no behavior.
 */
using Model;

namespace GatewayProxy
{
    /// <summary>
    /// The descriptor of a resource index.
    /// </summary>
    public class ResourceIndexDescriptor
    {
        public ResourceIndex Filemeta { get; set; }


        public ResStatistics Statistics { get; set; }

        public string Filename { get; set; }

        public int Length { get; set; }

        public string Md5 { get; set; }

        public int ChunkSize { get; set; }
    }
}
