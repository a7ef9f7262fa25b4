/*
 * Paging parameters plus one free-text keyword for search queries.
 */
namespace ralsaLio.Models.QueryParams
{
    public class SearchQueryParamsBase : QueryParamsBase
    {
        public string SearchedKeyword { get; set; }
    }
}
