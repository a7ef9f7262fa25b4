/*
 * Decides whether a filter setter can return early because nothing would change.
 */
using ralsaLio.Constants;
using ralsaLio.Models.DocumentFilters;
using System;

namespace ralsaLio.Models.Helpers
{
    public static class DocumentFilterHelper
    {
        public static bool ExitSetter<TFilter>(TFilter currentFilter, TFilter newFilter) where TFilter : DocumentFilterBase
        {
            // Returns true when both filters are null or when currentFilter.Equals reports them
            // equal; a null current filter with a non-null new one returns false.
            if (currentFilter == null)
            {
                if (newFilter == null)
                {
                    return true;
                }
            }
            else if (currentFilter.Equals(newFilter))
            {
                return true;
            }

            return false;
        }
    }
}
