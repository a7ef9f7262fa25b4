using SQLite;

namespace ralsaLio.Models.TempTables
{
    /// <summary>
    /// Temporary list of top-level division codes in raw and normalized form.
    /// </summary>
    public class WarehouseDivisionTopCodeTempTable : EntityBase
    {
        /// <summary>
        /// The temp table is named after the class.
        /// </summary>
        public const string TableName = nameof(WarehouseDivisionTopCodeTempTable);

        [MaxLength(32)]
        public string TopCode { get; set; }

        [MaxLength(32)]
        public string TopCodeNormalized { get; set; }
    }
}
