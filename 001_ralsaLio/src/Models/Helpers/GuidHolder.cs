using System;

namespace ralsaLio.Models.Helpers
{
    /// <summary>
    /// Holds a single Guid as a query result row.
    /// </summary>
    public class GuidHolder
    {
        public Guid Guid { get; set; }
    }
}
