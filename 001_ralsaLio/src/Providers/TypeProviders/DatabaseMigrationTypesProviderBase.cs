/*
 * Keeps the concrete DatabaseMigrationBase<TDatabase> subclasses that are marked with
 * DatabaseMigrationAttribute. A concrete migration class without that attribute is never picked
 * up.
 */
using ralsaLio.Database;
using ralsaLio.Migration.Migrations;
using System;
using System.Reflection;
using Velsara.Common.Migration;

namespace ralsaLio.Providers.TypeProviders
{
    public abstract class DatabaseMigrationTypesProviderBase<TDatabase> : TypesProviderBase<DatabaseMigrationBase<TDatabase>>
        where TDatabase : IDatabase
    {
        protected override Func<Type, bool> TypePredicate => type =>
            IsAssignableFrom(type)
            && !type.IsAbstract
            && (type.GetCustomAttribute<DatabaseMigrationAttribute>() != null);
    }
}
