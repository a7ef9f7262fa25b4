/*
 * Adapts the shared Velsara migration engine to one database kind, resolving the migration types,
 * the first supported version and the target version from the container for TDatabase. Initialize
 * or InitializeWithDefaultConnection must come first: it stores the connection that every later
 * step uses and hands it to the engine inside a DbConnectionWrapper. InitializeDatabase then sets
 * up the change log, migrates, and turns every outcome into a task whose result is null on success
 * or an exception. The interface's events forward to the engine's own events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velsara.Common.Migration;
using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Database.Providers;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Migration.Migrations;
using ralsaLio.Providers;
using ralsaLio.Providers.TypeProviders;
using ralsaLio.Repositories;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Migration
{
  [IocRegisterIncludingInterfacesAsMultiInstance]
  public abstract class DatabaseMigrationServiceBase<TDatabase> : Velsara.Common.Migration.DatabaseMigrationServiceBase, IDatabaseMigrationService<TDatabase>, IMigrationService
    where TDatabase : IDatabase
  {
    /// <summary>
    /// Expression-bodied, so the container is consulted again on every read.
    /// </summary>
    protected override IEnumerable<Type> MigrationTypes => ContainerProvider.Resolve<ITypesProvider<DatabaseMigrationBase<TDatabase>>>().Types;

    protected override int FirstVersionWithMigrationSupport => ContainerProvider.Resolve<IDatabaseFirstVersionProvider<TDatabase>>().FirstDbVersion;

    protected override int ApplicationDbVersion => ContainerProvider.Resolve<IDatabaseTargetVersionProvider<TDatabase>>().TargetDbVersion;

    protected DatabaseConnection Connection { get; set; }

    /// <summary>
    /// Explicit interface events attach handlers directly to the base class events, so subscribers
    /// through IMigrationService receive the engine's notifications.
    /// </summary>
    event MigrationsStartedHandler IMigrationService.MigrationsStarted
    {
      add
      {
        base.MigrationsStarted += value;
      }
      remove
      {
        base.MigrationsStarted -= value;
      }
    }

    event MigrationBeganHandler IMigrationService.MigrationBegan
    {
      add
      {
        base.MigrationBegan += value;
      }
      remove
      {
        base.MigrationBegan -= value;
      }
    }

    event MigrationProgressChangedHandler IMigrationService.MigrationProgressChanged
    {
      add
      {
        base.MigrationProgressChanged += value;
      }
      remove
      {
        base.MigrationProgressChanged -= value;
      }
    }

    public void InitializeWithDefaultConnection()
    {
      Initialize(ContainerProvider.Resolve<ISingletonConnectionProvider<TDatabase>>().GetConnection());
    }

    public void Initialize(DatabaseConnection connection)
    {
      Connection = connection;
      base.Initialize(new DbConnectionWrapper(Connection));
    }

    public virtual bool ExistsPendingMigration()
    {
      // Any difference counts as pending, including a database newer than the application: version
      // 12 against 10 returns true.
      return GetDatabaseVersion() != ApplicationDbVersion;
    }

    /// <summary>
    /// Errors are returned as the task's result rather than thrown, and all work runs synchronously
    /// before the task is returned.
    /// </summary>
    public Task<Exception> InitializeDatabase()
    {
      try
      {
        InitializeSchemaChangeLog();
        var migrationResult = Migrate();
        if (migrationResult.IsOk)
        {
          return Task.FromResult<Exception>(null);
        }

        if (migrationResult.Exception != null)
        {
          return Task.FromResult(migrationResult.Exception);
        }

        // A bad migration table maps to the not-supported message; other failures without an
        // exception get the generic migration error.
        if (migrationResult.ErrorType == MigrationErrorType.BadMigrationTable)
        {
          return Task.FromResult<Exception>(new Exception(Strings.NotSupportedDb));
        }

        return Task.FromResult(migrationResult.Exception ?? new Exception(Strings.DbMigrationError));
      }
      catch (Exception exception)
      {
        // Exceptions thrown outside Migrate are wrapped, keeping the original as the inner
        // exception.
        return Task.FromResult<Exception>(new Exception(Strings.DbMigrationError, exception));
      }
    }

    protected virtual void InitializeSchemaChangeLog()
    {
      InitializeSchemaChangeLogTableStructure();
    }

    /// <summary>
    /// Creates the tables of every registered repository and inserts the initial change-log row
    /// inside one transaction.
    /// </summary>
    protected override MigrationResult InitializeNewDb()
    {
      SchemaChangeLog changeLog;
      IEnumerable<IRepository<TDatabase>> repositories;

      try
      {
        changeLog = CreateInitialDbMigrationSchemaChangeLog();
        var repositoryTypes = ContainerProvider.Resolve<ITypesProvider<IRepository<TDatabase>>>().Types;
        // Lazy sequence: the instances are created by Activator during the loop inside the
        // transaction, and each type needs a public parameterless constructor.
        repositories = repositoryTypes.Select(type => (IRepository<TDatabase>)Activator.CreateInstance(type));

        Connection.RunInTransaction(() =>
        {
          foreach (var repository in repositories)
          {
            repository.Initialize();
          }

          Connection.Insert(changeLog);
        });

        return MigrationResult.Success(MigrationExecutionType.InitializeNewDb, null);
      }
      catch (Exception exception)
      {
        // Failures are logged and returned as an error result instead of being rethrown.
        LogException(exception, string.Empty);
        return MigrationResult.Error(exception, null);
      }
    }

    protected override void LogException(Exception e, string sourceCodePositionId)
    {
      ExceptionService.LogException(e);
    }
  }
}
