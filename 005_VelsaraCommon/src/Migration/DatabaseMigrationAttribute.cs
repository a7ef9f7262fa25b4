using System;

namespace Velsara.Common.Migration
{
    /// <summary>
    /// Marks a migration class with the database version it brings the database to. Versions are
    /// dates with a sequence number, e.g. 2018082800, so a higher number runs later.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DatabaseMigrationAttribute : Attribute
    {
        public DatabaseMigrationAttribute(int version)
        {
            Version = version;
        }

        public int Version { get; }
    }
}
