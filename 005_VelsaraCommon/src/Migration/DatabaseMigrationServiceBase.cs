using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Velsara.Common.Migration
{
    /// <summary>
    /// Brings a database to the application's version: a database without a recorded version is
    /// created new, one with an older version gets each pending migration in version order. Every
    /// applied version is written to the SchemaChangeLog table.
    /// </summary>
    public abstract class DatabaseMigrationServiceBase
    {
        private const string SchemaChangeLogTableName = nameof(SchemaChangeLog);

        private IDbConnection DbConnection { get; set; }

        /// <summary>
        /// Migration classes, each marked with DatabaseMigrationAttribute.
        /// </summary>
        protected abstract IEnumerable<Type> MigrationTypes { get; }

        /// <summary>
        /// The oldest database version the migrations can start from.
        /// </summary>
        protected abstract int FirstVersionWithMigrationSupport { get; }

        /// <summary>
        /// The version this application needs.
        /// </summary>
        protected abstract int ApplicationDbVersion { get; }

        public event MigrationsStartedHandler MigrationsStarted;

        public event MigrationBeganHandler MigrationBegan;

        public event MigrationProgressChangedHandler MigrationProgressChanged;

        protected void Initialize(IDbConnection connection)
        {
            DbConnection = connection;
        }

        /// <summary>
        /// Creates the full schema of a database that has no recorded version.
        /// </summary>
        protected abstract MigrationResult InitializeNewDb();

        protected abstract void LogException(Exception e, string sourceCodePositionId);

        /// <summary>
        /// The highest version in the change log; null when the table is missing or empty.
        /// </summary>
        protected int? GetDatabaseVersion()
        {
            if (!ExistsSchemaChangeLogTable())
            {
                return null;
            }

            return DbConnection.GetLastOrDefault<SchemaChangeLog>(null, log => log.Version)?.Version;
        }

        protected void InitializeSchemaChangeLogTableStructure()
        {
            DbConnection.CreateTable<SchemaChangeLog>();
        }

        /// <summary>
        /// The record that marks a newly created database as being at the application's version.
        /// </summary>
        protected SchemaChangeLog CreateInitialDbMigrationSchemaChangeLog()
        {
            return new SchemaChangeLog
            {
                Version = ApplicationDbVersion,
                MigrationName = nameof(MigrationExecutionType.InitializeNewDb),
                AppliedDate = DateTime.Now,
            };
        }

        /// <summary>
        /// Takes over the version of an older tracking scheme into an empty change log and then
        /// removes the old scheme, both in one transaction. A null legacy version means there is no
        /// older database, so nothing is written.
        /// </summary>
        protected void InitializeSchemaChangeLogWithLegacyDbVersion(Func<int?> getLegacyDbVersion, Action deleteLegacyMigrationTable)
        {
            if (DbConnection.GetRecordCount<SchemaChangeLog>() > 0)
            {
                return;
            }

            int? legacyDbVersion = getLegacyDbVersion();
            if (legacyDbVersion == null)
            {
                return;
            }

            DbConnection.RunInTransaction(() =>
            {
                DbConnection.Insert(new SchemaChangeLog
                {
                    Version = legacyDbVersion.Value,
                    MigrationName = "Legacy",
                    AppliedDate = DateTime.Now,
                });
                deleteLegacyMigrationTable();
            });
        }

        /// <summary>
        /// Runs each migration and its change log record in its own transaction, so a failure
        /// leaves the database at the last version that succeeded.
        /// </summary>
        public MigrationResult Migrate()
        {
            int? databaseVersion = GetDatabaseVersion();
            if (databaseVersion == null)
            {
                return InitializeNewDb();
            }

            if (databaseVersion < FirstVersionWithMigrationSupport || databaseVersion > ApplicationDbVersion)
            {
                return MigrationResult.Error(MigrationErrorType.BadMigrationTable);
            }

            var pendingMigrations = MigrationTypes
                .Select(type => new { Type = type, type.GetCustomAttribute<DatabaseMigrationAttribute>().Version })
                .Where(migration => migration.Version > databaseVersion && migration.Version <= ApplicationDbVersion)
                .OrderBy(migration => migration.Version)
                .ToList();

            if (pendingMigrations.Count == 0)
            {
                return MigrationResult.Success(MigrationExecutionType.NoMigration, null);
            }

            MigrationsStarted?.Invoke(this, new MigrationsStartedEventArgs(pendingMigrations.Count));

            IDatabaseMigration migration = null;
            for (int order = 0; order < pendingMigrations.Count; order++)
            {
                var pendingMigration = pendingMigrations[order];
                MigrationBegan?.Invoke(this, new MigrationBeganEventArgs(order));

                migration = null;
                var progressableMigration = default(IProgressableMigration);
                try
                {
                    migration = (IDatabaseMigration)Activator.CreateInstance(pendingMigration.Type);
                    migration.Init(DbConnection, pendingMigration.Version);

                    progressableMigration = migration as IProgressableMigration;
                    if (progressableMigration != null)
                    {
                        progressableMigration.ProgressChanged += OnMigrationProgressChanged;
                        progressableMigration.ResetProgress();
                    }

                    var changeLog = new SchemaChangeLog
                    {
                        Version = pendingMigration.Version,
                        MigrationName = pendingMigration.Type.Name,
                        AppliedDate = DateTime.Now,
                    };
                    DbConnection.RunInTransaction(() =>
                    {
                        migration.Up();
                        DbConnection.Insert(changeLog);
                    });

                    migration.DoAfterMigration();
                    progressableMigration?.FinishProgress();
                }
                catch (Exception exception)
                {
                    LogException(exception, $"{nameof(Migrate)}:{pendingMigration.Type.Name}");
                    return MigrationResult.Error(exception, migration);
                }
                finally
                {
                    if (progressableMigration != null)
                    {
                        progressableMigration.ProgressChanged -= OnMigrationProgressChanged;
                    }
                }
            }

            return MigrationResult.Success(MigrationExecutionType.Migration, migration);
        }

        private bool ExistsSchemaChangeLogTable()
        {
            return DbConnection.ExecuteScalar<int>(
                "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = ?",
                SchemaChangeLogTableName) > 0;
        }

        private void OnMigrationProgressChanged(object sender, MigrationProgressChangedEventArgs eventArgs)
        {
            MigrationProgressChanged?.Invoke(this, eventArgs);
        }
    }
}
