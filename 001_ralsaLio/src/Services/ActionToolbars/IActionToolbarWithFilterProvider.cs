/*
 * Extends the toolbar provider so callers can pass in the document filter currently applied.
 */
using ralsaLio.Models.DocumentFilters;

namespace ralsaLio.Services.ActionToolbars
{
    public interface IActionToolbarWithFilterProvider<in TFilter> : IActionToolbarProvider
        where TFilter : DocumentFilterBase
    {
        void SetCurrentFilter(TFilter currentFilter);
    }
}
