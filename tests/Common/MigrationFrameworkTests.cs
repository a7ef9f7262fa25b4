/*
 * Drives DatabaseMigrationServiceBase against a temporary SQLite file, using small test migrations
 * that alter one Item table. Each test builds a legacy state by hand (an Item table plus a version
 * handed over through TakeOverLegacyVersion), runs Migrate, and checks the result, the schema
 * change log, the columns and the raised events. The Service subclass derives the application
 * version from the number of migration types it is given, so the set of types passed decides the
 * target version. Service events and logged errors collect in one list, in the order they occur.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using SQLite;
using Velsara.Common.Migration;
using Xunit;

namespace ralsaLio.Tests.Common
{
    public class MigrationFrameworkTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own file. Dispose closes the
        /// connection before the file is deleted.
        /// </summary>
        private readonly string dbPath = Path.Combine(Path.GetTempPath(), $"migration-{Guid.NewGuid():N}.db");

        private readonly SQLiteConnection connection;

        public MigrationFrameworkTests()
        {
            connection = new SQLiteConnection(dbPath);
        }

        public void Dispose()
        {
            connection.Dispose();
            File.Delete(dbPath);
        }

        /// <summary>
        /// Adapter that gives the service the IDbConnection it expects over the test's
        /// SQLiteConnection.
        /// </summary>
        private class Connection : IDbConnection
        {
            public SQLiteConnection Db { get; set; }

            public void RunInTransaction(Action action) => Db.RunInTransaction(action);

            public T ExecuteScalar<T>(string query, params object[] args) => Db.ExecuteScalar<T>(query, args);

            public int GetRecordCount<TEntity>() where TEntity : class, new() => Db.Table<TEntity>().Count();

            public void CreateTable<T>() => Db.CreateTable(typeof(T));

            public int Insert(object entity) => Db.Insert(entity);

            public TEntity GetLastOrDefault<TEntity>(Expression<Func<TEntity, bool>> filterExpr, Expression<Func<TEntity, object>> orderExpr)
                where TEntity : class, new()
            {
                var query = Db.Table<TEntity>();
                // A null filter skips Where; the last entity is the first one after a descending
                // sort by orderExpr, or null on an empty table.
                return (filterExpr == null ? query : query.Where(filterExpr)).OrderByDescending(orderExpr).FirstOrDefault();
            }
        }

        private abstract class SqlMigration : IDatabaseMigration, IProgressableMigration
        {
            protected SQLiteConnection Db { get; private set; }

            public event MigrationProgressChangedHandler ProgressChanged;

            /// <summary>
            /// Init casts to the test's Connection, so these migrations run only through that
            /// adapter.
            /// </summary>
            public void Init(IDbConnection dbConnection, int version) => Db = ((Connection)dbConnection).Db;

            public abstract void Up();

            public void DoAfterMigration()
            {
            }

            /// <summary>
            /// These raise progress 0 and 1, which show in the event list as "progress 0" and
            /// "progress 1" for each migration.
            /// </summary>
            public void ResetProgress() => ProgressChanged?.Invoke(this, new MigrationProgressChangedEventArgs(0m));

            public void FinishProgress() => ProgressChanged?.Invoke(this, new MigrationProgressChangedEventArgs(1m));
        }

        [DatabaseMigration(2)]
        private class AddNote : SqlMigration
        {
            public override void Up() => Db.Execute("ALTER TABLE Item ADD COLUMN Note varchar");
        }

        [DatabaseMigration(3)]
        private class AddPrice : SqlMigration
        {
            public override void Up() => Db.Execute("ALTER TABLE Item ADD COLUMN Price float");
        }

        [DatabaseMigration(4)]
        private class Broken : SqlMigration
        {
            public override void Up()
            {
                Db.Execute("ALTER TABLE Item ADD COLUMN Stock float");
                // This statement fails because no Missing table exists. The test then finds no
                // Stock column, so the first statement must have been rolled back along with it.
                Db.Execute("ALTER TABLE Missing ADD COLUMN Stock float");
            }
        }

        private class Service : DatabaseMigrationServiceBase
        {
            private readonly Connection dbConnection;

            public Service(SQLiteConnection db, params Type[] migrationTypes)
            {
                dbConnection = new Connection { Db = db };
                MigrationTypes = migrationTypes;
                // One more than the migration count: legacy version 1 plus migrations numbered
                // from 2, so AddNote and AddPrice give 3.
                ApplicationDbVersion = migrationTypes.Length + 1;
                // The connection and the log table structure are set up here, before any test
                // reads or takes over a version.
                Initialize(dbConnection);
                InitializeSchemaChangeLogTableStructure();
            }

            public List<string> Events { get; } = new List<string>();

            protected override IEnumerable<Type> MigrationTypes { get; }

            protected override int FirstVersionWithMigrationSupport => 1;

            protected override int ApplicationDbVersion { get; }

            public int? Version => GetDatabaseVersion();

            public void TakeOverLegacyVersion(int? legacyVersion) =>
                InitializeSchemaChangeLogWithLegacyDbVersion(() => legacyVersion, () => dbConnection.Db.Execute("DROP TABLE IF EXISTS Migration"));

            protected override MigrationResult InitializeNewDb()
            {
                // Creates Item with every column the migrations would add, then logs the initial
                // version.
                dbConnection.Db.Execute("CREATE TABLE Item (Name varchar, Note varchar, Price float, Stock float)");
                dbConnection.Insert(CreateInitialDbMigrationSchemaChangeLog());
                return MigrationResult.Success(MigrationExecutionType.InitializeNewDb, null);
            }

            protected override void LogException(Exception e, string sourceCodePositionId)
            {
                // Keeps the position id, such as "Migrate:Broken" when Broken fails.
                Events.Add("error " + sourceCodePositionId);
            }
        }

        private Service CreateServiceWithEvents(params Type[] migrationTypes)
        {
            var service = new Service(connection, migrationTypes);
            service.MigrationsStarted += (s, e) => service.Events.Add($"started {e.PendingMigrationCount}");
            service.MigrationBegan += (s, e) => service.Events.Add($"began {e.MigrationOrder}");
            service.MigrationProgressChanged += (s, e) => service.Events.Add($"progress {e.Progress}");
            return service;
        }

        [Fact]
        public void LegacyDatabaseGetsThePendingMigrationsInVersionOrder()
        {
            connection.Execute("CREATE TABLE Item (Name varchar)");
            connection.Execute("CREATE TABLE Migration (Version integer)");
            // The types are passed out of version order, yet "began 0" then "began 1" with the
            // final columns show both ran in order from legacy version 1.
            var service = CreateServiceWithEvents(typeof(AddPrice), typeof(AddNote));
            service.TakeOverLegacyVersion(1);

            var result = service.Migrate();

            Assert.True(result.IsOk);
            Assert.Equal(MigrationExecutionType.Migration, result.ExecutionType);
            // Legacy version 1 plus one row for each migration run.
            Assert.Equal(new[] { 1, 2, 3 }, connection.Table<SchemaChangeLog>().ToList().Select(log => log.Version).OrderBy(v => v));
            Assert.Equal(new[] { "started 2", "began 0", "progress 0", "progress 1", "began 1", "progress 0", "progress 1" }, service.Events);
            Assert.Equal(0, connection.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE name = 'Migration'"));
            // This insert would throw if Note or Price were missing.
            connection.Execute("INSERT INTO Item (Name, Note, Price) VALUES ('a', 'b', 1.5)");
        }

        [Fact]
        public void FailedMigrationIsRolledBackAndKeepsTheLastGoodVersion()
        {
            connection.Execute("CREATE TABLE Item (Name varchar)");
            // Three types give application version 4; versions 2 and 3 succeed, Broken (4) fails,
            // so the version stays 3.
            var service = CreateServiceWithEvents(typeof(AddNote), typeof(Broken), typeof(AddPrice));
            service.TakeOverLegacyVersion(1);

            var result = service.Migrate();

            Assert.False(result.IsOk);
            Assert.Equal(MigrationErrorType.MigrationFailed, result.ErrorType);
            Assert.IsType<Broken>(result.Migration);
            Assert.Equal(3, service.Version);
            Assert.DoesNotContain(connection.GetTableInfo("Item"), column => column.Name == "Stock");
            Assert.Contains("error Migrate:Broken", service.Events);
        }

        [Fact]
        public void NewerDatabaseIsRejected()
        {
            connection.Execute("CREATE TABLE Item (Name varchar)");
            var service = CreateServiceWithEvents(typeof(AddNote));
            // Legacy version 5 is newer than the application version 2 that one migration gives.
            service.TakeOverLegacyVersion(5);

            var result = service.Migrate();

            Assert.Equal(MigrationErrorType.BadMigrationTable, result.ErrorType);
            Assert.Equal(5, service.Version);
        }
    }
}
