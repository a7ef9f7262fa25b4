/*
 * Lists Type objects; the generic T appears in no member signature.
 */
using System;
using System.Collections.Generic;

namespace ralsaLio.Providers.TypeProviders
{
    public interface ITypesProvider<T>
    {
        List<Type> Types { get; }
    }
}
