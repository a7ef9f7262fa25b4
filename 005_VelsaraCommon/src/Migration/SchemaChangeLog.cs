using System;

namespace Velsara.Common.Migration
{
    /// <summary>
    /// One row per applied database version; the highest Version is the database's version.
    /// </summary>
    public class SchemaChangeLog
    {
        public int Version { get; set; }

        /// <summary>
        /// The migration class that was run, or how the version was reached when no migration ran.
        /// </summary>
        public string MigrationName { get; set; }

        public DateTime AppliedDate { get; set; }
    }
}
