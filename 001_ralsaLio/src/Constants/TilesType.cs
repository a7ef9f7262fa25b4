/*
 * Tile sources: warehouse category, warehouse division or search.
 */
namespace ralsaLio.Constants
{
    public enum TilesType
    {
        WarehouseCategory,
        WarehouseDivision,
        Search
    }
}
