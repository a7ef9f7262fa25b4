/*
 * Collects the non-interface IDocument types marked with SQLite's TableAttribute, which maps a
 * type to a database table.
 */
using ralsaLio.Models.Documents;
using SQLite;
using System;
using System.Reflection;

namespace ralsaLio.Providers.TypeProviders
{
    public class DocumentTypesProvider : TypesProviderBase<IDocument>
    {
        protected override Func<Type, bool> TypePredicate => type =>
            IsAssignableFrom(type)
            && !type.IsInterface
            && (type.GetCustomAttribute<TableAttribute>() != null);
    }
}
