/*
 * Base filter page that fills PartialFiltersGrid with filter controls the first time it appears,
 * sorted by their Order and placed one per auto-height row. It also hands its UnfocusCommand out
 * to the binding context, so the view model can take focus off both price entries.
 */
using ralsaLio.Controls.Filters;
using ralsaLio.Resources;
using ralsaLio.Views.Interfaces;
using Prism.Commands;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentFilters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class DocumentFilterPageBase : ContentPage, IUnfocusable
    {
        public static readonly BindableProperty UnfocusCommandProperty = BindableProperty.Create(nameof(UnfocusCommand), typeof(DelegateCommand),
            typeof(DocumentFilterPageBase), null, BindingMode.OneWayToSource);
        private PriceFilter priceFilter;
        /// <summary>
        /// Created on first access and then cached, so the instance placed in the grid is the same
        /// one whose entries the unfocus command targets.
        /// </summary>
        public PriceFilter PriceFilter => priceFilter ?? (priceFilter = new PriceFilter { Order = 1 });
        public DelegateCommand UnfocusCommand
        {
            get { return (DelegateCommand)GetValue(UnfocusCommandProperty); }
            set { SetValue(UnfocusCommandProperty, value); }
        }

        protected DocumentFilterPageBase()
        {
            InitializeComponent();
            UnfocusCommand = new DelegateCommand(ExecuteUnfocusCommand);
            // OneWayToSource writes this command into the binding context's UnfocusCommand
            // property; values flow only out of the page.
            this.SetBinding(UnfocusCommandProperty, nameof(UnfocusCommand), BindingMode.OneWayToSource);
        }

        private void ExecuteUnfocusCommand()
        {
            PriceFilter.PriceFromEntry.Unfocus();
            PriceFilter.PriceToEntry.Unfocus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Skips rebuilding when the page reappears, since re-adding would duplicate both the
            // rows and the filter controls.
            if (!PartialFiltersGrid.Children.Any())
            {
                // Example: the base yields Orders 0, 1 and 3, so the rows are date, price, then
                // sync status; a subclass adding Order 2 slots in before sync status.
                var partialFilters = GetPartialFilters().OrderBy(partialFilter => partialFilter.Order);
                var i = 0;
                foreach (var partialFilter in partialFilters)
                {
                    PartialFiltersGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    partialFilter.SetValue(Grid.RowProperty, i);
                    PartialFiltersGrid.Children.Add(partialFilter);
                    i++;
                }
            }
        }

        protected virtual IEnumerable<PartialFilter> GetPartialFilters()
        {
            yield return new DateFilter { Order = 0 };
            yield return PriceFilter;
            yield return new PhSyncStatusFilter { Order = 3 };
        }
    }
}
