/*
 * Computes a database kind's target version once, in the constructor: the highest
 * DatabaseMigrationAttribute version among that database's migration types, or the first version
 * when there are none. For example, migrations at versions A < B give B. A migration type without
 * the attribute makes GetCustomAttribute return null, and the constructor throws.
 */
using System.Linq;
using System.Reflection;
using ralsaLio.Migration.Migrations;
using ralsaLio.Providers;
using ralsaLio.Providers.TypeProviders;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Database.Providers
{
    [IocRegisterIncludingInterfacesAsSingleton]
    abstract class DatabaseTargetVersionProviderBase<TDatabase> : IDatabaseTargetVersionProvider<TDatabase>
        where TDatabase : IDatabase
    {
        public int TargetDbVersion { get; }

        protected DatabaseTargetVersionProviderBase()
        {
            var migrationTypeProvider = ContainerProvider.Resolve<ITypesProvider<DatabaseMigrationBase<TDatabase>>>();
            var migrationTypes = migrationTypeProvider.Types;
            TargetDbVersion = migrationTypes.Any()
                ? migrationTypes.Max(type => type.GetCustomAttribute<Velsara.Common.Migration.DatabaseMigrationAttribute>().Version)
                : ContainerProvider.Resolve<IDatabaseFirstVersionProvider<TDatabase>>().FirstDbVersion;
        }
    }
}
