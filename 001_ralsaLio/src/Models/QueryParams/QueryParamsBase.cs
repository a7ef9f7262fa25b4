/*
 * Paging window whose TakeSkipToSqlite yields " LIMIT 20 OFFSET 40" for Take 20, Skip 40.
 */
namespace ralsaLio.Models.QueryParams
{
    public class QueryParamsBase
    {
        public int Skip { get; set; }
        public int Take { get; set; }

        public string TakeSkipToSqlite() => $" LIMIT {Take} OFFSET {Skip}";
    }
}
