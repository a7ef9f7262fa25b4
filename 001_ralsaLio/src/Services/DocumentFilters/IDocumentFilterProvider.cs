/*
 * Provides a default document filter and loads or saves a filter through application properties.
 */
using ralsaLio.Models.DocumentFilters;

namespace ralsaLio.Services.DocumentFilters
{
    public interface IDocumentFilterProvider<TDocumentFilter>
        where TDocumentFilter : DocumentFilterBase
    {
        TDocumentFilter DefaultFilter { get; }

        TDocumentFilter GetFilterFromAppProperty();

        void SaveFilterToAppProperty(TDocumentFilter filter);
    }
}
