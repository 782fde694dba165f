namespace BridaNex
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The Brirolia service information.
    /// </summary>
    public class BriroliaServiceInfo
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        public string Size { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the brirolia status.
        /// </summary>
        public BriroliaStatusType BriroliaStatus { get; set; }

        /// <summary>
        /// Gets or sets the idle since time.
        /// </summary>
        public DateTime? IdleSince { get; set; }

        /// <summary>
        /// Gets or sets the calc start time.
        /// </summary>
        public DateTime? CalcStartTime { get; set; }

        /// <summary>
        /// Gets or sets the jobs.
        /// </summary>
        public List<string> Jobs { get; set; }
    }
}
