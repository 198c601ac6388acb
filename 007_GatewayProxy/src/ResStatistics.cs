namespace GatewayProxy
{
    /// <summary>
    /// The statistics info of the resource
    /// </summary>
    public class ResStatistics
    {
        /// <summary>
        /// Plain data holder, and all counts stay zero until set.
        /// </summary>
        public int DownloadCount { get; set; }


        public int Score { get; set; }


        public int ScoreNum { get; set; }

        public int ViewCount { get; set; }
    }
}
