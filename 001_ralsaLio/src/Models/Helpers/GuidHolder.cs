using System;

namespace ralsaLio.Models.Helpers
{
    /// <summary>
    /// Holds a single Guid as a query result row.
    /// </summary>
    public class GuidHolder
    {
        /// <summary>
        /// Column alias under which a query returns the Guid.
        /// </summary>
        public const string GuidAlias = nameof(Guid);

        public Guid Guid { get; set; }
    }
}
