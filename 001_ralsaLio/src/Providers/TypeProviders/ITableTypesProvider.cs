/*
 * Lists Type objects, keyed only by the TDatabase parameter, which must implement IDatabase.
 */
using ralsaLio.Database;
using System;
using System.Collections.Generic;

namespace ralsaLio.Providers.TypeProviders
{
    public interface ITableTypesProvider<TDatabase> where TDatabase : IDatabase
    {
        List<Type> Types { get; }
    }
}
