/*
 * Supplies app property names as a list of strings.
 */
using System.Collections.Generic;

namespace ralsaLio.AppProperties
{
    public interface IAppPropertyNamesProvider
    {
        List<string> PropertyNames { get; }
    }
}
