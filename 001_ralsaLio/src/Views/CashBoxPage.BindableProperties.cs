/*
 * Registers private bindable properties for the page so their values can take part in
 * Xamarin.Forms binding and change notification: three nullable flags that start as null, and a
 * keyboard orientation that starts as Vertical.
 */
using ralsaLio.Controls;
using Xamarin.Forms;

namespace ralsaLio.Views
{
    public partial class CashBoxPage : ContentPage, Utils.IClearInstance
    {
        #region BindableProperties

        /// <summary>
        /// Typed as bool? with a null default, so a value that has never been set stays
        /// distinguishable from false.
        /// </summary>
        private static readonly BindableProperty IsPageHigherProperty = BindableProperty.Create(
            nameof(IsPageHigher),
            typeof(bool?),
            typeof(CashBoxPage),
            null
        );

        private static readonly BindableProperty IsPageWiderProperty = BindableProperty.Create(
            nameof(IsPageWider),
            typeof(bool?),
            typeof(CashBoxPage),
            null
        );

        private static readonly BindableProperty IsInToolbarSpaceForWarehouseRadiobuttonsProperty =
            BindableProperty.Create(nameof(IsInToolbarSpaceForWarehouseRadiobuttons), typeof(bool?), typeof(CashBoxPage),
                null);

        /// <summary>
        /// Unlike the nullable flags above, this property defaults to Vertical rather than null.
        /// </summary>
        private static readonly BindableProperty KeyboardOrientationProperty =
            BindableProperty.Create(nameof(KeyboardOrientation), typeof(KeyboardOrientation), typeof(CashBoxPage),
                KeyboardOrientation.Vertical);

        #endregion
    }
}
