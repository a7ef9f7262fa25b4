/*
 * Runs the app's own migrations on the test databases. An empty company or global database must
 * come out with its tables and a single log row at the newest version, and a second run must
 * change nothing. One 2017 settings migration is also run by hand while the culture changes. The
 * tests share TestDatabases through their collection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Migration;
using ralsaLio.Migration.Migrations;
using ralsaLio.Migration.Migrations.CompanyDatabase._2017;
using Velsara.Common.Migration;
using Xunit;

namespace ralsaLio.Tests.Data
{
    [Collection(TestDatabases.Collection)]
    public class DatabaseMigrationTests
    {
        [Fact]
        public void EmptyCompanyDatabaseIsCreatedAtTheNewestVersionOnce()
        {
            MigrateTwice<ICompanyDatabase>("Document", "DocumentItem", "DocumentPayment", "IssueSlip", "StockItem", "Settings", "Company", "PaymentMethod");
        }

        [Fact]
        public void EmptyGlobalDatabaseIsCreatedAtTheNewestVersionOnce()
        {
            MigrateTwice<IGlobalDatabase>("CompanyUnit", "Country", "MphUser");
        }

        /// <summary>
        /// The 2017 settings step on a phone in English; the date it stores reads back the same
        /// after the phone is switched to Czech.
        /// </summary>
        [Fact]
        public void EetUsedFromIsReadBackAfterTheLanguageChanges()
        {
            // Uses a file of its own outside TestDatabases; the finally block deletes it and
            // restores the culture even when an assert fails.
            string path = Path.Combine(Path.GetTempPath(), "ralsaLio-eet-" + Guid.NewGuid().ToString("N") + ".db");
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                using (var connection = new DatabaseConnection(path, false))
                {
                    connection.Execute("CREATE TABLE Document (Id varchar(36), EetStatus integer)");
                    connection.Execute("CREATE TABLE Settings (Id varchar(36))");
                    connection.Execute("INSERT INTO Settings (Id) VALUES ('1')");
                    var migration = new TableSettingsAndColumnIsEetUsedAndEetUsedFrom();
                    // Init hands the migration the wrapped connection and its version before Up
                    // runs.
                    migration.Init(new DbConnectionWrapper(connection), 2017010200);

                    // The value is written under en-US and read under cs-CZ, so the stored date
                    // must not depend on the culture at either end to read back as 1 December
                    // 2016.
                    CultureInfo.CurrentCulture = new CultureInfo("en-US");
                    migration.Up();
                    CultureInfo.CurrentCulture = new CultureInfo("cs-CZ");

                    Assert.Equal(new DateTime(2016, 12, 1), connection.Query<EetSettings>("SELECT EetUsedFrom FROM Settings").Single().EetUsedFrom);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        /// <summary>
        /// Maps the single EetUsedFrom column that the query reads.
        /// </summary>
        private class EetSettings
        {
            public DateTime EetUsedFrom { get; set; }
        }

        /// <summary>
        /// The first run creates the tables and logs the newest migration version; the second run
        /// finds nothing to do and logs nothing.
        /// </summary>
        private static void MigrateTwice<TDatabase>(params string[] tables)
            where TDatabase : IDatabase
        {
            using (var databases = new TestDatabases())
            {
                // Migrate returns null when it reports no error.
                Assert.Null(databases.Migrate<TDatabase>());

                var connection = databases.Connection<TDatabase>();
                Assert.All(tables, table => Assert.True(connection.ExistsTable(table), table));
                // A new database gets exactly one log row, carrying the newest version, not one
                // row per migration.
                Assert.Equal(NewestMigrationVersion<TDatabase>(), Assert.Single(connection.Table<SchemaChangeLog>().ToList()).Version);

                // The second run must succeed without adding a log row.
                Assert.Null(databases.Migrate<TDatabase>());
                Assert.Single(connection.Table<SchemaChangeLog>().ToList());
            }
        }

        private static int NewestMigrationVersion<TDatabase>()
            where TDatabase : IDatabase
        {
            // The expected version is the largest DatabaseMigration attribute among the concrete
            // DatabaseMigrationBase<TDatabase> classes in the assembly of DatabaseConnection, so
            // adding a migration raises it without changing the test.
            return typeof(DatabaseConnection).Assembly.GetTypes()
                .Where(type => !type.IsAbstract && typeof(DatabaseMigrationBase<TDatabase>).IsAssignableFrom(type))
                .Max(type => type.GetCustomAttribute<DatabaseMigrationAttribute>().Version);
        }
    }
}
