/*
 * Compiled XAML page, marked for navigation registration, that exposes its binding context as a
 * typed view model.
 */
using ralsaLio.ViewModels;
using ralsaLio.Models;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class OverlayItemDetailNomenclatureControl : ContentPage, IClearInstance
    {
        /// <summary>
        /// Yields null rather than throwing when BindingContext is unset or holds another type.
        /// </summary>
        public OverlayItemDetailNomenclatureControlViewModel ViewModel => BindingContext as OverlayItemDetailNomenclatureControlViewModel;
    }
}
