/*
 * Moves keyboard focus to the printer settings field that the bound view model reports as invalid.
 * The page binds its own bindable property to a same-named property on its BindingContext. Each
 * change of that value runs a static callback, which reads the flags and focuses one entry.
 */
using ralsaLio.Constants;
using ralsaLio.Controls;
using ralsaLio.Utils.Attributes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ralsaLio.Views.Hardware.Details
{
	[XamlCompilation( XamlCompilationOptions.Compile ), IocRegisterNavigation]
	public partial class HardwarePrinterDetailPage : ContentPage
	{
		/// <summary>
		/// Xamarin.Forms calls the propertyChanged callback only when the new value differs from
		/// the old one, so repeating the same invalid flags does not refocus.
		/// </summary>
		public static readonly BindableProperty HardwareSettingsInvalidValueProperty =
			BindableProperty.Create( nameof( HardwareSettingsInvalidValue ), typeof(HardwareSettingsInvalidValue), typeof(HardwarePrinterDetailPage), propertyChanged: OnHardwareSettingsInvalidValuePropertyChanged );

		public HardwareSettingsInvalidValue HardwareSettingsInvalidValue
		{
			get => (HardwareSettingsInvalidValue)GetValue( HardwareSettingsInvalidValueProperty );
			set => SetValue( HardwareSettingsInvalidValueProperty, value );
		}

		public HardwarePrinterDetailPage()
		{
			InitializeComponent();
			// The path resolves against the BindingContext. OneWay means the page only receives
			// the value and never writes it back.
			this.SetBinding( HardwareSettingsInvalidValueProperty, nameof( HardwareSettingsInvalidValue ), BindingMode.OneWay );
		}

		private static void OnHardwareSettingsInvalidValuePropertyChanged( BindableObject bindable, Object oldvalue, Object newvalue )
		{
			HardwarePrinterDetailPage page = (HardwarePrinterDetailPage)bindable;
			HardwareSettingsInvalidValue invalidValue = (HardwareSettingsInvalidValue)newvalue;

			// Flags are tested in a fixed priority order and only the first match is focused. For
			// example, a value with both SelectedPrinterTcpPort and SelectedPrinterSmbUser set
			// focuses PrinterTcpPortEntry. A value with none of these flags focuses nothing.
			if( ( invalidValue & HardwareSettingsInvalidValue.SelectedPrinterIp ) == HardwareSettingsInvalidValue.SelectedPrinterIp )
			{
				page.PrinterIpEntry.Focus();
			}
			else if( ( invalidValue & HardwareSettingsInvalidValue.SelectedPrinterTcpPort ) == HardwareSettingsInvalidValue.SelectedPrinterTcpPort )
			{
				page.PrinterTcpPortEntry.Focus();
			}
			else if( ( invalidValue & HardwareSettingsInvalidValue.SelectedPrinterSmbServer ) == HardwareSettingsInvalidValue.SelectedPrinterSmbServer )
			{
				page.PrinterSmbServerEntry.Focus();
			}
			else if( ( invalidValue & HardwareSettingsInvalidValue.SelectedPrinterSmbShare ) == HardwareSettingsInvalidValue.SelectedPrinterSmbShare )
			{
				page.PrinterSmbShareEntry.Focus();
			}
			else if( ( invalidValue & HardwareSettingsInvalidValue.SelectedPrinterSmbUser ) == HardwareSettingsInvalidValue.SelectedPrinterSmbUser )
			{
				page.PrinterSmbUserEntry.Focus();
			}
		}
	}
}
