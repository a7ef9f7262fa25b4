/*
 * Selects the EntityBase types whose database attribute targets exactly TDatabase, so each entity
 * appears only in the table list of the database it names.
 */
using ralsaLio.Database;
using ralsaLio.Database.Attributes;
using ralsaLio.Models;
using System;
using System.Reflection;

namespace ralsaLio.Providers.TypeProviders
{
    public class TableTypesProviderBase<TDatabase> : TypesProviderBase<EntityBase>, ITableTypesProvider<TDatabase>
        where TDatabase : IDatabase
    {
        protected override Func<Type, bool> TypePredicate => type =>
        {
            if (!IsAssignableFrom(type))
            {
                return false;
            }

            // Passing false means the attribute must be declared on the entity class itself. An
            // attribute on a base class is ignored.
            DatabaseAttributeBase databaseAttribute = type.GetCustomAttribute<DatabaseAttributeBase>(false);

            if (databaseAttribute is null)
            {
                return false;
            }

            return databaseAttribute.DatabaseType == typeof(TDatabase);
        };
    }
}
