/*
 * Keeps column names as constants so hand-written SQL spells each name once. Names shared by
 * several tables sit at the top; each nested class holds the names of one table.
 */
namespace ralsaLio.Constants.Entity
{
    /// <summary>
    /// Column names used in hand-written SQL, shared ones first and then per table.
    /// </summary>
    public static class Columns
    {
        public const string Id = "Id";
        /// <summary>
        /// IdColumnName is an alias that holds the same value, "Id".
        /// </summary>
        public const string IdColumnName = Id;
        public const string PhId = "PhId";
        public const string StockItemId = "StockItemId";
        public const string TopCode = "TopCode";
        public const string TopCodeNormalized = "TopCodeNormalized";

        public static class StockItem
        {
            public const string WarehouseDivisionId = "WarehouseDivisionId";
        }

        public static class WarehouseDivision
        {
            /// <summary>
            /// The name is qualified with Columns because a bare Id here would refer to this
            /// constant itself, which the compiler rejects as a circular definition.
            /// </summary>
            public const string Id = Columns.Id;
            public const string ParentId = "ParentId";
            public const string Code = "Code";
            public const string CodeNormalized = "CodeNormalized";
            public const string AllowNegativeStockQuantity = "AllowNegativeStockQuantity";
        }
    }
}
