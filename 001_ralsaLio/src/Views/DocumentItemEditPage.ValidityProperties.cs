/*
 * Holds the edit page's named input controls and three validity flags for unit price, quantity and
 * discount percentage. __InitComponentRuntime loads the page's XAML and then looks each control up
 * by name, so the control fields stay null until it has run.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Ioc;
using Prism.Unity;
using Prism.Mvvm;
using Xamarin.Essentials;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using System.CodeDom;
using Xamarin.Forms.Shapes;
using ralsaLio.Views;
using ralsaLio.Models.Documents;
using ralsaLio.Controls;

namespace ralsaLio.Views
{
	[Xamarin.Forms.Xaml.XamlFilePath("Views\\DocumentItemEditPage.xaml")]
	[IocRegisterNavigation()]
	public partial class DocumentItemEditPage : ContentPage, IClearInstance
	{
		/// <summary>
		/// Reference to a control named in the XAML, assigned only in __InitComponentRuntime.
		/// </summary>
		private ExtendedEntry TextEntry;

		private ExtendedEntry AvailableQuantityEntry;

		private NumericExtendedEntry QuantityEntry;

		private NumericExtendedEntry UnitPriceEntry;

		private NumericExtendedEntry DiscountPercentageEntry;

		public bool IsUnitPriceValid { get; set; }

		public bool IsQuantityValid { get; set; }

		public bool IsDiscountPercentageValid { get; set; }

		/// <summary>
		/// Bindable value registered as IsUnitPriceValid with default true and one-way binding; the
		/// two below repeat this pattern for quantity and discount percentage.
		/// </summary>
		public static readonly BindableProperty IsUnitPriceValidProperty = BindableProperty.Create("IsUnitPriceValid", typeof(bool), typeof(DocumentItemEditPage), true, BindingMode.OneWay, null, null, null, null, null);

		public static readonly BindableProperty IsQuantityValidProperty = BindableProperty.Create("IsQuantityValid", typeof(bool), typeof(DocumentItemEditPage), true, BindingMode.OneWay, null, null, null, null, null);

		public static readonly BindableProperty IsDiscountPercentageValidProperty = BindableProperty.Create("IsDiscountPercentageValid", typeof(bool), typeof(DocumentItemEditPage), true, BindingMode.OneWay, null, null, null, null, null);

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void __InitComponentRuntime()
		{
			// Loading comes first because it builds the element tree that FindByName searches; a
			// name not found there leaves its field null.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::ralsaLio.Views.DocumentItemEditPage));
			// A cast throws InvalidCastException if the element with that name is a different
			// control type.
			TextEntry = (global::ralsaLio.Controls.ExtendedEntry)this.FindByName("TextEntry");
			AvailableQuantityEntry = (global::ralsaLio.Controls.ExtendedEntry)this.FindByName("AvailableQuantityEntry");
			QuantityEntry = (global::ralsaLio.Controls.NumericExtendedEntry)this.FindByName("QuantityEntry");
			UnitPriceEntry = (global::ralsaLio.Controls.NumericExtendedEntry)this.FindByName("UnitPriceEntry");
			DiscountPercentageEntry = (global::ralsaLio.Controls.NumericExtendedEntry)this.FindByName("DiscountPercentageEntry");
		}
	}
}
