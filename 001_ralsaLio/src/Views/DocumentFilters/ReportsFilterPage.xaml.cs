/*
 * Reports filter page that adds a document type filter to the base filters; its Order of 2 places
 * it between price and sync status in the grid.
 */
using ralsaLio.Controls.Filters;
using ralsaLio.Utils.Attributes;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentFilters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class ReportsFilterPage : DocumentFilterPageBase
    {
        public ReportsFilterPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<PartialFilter> GetPartialFilters()
        {
            // Base filters pass through unchanged.
            foreach (var partialFilter in base.GetPartialFilters())
            {
                yield return partialFilter;
            }

            yield return new DocumentTypeFilter { Order = 2 };
        }
    }
}
