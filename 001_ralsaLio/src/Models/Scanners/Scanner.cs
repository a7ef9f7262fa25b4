/*
 * Persisted scanner row: settings as JSON text plus an indexed Type column.
 */
using ralsaLio.Constants;
using SQLite;

namespace ralsaLio.Models.Scanners
{
    public class Scanner : EntityBase, IScanner
    {
        public string JsonSettings { get; set; }
        [Indexed] public ScannerTypeEnum Type { get; set; }
    }
}
