/*
 * Keeps every type assignable to IRepository<TDatabase> that is neither an interface nor abstract,
 * so only instantiable repositories are listed.
 */
using ralsaLio.Database;
using ralsaLio.Repositories;
using System;

namespace ralsaLio.Providers.TypeProviders
{
    public abstract class RepositoryTypesProviderBase<TDatabase> : TypesProviderBase<IRepository<TDatabase>>
        where TDatabase : IDatabase
    {
        protected override Func<Type, bool> TypePredicate => type =>
            IsAssignableFrom(type)
            && !type.IsInterface
            && !type.IsAbstract;
    }
}
