namespace EBookLib.NAudioPlayer
{
    /// <summary>
    /// Settings for one time-stretch profile. ToString returns Description, so anything that shows
    /// this object as text shows the Description, or nothing when it is unset.
    /// </summary>
    public class TimeStretchProfile
    {
        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the UseAAFilter
        /// </summary>
        public bool UseAAFilter { get; set; }

        /// <summary>
        /// Gets or sets the AAFilterLength
        /// </summary>
        public int AAFilterLength { get; set; }

        /// <summary>
        /// Gets or sets the Overlap
        /// </summary>
        public int Overlap { get; set; }

        /// <summary>
        /// Gets or sets the Sequence
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// Gets or sets the SeekWindow
        /// </summary>
        public int SeekWindow { get; set; }

        /// <summary>
        /// Returns the Description
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }
}
