using System.Linq;
using System.Reflection;
using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Migration.Migrations;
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
        /// The first run creates the tables and logs the newest migration version; the second run
        /// finds nothing to do and logs nothing.
        /// </summary>
        private static void MigrateTwice<TDatabase>(params string[] tables)
            where TDatabase : IDatabase
        {
            using (var databases = new TestDatabases())
            {
                Assert.Null(databases.Migrate<TDatabase>());

                var connection = databases.Connection<TDatabase>();
                Assert.All(tables, table => Assert.True(connection.ExistsTable(table), table));
                Assert.Equal(NewestMigrationVersion<TDatabase>(), Assert.Single(connection.Table<SchemaChangeLog>().ToList()).Version);

                Assert.Null(databases.Migrate<TDatabase>());
                Assert.Single(connection.Table<SchemaChangeLog>().ToList());
            }
        }

        private static int NewestMigrationVersion<TDatabase>()
            where TDatabase : IDatabase
        {
            return typeof(DatabaseConnection).Assembly.GetTypes()
                .Where(type => !type.IsAbstract && typeof(DatabaseMigrationBase<TDatabase>).IsAssignableFrom(type))
                .Max(type => type.GetCustomAttribute<DatabaseMigrationAttribute>().Version);
        }
    }
}
