/*
 * Base for per-database first-version providers; the subclasses shown here return fixed constants.
 */
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Database.Providers
{
    [IocRegisterIncludingInterfacesAsSingleton]
    abstract class DatabaseFirstVersionProviderBase<TDatabase> : IDatabaseFirstVersionProvider<TDatabase>
        where TDatabase : IDatabase
    {
        public abstract int FirstDbVersion { get; }
    }
}
