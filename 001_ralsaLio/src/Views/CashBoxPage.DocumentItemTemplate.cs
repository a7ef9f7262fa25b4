/*
 * Builds the per-row template for document lists, wiring each DocumentItemGrid's tap and menu
 * commands to view models outside the row.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Controls;
using ralsaLio.Controls.GridControls;
using ralsaLio.Effects;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Views
{
    public partial class CashBoxPage : ContentPage, IClearInstance
    {
        private DataTemplate CreateDocumentItemTemplate()
        {
            // The factory makes a fresh grid and bindings each time the template is instantiated.
            return new DataTemplate(() =>
            {
                var documentItemGrid = new DocumentItemGrid();

                // An explicit page source is needed because the row's own BindingContext is the
                // item, not the page view model.
                documentItemGrid.SetBinding(
                    ShortPressEffect.CommandProperty,
                    new Binding("BindingContext.DocumentItemClickCommand", source: CashBoxContentPage));

                // "." passes the row's bound item itself as the tap parameter.
                documentItemGrid.SetBinding(
                    ShortPressEffect.CommandParameterProperty,
                    new Binding("."));

                // Resolves only once the grid sits inside an ExtendedCollectionView, reading that
                // ancestor's BindingContext.
                documentItemGrid.SetBinding(
                    DocumentItemGrid.DocumentItemMenuProperty,
                    new Binding(
                        "BindingContext.DocumentItemMenuCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ExtendedCollectionView))));

                return documentItemGrid;
            });
        }
    }
}
