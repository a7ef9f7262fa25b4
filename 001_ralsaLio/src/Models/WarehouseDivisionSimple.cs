/*
 * Minimal division projection with code texts and the negative-stock permission.
 */
namespace ralsaLio.Models
{
    public class WarehouseDivisionSimple : EntityBase
    {
        public string Code { get; set;}
        public string CodeNormalized { get; set; }
        public bool AllowNegativeStockQuantity { get; set; }
    }
}
