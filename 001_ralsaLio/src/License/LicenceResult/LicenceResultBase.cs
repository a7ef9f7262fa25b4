using System;

namespace ralsaLio.License.LicenceResult
{
    /// <summary>
    /// Base class which holds common attributes for more specific licence results.
    /// </summary>
    public abstract class LicenceResultBase
    {
        #region Properties - Public

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public LicenceState State { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the server time so client can detect if its time is valid.
        /// </summary>
        /// <value>
        /// The response time.
        /// </value>
        public DateTimeOffset? ServerTime { get; set; }

        /// <summary>
        /// Gets or sets the time to which licence is valid.
        /// </summary>
        /// <value>
        /// The valid to.
        /// </value>
        public DateTimeOffset? ValidTo { get; set; }

        #endregion
    }
}
