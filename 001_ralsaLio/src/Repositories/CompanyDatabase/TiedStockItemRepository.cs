/*
 * Gives TiedStockItem the company database repository base, with no members of its own.
 */
using ralsaLio.Models;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class TiedStockItemRepository : CompanyDatabaseRepositoryBase<TiedStockItem>
    {
    }
}
