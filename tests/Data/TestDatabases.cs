using System;
using System.IO;
using Prism.Events;
using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Database.Providers;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Migration;
using ralsaLio.Providers;
using ralsaLio.Utils;
using Unity;
using Xunit;

namespace ralsaLio.Tests.Data
{
    /// <summary>
    /// The app's registrations in a fresh container, with the company and global databases as
    /// files in a temporary folder. ContainerProvider is static, so the tests that use it run one
    /// after another.
    /// </summary>
    public sealed class TestDatabases : IDisposable
    {
        public const string Collection = "ralsaLio.ContainerProvider";

        private readonly string directory = Path.Combine(Path.GetTempPath(), "ralsaLio-data-" + Guid.NewGuid().ToString("N"));

        public TestDatabases()
        {
            Directory.CreateDirectory(directory);

            var container = new UnityContainer();
            ContainerProvider.UseCustomContainerInstance(container);
            ContainerExtensions.RegisterTypesToDependencyContainer(typeof(DatabaseConnection).Assembly);
            container.RegisterInstance<IActiveDatabasePathProvider<ICompanyDatabase>>(new FilePath(Path.Combine(directory, "company.db")));
            container.RegisterInstance<IActiveDatabasePathProvider<IGlobalDatabase>>(new FilePath(Path.Combine(directory, "global.db")));
        }

        /// <summary>
        /// Runs the app's migration service of the database over its file; null means success.
        /// </summary>
        public Exception Migrate<TDatabase>()
            where TDatabase : IDatabase
        {
            var migrationService = ContainerProvider.Resolve<IDatabaseMigrationService<TDatabase>>();
            migrationService.InitializeWithDefaultConnection();
            return migrationService.InitializeDatabase().Result;
        }

        public DatabaseConnection Connection<TDatabase>()
            where TDatabase : IDatabase
        {
            return ContainerProvider.Resolve<ISingletonConnectionProvider<TDatabase>>().GetConnection();
        }

        /// <summary>
        /// Settings leave the event aggregator in their finalizers, which would throw without a
        /// container (the app always has one); after the test a container with an aggregator stays
        /// in place for them.
        /// </summary>
        public void Dispose()
        {
            ContainerProvider.Resolve<ISingletonConnectionProvider<ICompanyDatabase>>().Close();
            ContainerProvider.Resolve<ISingletonConnectionProvider<IGlobalDatabase>>().Close();
            var afterTest = new UnityContainer();
            afterTest.RegisterInstance<IEventAggregator>(new EventAggregator());
            ContainerProvider.UseCustomContainerInstance(afterTest);
            Directory.Delete(directory, true);
        }

        private class FilePath : IActiveDatabasePathProvider<ICompanyDatabase>, IActiveDatabasePathProvider<IGlobalDatabase>
        {
            public FilePath(string path)
            {
                Path = path;
            }

            public string Path { get; }
        }
    }

    [CollectionDefinition(TestDatabases.Collection)]
    public class TestDatabasesCollection
    {
    }
}
