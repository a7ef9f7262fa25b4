/*
 * Paging parameters extended with a single document filter object.
 */
using ralsaLio.Models.DocumentFilters;

namespace ralsaLio.Models.QueryParams
{
    public class DocumentFilterQueryParams : QueryParamsBase
    {
        public DocumentFilterBase DocumentFilter { get; set; }
    }
}
