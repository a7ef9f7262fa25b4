/*
 * Search parameters holding UnitPrice and PluString as raw strings, normalized EAN, name and code
 * texts, and a FilterByAll flag.
 */
namespace ralsaLio.Models.QueryParams
{
    public class StockItemSimpleSearchQueryParams : StockItemSimpleQueryParamsBase
    {
        public string UnitPrice { get; set; }
        public string PluString { get; set; }

        public string EanNormalized { get; set; }
        public string NameNormalized { get; set; }
        public string CodeNormalized { get; set; }
        public bool FilterByAll { get; set; }
    }
}
