/*
 * Builds a readable list of the warehouse categories linked to a stock item, off the calling
 * thread. It resolves the category repository, takes each category's String value and joins them
 * with a comma and a space, so two categories give "A, B".
 */
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using Velsara.Common.Extensions;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public class WarehouseCategoryService : ServiceBase<WarehouseCategory, ICompanyDatabase>
    {
        public Task<string> GetWarehouseCategoriesOfStockItemAsTextAsync(Guid stockItemId, CancellationToken token = default)
        {
            return ExecuteAsync(() =>
            {
                var warehouseCaregoriesOfStockItem = ContainerProvider.Resolve<WarehouseCategoryRepository>().GetWarehouseCategoriesOfStockItem(stockItemId);

                var warehouseCaregoriesOfStockItemAsString = warehouseCaregoriesOfStockItem.Select(n => n.String);

                return warehouseCaregoriesOfStockItemAsString.JoinStringsWith(", ");
            }, token);
        }

    }
}
