/*
 * Migrates the company database, reporting nothing pending while the company table is absent, and
 * carries the older version record into the schema change log. With the company table present, the
 * legacy version is the first row of the Migration table, or the first migration-supporting
 * version when that table is missing.
 */
using Velsara.Common.Migration;
using ralsaLio.Database;
using ralsaLio.Providers;
using ralsaLio.Repositories;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Migration
{
    public class CompanyDatabaseMigrationService : DatabaseMigrationServiceBase<ICompanyDatabase>
    {
        private const string LegacyMigrationTableName = "Migration";

        public override bool ExistsPendingMigration()
        {
            var repository = new CompanyRepository(Connection);
            if (!repository.ExistsTable())
            {
                return false;
            }

            return base.ExistsPendingMigration();
        }

        protected override void InitializeSchemaChangeLog()
        {
            base.InitializeSchemaChangeLog();
            // Runs after the base has set up the change-log table structure; the legacy version
            // reader and the legacy-table drop are handed over as callbacks.
            base.InitializeSchemaChangeLogWithLegacyDbVersion(GetLegacyDbVersion, DeleteLegacyMigrationTable);
        }

        private int? GetLegacyDbVersion()
        {
            var repository = new CompanyRepository(Connection);
            if (!repository.ExistsTable())
            {
                // Null means there is no legacy version to carry over, because the company table
                // itself is missing.
                return null;
            }

            if (!Connection.ExistsTable(LegacyMigrationTableName))
            {
                return FirstVersionWithMigrationSupport;
            }

            var version = Connection.ExecuteScalar<int>("SELECT Version FROM Migration LIMIT 1;");
            return version;
        }

        private void DeleteLegacyMigrationTable()
        {
            Connection.DropTableIfExists(LegacyMigrationTableName);
        }
    }
}
