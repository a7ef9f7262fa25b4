using System.Linq;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail
{
	/// <summary>
	/// SaleVoucherDetailPage
	/// </summary>
	[IocRegisterNavigation]
	public partial class SaleVoucherDetailPage : DocumentDetailPageBase
	{
		/// <summary>
		/// IsEetTabActive BindableProperty
		/// </summary>
		private static readonly BindableProperty IsEetTabActiveProperty = BindableProperty.Create
		(
			nameof(IsEetTabActive),
			typeof(bool?),
			typeof(SaleVoucherDetailPage),
			default(bool?),
			BindingMode.TwoWay,
			propertyChanged: OnIsEetTabActivePropertyChanged
		);

		/// <summary>
		/// ShowEetTab BindableProperty
		/// </summary>
		private static readonly BindableProperty ShowEetTabProperty = BindableProperty.Create
		(
			nameof(ShowEetTab),
			typeof(bool),
			typeof(SaleVoucherDetailPage),
			false,
			BindingMode.TwoWay,
			propertyChanged: OnShowEetTabPropertyChanged
		);

		/// <summary>
		/// IsVatPageVisible BindableProperty
		/// </summary>
		private static readonly BindableProperty IsVatPageVisibleProperty = BindableProperty.Create
		(
			nameof(IsVatPageVisible),
			typeof(bool),
			typeof(SaleVoucherDetailPage),
			false,
			BindingMode.TwoWay,
			propertyChanged: OnIsVatPageVisiblePropertyChanged
		);

		/// <summary>
		///IsItemPageVisible BindableProperty
		/// </summary>
		private static readonly BindableProperty IsItemPageVisibleProperty = BindableProperty.Create
		(
			nameof(IsItemPageVisible),
			typeof(bool),
			typeof(SaleVoucherDetailPage),
			false,
			BindingMode.TwoWay,
			propertyChanged: OnIsItemPageVisiblePropertyChanged
		);

		/// <summary>
		///IsEetPageVisible BindableProperty
		/// </summary>
		private static readonly BindableProperty IsEetPageVisibleProperty = BindableProperty.Create
		(
			nameof(IsEetPageVisible),
			typeof(bool),
			typeof(SaleVoucherDetailPage),
			false,
			BindingMode.TwoWay,
			propertyChanged: OnIsEetPageVisiblePropertyChanged
		);


		/// <summary>
		/// Lazy Vat Page
		/// </summary>
		private Views.DocumentDetails.SaleVoucherDetail.TabPages.DocumentDetailVatPage documentDetailVatPage;

		/// <summary>
		/// Lazy Item Page
		/// </summary>
		private Views.DocumentDetails.SaleVoucherDetail.TabPages.DocumentDetailItemsPage documentDetailItemsPage;

		/// <summary>
		/// Lazy Eet Page
		/// </summary>
		private Views.DocumentDetails.SaleVoucherDetail.TabPages.DocumentDetailEetPage documentDetailEetPage;

		/// <summary>
		/// Vat Page
		/// </summary>
		private Views.DocumentDetails.SaleVoucherDetail.TabPages.DocumentDetailVatPage DocumentDetailVatPage => documentDetailVatPage ?? (documentDetailVatPage = new Views.DocumentDetails.SaleVoucherDetail.TabPages.DocumentDetailVatPage());

		/// <summary>
		/// Item Page
		/// </summary>
		private Views.DocumentDetails.SaleVoucherDetail.TabPages.DocumentDetailItemsPage DocumentDetailItemsPage => documentDetailItemsPage ?? (documentDetailItemsPage = new Views.DocumentDetails.SaleVoucherDetail.TabPages.DocumentDetailItemsPage());

		/// <summary>
		/// Eet Page
		/// </summary>
		private Views.DocumentDetails.SaleVoucherDetail.TabPages.DocumentDetailEetPage DocumentDetailEetPage => documentDetailEetPage ?? (documentDetailEetPage = new Views.DocumentDetails.SaleVoucherDetail.TabPages.DocumentDetailEetPage());

		
		/// <summary>
		/// IsEetTabActive ViewModel Property
		/// </summary>
		private bool? IsEetTabActive
		{
			get => (bool?)GetValue(IsEetTabActiveProperty);
			set => SetValue(IsEetTabActiveProperty, value);
		}

		/// <summary>
		/// ShowEetTab ViewModel Property
		/// </summary>
		private bool ShowEetTab
		{
			get => (bool)GetValue(ShowEetTabProperty);
			set => SetValue(ShowEetTabProperty, value);
		}

		/// <summary>
		/// IsVatPageVisible ViewModel Property
		/// </summary>
		private bool IsVatPageVisible
		{
			get => (bool)GetValue(IsVatPageVisibleProperty);
			set => SetValue(IsVatPageVisibleProperty, value);
		}

		/// <summary>
		/// IsItemPageVisible ViewModel Property
		/// </summary>
		private bool IsItemPageVisible
		{
			get => (bool)GetValue(IsItemPageVisibleProperty);
			set => SetValue(IsItemPageVisibleProperty, value);
		}

		/// <summary>
		/// IsEetPageVisible ViewModel Property
		/// </summary>
		private bool IsEetPageVisible
		{
			get => (bool)GetValue(IsEetPageVisibleProperty);
			set => SetValue(IsEetPageVisibleProperty, value);
		}
		
		/// <summary>
		///  Constructor
		/// </summary>
		public SaleVoucherDetailPage()
		{
			InitializeComponent();

			// Each binding is TwoWay, so a value the page sets here is written back to the view
			// model property of the same path.
			this.SetBinding(IsEetTabActiveProperty, "ShowDetailWithTabEet", BindingMode.TwoWay);
			this.SetBinding(ShowEetTabProperty, "ShowEetTab", BindingMode.TwoWay);
			this.SetBinding(IsVatPageVisibleProperty, "IsVatRecapitulationVisible", BindingMode.TwoWay);
			this.SetBinding(IsItemPageVisibleProperty, "IsItemPageVisible", BindingMode.TwoWay);
			this.SetBinding(IsEetPageVisibleProperty, "IsEetPageVisible", BindingMode.TwoWay);
			// These three tabs are always present, so Children starts at Header, Payments,
			// Synchronization. The indexes passed to OnPageVisiblePropertyChanged assume this
			// order. Adding or reordering fixed tabs shifts where the optional tabs land.
			Children.Add(new TabPages.DocumentDetailHeaderPage());
			Children.Add(new TabPages.DocumentDetailPaymentsPage());
			Children.Add(new TabPages.DocumentDetailSynchronizationPage());
		}

		/// <summary>
		///  Handles on IsEetTabActive bindable property changed
		/// </summary>
		/// <param name="bindable">BindableObject</param>
		/// <param name="oldvalue">Old Value</param>
		/// <param name="newvalue">New Value</param>
		private static void OnIsEetTabActivePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			// Only true switches tabs. Null and false leave the current tab as it is and do not
			// switch back.
			if (((bool?)newvalue).GetValueOrDefault())
			{
				var saleVoucherDetailPage = (SaleVoucherDetailPage) bindable;
				// Single throws unless exactly one EET tab is in Children. The EET page must
				// already be inserted through IsEetPageVisible before this is set to true.
				saleVoucherDetailPage.CurrentPage = saleVoucherDetailPage.Children.Single(p => p.GetType() == typeof(Views.DocumentDetails.SaleVoucherDetail.TabPages.DocumentDetailEetPage));
					
			}
		}

		/// <summary>
		///  Handles on ShowEetTab bindable property changed
		/// </summary>
		/// <param name="bindable">BindableObject</param>
		/// <param name="oldvalue">Old Value</param>
		/// <param name="newvalue">New Value</param>
		private static void OnShowEetTabPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			// Only a true value acts. Setting false leaves the current tab unchanged.
			if (((bool?)newvalue).GetValueOrDefault())
			{
				var saleVoucherDetailPage = (SaleVoucherDetailPage)bindable;
				// Same rule as the active-tab handler: the EET tab must already be in Children or
				// Single throws.
				saleVoucherDetailPage.CurrentPage = saleVoucherDetailPage.Children.Single(p => p.GetType() == typeof(Views.DocumentDetails.SaleVoucherDetail.TabPages.DocumentDetailEetPage));
				
			}
		}

		/// <summary>
		///  Handles on IsItemPageVisible bindable property changed
		/// </summary>
		/// <param name="bindable">BindableObject</param>
		/// <param name="oldvalue">Old Value</param>
		/// <param name="newvalue">New Value</param>
		private static void OnIsItemPageVisiblePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var saleVoucherDetailPage = (SaleVoucherDetailPage) bindable;
			// Index 1 puts items directly after the header. For example, Header, Payments, Sync
			// becomes Header, Items, Payments, Sync.
			OnPageVisiblePropertyChanged(saleVoucherDetailPage, newvalue, saleVoucherDetailPage.DocumentDetailItemsPage, 1);
		}

		/// <summary>
		///  Handles on IsEetPageVisible bindable property changed
		/// </summary>
		/// <param name="bindable">BindableObject</param>
		/// <param name="oldvalue">Old Value</param>
		/// <param name="newvalue">New Value</param>
		private static void OnIsEetPageVisiblePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var saleVoucherDetailPage = (SaleVoucherDetailPage) bindable;
			// Index 3 depends on what is present. With items shown, EET goes before Sync: Header,
			// Items, Payments, EET, Sync. Without items, EET is appended after Sync.
			OnPageVisiblePropertyChanged(saleVoucherDetailPage, newvalue, saleVoucherDetailPage.DocumentDetailEetPage, 3);
		}

		/// <summary>
		///  Handles on IsVatPageVisible bindable property changed
		/// </summary>
		/// <param name="bindable">BindableObject</param>
		/// <param name="oldvalue">Old Value</param>
		/// <param name="newvalue">New Value</param>
		private static void OnIsVatPageVisiblePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var saleVoucherDetailPage = (SaleVoucherDetailPage) bindable;
			// Index 4 needs at least four children already. With only the three fixed tabs, Insert
			// at 4 throws, so another optional tab must be present first.
			OnPageVisiblePropertyChanged(saleVoucherDetailPage, newvalue, saleVoucherDetailPage.DocumentDetailVatPage, 4);
		}

		/// <summary>
		///  Handles on page visible property changed
		/// </summary>
		/// <param name="saleVoucherDetailPage">SaleVoucherDetailPage</param>
		/// <param name="newvalue">New Value</param>
		/// <param name="page">Page BindableObject</param>
		/// <param name="index">Index for insert</param>
		private static void OnPageVisiblePropertyChanged(SaleVoucherDetailPage saleVoucherDetailPage, object newvalue,
			Page page, int index)
		{
			// The lazy page properties always return the same instance, so Contains and Remove
			// work by reference. A tab that is removed and shown again is the same page object.
			if ((bool)newvalue)
			{
				// Guard against inserting the same page twice when the value is set to true again.
				if (saleVoucherDetailPage.Children.Contains(page))
					return;
				// Insert requires index to be no greater than Children.Count, or it throws.
				saleVoucherDetailPage.Children.Insert(index, page);
			}

			else
			{
				// Hiding a tab that is not shown does nothing.
				if (saleVoucherDetailPage.Children.Contains(page) == false)
					return;
				saleVoucherDetailPage.Children.Remove(page);
			}
		}
	}
}
