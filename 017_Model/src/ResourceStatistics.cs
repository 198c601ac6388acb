/*
 * Holds per-resource counters (comments, up and down votes, downloads, views, recommendations,
 * favourites) and two float scores, all zero at start.
 */
using System;

namespace Model
{
    [Serializable]
    public class ResourceStatistics
    {
        public ResourceStatistics() { }

        public int CommentCount { get; set; }
        public int Down { get; set; }
        public int DownloadCount { get; set; }
        public float Reputablerate { get; set; }
        public int Up { get; set; }
        public int ViewCount { get; set; }
        public float Score { get; set; }
        public int Recommendcounts { get; set; }
        public int Favtimes { get; set; }
    }
}
