/*
 * A Xamarin.Forms Grid tile with a bindable TileColor palette value that defaults to
 * TileColorPaletteHelper.NoWarehouse and binds two-way, and whose property-change notifications
 * ignore ObjectDisposedException.
 */
using ralsaLio.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CashBoxTileItem : Grid
    {
        /// <summary>
        /// With TwoWay as the default mode, a binding that sets no Mode also writes TileColor
        /// changes back to its source.
        /// </summary>
        public static readonly BindableProperty TileColorProperty =
                             BindableProperty.Create("TileColor", typeof(TileColorPalette), typeof(CashBoxTileItem),
                                     TileColorPaletteHelper.NoWarehouse, BindingMode.TwoWay);

        public TileColorPalette TileColor
        {
            get { return (TileColorPalette)GetValue(TileColorProperty); }
            set { SetValue(TileColorProperty, value); }
        }

        public CashBoxTileItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only ObjectDisposedException from the base notification is swallowed; any other
        /// exception still propagates.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            try
            {
                base.OnPropertyChanged(propertyName);
            }
            catch(ObjectDisposedException) {}
        }
    }
}
