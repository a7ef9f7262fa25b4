/*
 * Builds a database path by passing the subclass file name to the resolved path provider on every
 * read, so a changed name applies at once.
 */
using ralsaLio.Providers;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Database.Providers
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public abstract class ActiveDatabasePathProviderBase<TDatabase> : IActiveDatabasePathProvider<TDatabase>
        where TDatabase : IDatabase
    {
        protected abstract string DbFileName { get; }

        public string Path => ContainerProvider.Resolve<IDatabasePathProvider>().GetPath(DbFileName);
    }
}
