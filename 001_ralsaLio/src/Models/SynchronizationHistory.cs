using ralsaLio.Database.Attributes;
using ralsaLio.Constants;
using System;
using ralsaLio.Constants.Xml;

namespace ralsaLio.Models
{
    /// <summary>
    /// One row per finished synchronization run.
    /// </summary>
    [CompanyDatabase]
    [SQLite.Table("SynchronizationHistory")]
    public class SynchronizationHistory : EntityBase
    {
        private DateTimeOffset date;

        /// <summary>
        /// Sync number. Voiced by server.
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Date of synchronization. Saves in UTC. Gets in local time
        /// </summary>
        public DateTimeOffset Date
        {
            get => date;
            // Converts on every assignment, including when SQLite-net loads a row, so values read
            // back are in local time.
            set => date = GetLocalTimeFromUtcDatabaseTime(value);
        }

        /// <summary>
        /// Type of synchronization. Full or partial.
        /// </summary>
        public SyncTypeEnum SyncType { get; set; }

        /// <summary>
        /// Type of synchronization package.
        /// </summary>
        public SyncPackageType PackageType { get; set; }

        /// <summary>
        /// Specify agenda that has been synced.
        /// </summary>
        public AgendaType Agenda { get; set; }

        /// <summary>
        /// log of synchronization
        /// </summary>
        public string Log { get; set; }
    }
}
