/*
 * TabbedPage that mirrors its selected tab into a view model implementing
 * ICurrentPageSupportViewModel and replaces its toolbar items from a bindable list. A subclass
 * calls SetCurrentPageSupportedViewModel once BindingContext is set. That call seeds the view
 * model's CurrentPage and then tracks each later tab change. PageChangedAction fires after each
 * tracked tab change and after each toolbar replacement.
 */
using System;
using System.Collections.Generic;

using ralsaLio.ViewModels.BaseViewModels;

using Xamarin.Forms;

namespace ralsaLio.Controls
{
	public class ExtendedTabbedPage : TabbedPage
	{
		private ICurrentPageSupportViewModel viewModel = null;

		public Action PageChangedAction;

		public static readonly BindableProperty ToolbarItemCollectionProperty = 
			BindableProperty.Create(propertyName: nameof(ToolbarItemCollection),
									returnType: typeof(IList<ToolbarItem>),
									declaringType: typeof(ExtendedTabbedPage),
									defaultValue: new List<ToolbarItem>(),
									defaultBindingMode: BindingMode.OneWay,
									propertyChanged: OnToolbarItemCollectionPropertyChanged);

		public IList<ToolbarItem> ToolbarItemCollection
		{
			get { return (IList<ToolbarItem>)GetValue(ToolbarItemCollectionProperty); }
			set { SetValue(ToolbarItemCollectionProperty, value); }
		}

		protected void SetCurrentPageSupportedViewModel()
		{
			if (this.BindingContext is ICurrentPageSupportViewModel vm)
			{
				this.viewModel = vm;
				viewModel.CurrentPage = this.CurrentPage;
				this.CurrentPageChanged += OnCurrentPageChanged;
			}
		}

		private void OnCurrentPageChanged(object sender, EventArgs e)
		{
			if (this.viewModel != null)
			{
				this.viewModel.CurrentPage = this.CurrentPage;
				this.PageChangedAction?.Invoke();
			}
		}

		private static void OnToolbarItemCollectionPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			if (bindable is ExtendedTabbedPage ctrl)
			{
				if (newvalue != null)
				{
					// Clearing first makes the bound list the full set of toolbar items rather
					// than an addition. A null new value leaves the current items in place.
					ctrl.ToolbarItems.Clear();
					foreach (ToolbarItem item in (IList<ToolbarItem>)newvalue)
					{
						ctrl.ToolbarItems.Add(item);
					}
					ctrl.PageChangedAction?.Invoke();
				}
			}
		}
	}
}
