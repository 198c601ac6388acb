using System;

namespace Evaluater
{
    /// <summary>
    /// Return the result to target_idx after received sentenct
    /// </summary>
    [Serializable]
    public class TrackingInfo
    {
        /// <summary>
        /// Index of the tracked unit, paired with its ReadStatus.
        /// </summary>
        public int Index { get; set; }

        public ReadStatus Status { get; set; }

    }
}
