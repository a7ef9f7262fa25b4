/*
 * Creates a category with PhId 0, named from Strings.AllCategories, for use as an all-categories
 * choice.
 */
using ralsaLio.Models;
using ralsaLio.Resources;

namespace ralsaLio.Utils
{
    public static class WarehouseCategoryHelper
    {
        public static WarehouseCategory GetZeroWarehouseCategory()
        {
            return new WarehouseCategory
            {
                PhId = 0,
                Name = Strings.AllCategories
            };
        }
    }
}
