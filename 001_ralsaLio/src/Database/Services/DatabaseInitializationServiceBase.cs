/*
 * Brings one database kind to its target version at startup and prepares it for use.
 * InitializeService stores the progress sinks and comes before InitializeDatabase. That call
 * reports the start message, runs the migrations, creates any missing declared indexes through the
 * shared connection provider, and vacuums the file. If migration hands back an exception, it is
 * logged and shown in a dialog, the application is told to close, and a failed result is returned
 * without the later steps.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Migration;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;
using Velsara.Common.Extensions;
using Xamarin.Forms;

namespace ralsaLio.Database.Services
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class DatabaseInitializationServiceBase<TDatabase> : IDatabaseInitializationService<TDatabase>
        where TDatabase : IDatabase
    {
        protected abstract string StartProgressMessage { get; }

        private IProgress<string> Progress { get; set; }
        private IProgress<string> MigrationProgress { get; set; }

        public void InitializeService(IProgress<string> progress, IProgress<string> migrationProgress)
        {
            Progress = progress;
            MigrationProgress = migrationProgress;
        }

        public virtual async Task<DatabaseInitializationResult> InitializeDatabase()
        {
            Progress?.Report(StartProgressMessage);

            if (!await MigrateDatabase())
            {
                return new DatabaseInitializationResult(false);
            }

            var singletonConnectionProvider = ContainerProvider.Resolve<ISingletonConnectionProvider<TDatabase>>();
            singletonConnectionProvider.CreateIndicesIfNeeded();

            // This runs last; failures inside Vacuum are only logged, so a failed compaction still
            // yields a successful result.
            VacuumDatabase();

            return new DatabaseInitializationResult(true);
        }

        private async Task<bool> MigrateDatabase()
        {
            var databaseMigrationService = ContainerProvider.Resolve<IDatabaseMigrationService<TDatabase>>();
            databaseMigrationService.InitializeWithDefaultConnection();

            Exception exception;
            // The executor is wired to the migration service and progress sinks before migration
            // runs and is disposed after it. Task.Run keeps migration off the calling thread, and
            // migration returns its failure as a value instead of throwing.
            using (var migrationExecutor = ContainerProvider.Resolve<IMigrationExecutor>())
            {
                migrationExecutor.Initialize(databaseMigrationService, Progress, MigrationProgress);
                exception = await Task.Run(async () => await databaseMigrationService.InitializeDatabase());
            }

            if (exception != null)
            {
                ExceptionService.LogException(exception);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                    Resources.Strings.Error,
                    exception.Message,
                    Resources.Strings.Ok);
                DependencyService.Get<IApplicationService>().Close();
                return false;
            }
            return true;
        }

        private void VacuumDatabase()
        {
            var singletonConnectionProvider = ContainerProvider.Resolve<ISingletonConnectionProvider<TDatabase>>();
            var connection = singletonConnectionProvider.GetConnection();

            connection.Vacuum();
        }
    }
}
