/*
 * Finds EntityBase table types whose database attribute names ICompanyDatabase.
 */
using ralsaLio.Database;

namespace ralsaLio.Providers.TypeProviders
{
    public class TableTypesProvider : TableTypesProviderBase<ICompanyDatabase>
    {
    }
}
