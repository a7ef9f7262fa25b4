/*
 * Declares InitPage's headline font size limits and a false-by-default boolean bindable property
 * whose changes go to a static handler.
 */
using ralsaLio.Constants;
using ralsaLio.Utils;
using ralsaLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    public partial class InitPage : ContentPage, IClearInstance
    {
        private static double MaxHeadLine1FontSize = 24.0;
        private static double MaxHeadLine2FontSize = 45.0;
        private static double MaxHeadLine3FontSize = 19.5;
        /// <summary>
        /// The handler runs only on a real value change, so setting false again does nothing.
        /// </summary>
        private static readonly BindableProperty IsFirstPageVisibleProperty = BindableProperty.Create("IsFirstPageVisible", typeof(bool), typeof(Views.InitPage), false, propertyChanged: OnIsFirstPageVisiblePropertyChanged);                
	}
}
