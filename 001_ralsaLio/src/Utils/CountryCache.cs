/*
 * Loads the countries once and keeps them in memory, sorted for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Providers;
using ralsaLio.Repositories.GlobalDatabase;
using Velsara.Common.Extensions;

namespace ralsaLio.Utils
{
    public static class CountryCache
    {
        private static List<Country> countries;

        /// <summary>
        /// NotIn is false for CZ and SK, and false sorts before true, so those two come first. Each
        /// group is then sorted by name, ignoring case.
        /// </summary>
        public static List<Country> Countries
            => countries ??= ContainerProvider
                .Resolve<CountryRepository>()
                .GetQuery()
                .ToList()
                .OrderBy(i => i.Code.NotIn("CZ", "SK"))
                .ThenBy(i => i.Name, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
    }
}
