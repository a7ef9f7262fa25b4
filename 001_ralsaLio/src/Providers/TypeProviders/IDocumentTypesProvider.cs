/*
 * Contract that exposes a list of document types as Type objects.
 */
using System;
using System.Collections.Generic;

namespace ralsaLio.Providers.TypeProviders
{
    interface IDocumentTypesProvider
    {
        List<Type> DocumentTypes { get; }
    }
}
