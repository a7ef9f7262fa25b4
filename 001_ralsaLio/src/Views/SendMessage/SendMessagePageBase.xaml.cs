/*
 * Abstract Xamarin.Forms base page that stores a ViewPresenter view in a bindable property, so
 * subclasses or data bindings can assign it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.SendMessage
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public abstract partial class SendMessagePageBase: ContentPage
	{
		public View ViewPresenter
		{
			get => (View) GetValue(ViewPresenterProperty);
			set => SetValue(ViewPresenterProperty, value);
		}

		/// <summary>
		/// No default value is given, so ViewPresenter is null until something assigns it.
		/// </summary>
		public static readonly BindableProperty ViewPresenterProperty = BindableProperty.Create("ViewPresenter", typeof(View), typeof(SendMessagePageBase));

		protected SendMessagePageBase()
		{
			InitializeComponent();
		}
	}
}
