/*
 * Code-behind for a start page that resizes its header and rearranges its first-page grid as the
 * page size changes. The constructor subscribes to page and layout size events and binds
 * IsFirstPageVisible two-way to the context's ShowButtons. Each layout resize scales the header
 * and headline fonts, then calls SetFirstPage, which a change in IsFirstPageVisible also triggers.
 * ClearInstance undoes the subscriptions and behaviors.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using ralsaLio.Utils;

namespace ralsaLio.Views
{
	public partial class InitPage : ContentPage, IClearInstance
	{
		const int MaxHeaderHeight = 150;

		/// <summary>
		/// A quarter of the layout height, capped at 150, or 0 before PageLayout exists. For
		/// example, a height of 480 gives 120, and a height of 800 gives 150 rather than 200.
		/// </summary>
		double HeaderFinalHeight => PageLayout != null ? Math.Min(PageLayout.Height / 4, MaxHeaderHeight) : 0;
		bool IsFirstPageVisible
		{
			get => (bool)GetValue(IsFirstPageVisibleProperty);
			set => SetValue(IsFirstPageVisibleProperty, value);
		}
		/// <summary>
		/// Static callback that casts the bindable back to InitPage so the grid is rebuilt whenever
		/// the bound value changes.
		/// </summary>
		static void OnIsFirstPageVisiblePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			InitPage initPage = (InitPage)bindable;
			initPage.SetFirstPage();
		}

		public InitPage()
		{
			InitializeComponent();
			SizeChanged += OnSizeChanged;
			PageLayout.SizeChanged += OnPageLayoutSizeChanged;
			this.SetBinding(IsFirstPageVisibleProperty, "ShowButtons", BindingMode.TwoWay, null, null);
		}

		/// <summary>
		/// Removes the activity indicator and adds it back so its constraints apply to the new page
		/// size: full parent width, with its top 50 above the vertical middle.
		/// </summary>
		void OnSizeChanged(object sender, EventArgs e)
		{
			InitPageRelativeLayout.Children.Remove(ActivityIndicatorLayout);
			InitPageRelativeLayout.Children.Add(ActivityIndicatorLayout, widthConstraint: Constraint.RelativeToParent(parent => parent.Width), yConstraint: Constraint.RelativeToParent(parent => parent.Height * 0.5 - 50));
		}
		void OnPageLayoutSizeChanged(object sender, EventArgs e)
		{
			// The ratio scales fonts along with the header; a 120 header gives 0.8, so each
			// headline gets 80% of its maximum size.
			var resizeRatio = HeaderFinalHeight / MaxHeaderHeight;
			PageHeader.HeightRequest = HeaderFinalHeight;
			HeadLine1.FontSize = resizeRatio * MaxHeadLine1FontSize;
			HeadLine2.FontSize = resizeRatio * MaxHeadLine2FontSize;
			HeadLine3.FontSize = resizeRatio * MaxHeadLine3FontSize;

			// Effects are cleared before being added so repeated resizes don't stack duplicate
			// effects on each label.
			HeadLine1.Effects.Clear();
			HeadLine2.Effects.Clear();
			HeadLine3.Effects.Clear();

			HeadLine1.Effects.Add(Effect.Resolve(ralsaLio.Effects.NotScaledFontSizeEffect.EffectId));
			HeadLine2.Effects.Add(Effect.Resolve(ralsaLio.Effects.NotScaledFontSizeEffect.EffectId));
			HeadLine3.Effects.Add(Effect.Resolve(ralsaLio.Effects.NotScaledFontSizeEffect.EffectId));

			SetFirstPage();
		}

		/// <summary>
		/// Does nothing while IsFirstPageVisible is false; the binding callback calls it again once
		/// the value changes.
		/// </summary>
		void SetFirstPage()
		{
			if (IsFirstPageVisible)
			{
				FirstPageBody.RowDefinitions.Clear();
				FirstPageBody.ColumnDefinitions.Clear();
				// Side by side only when the space under the header is short and the page is
				// landscape. For example, a height of 500 leaves 375 under a 125 header, which is
				// below 400.
				if (PageLayout.Height - HeaderFinalHeight < 400 && Height < Width)
				{
					FirstPageBody.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
					FirstPageBody.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

					DataImportGrid.SetValue(Grid.RowProperty, 0);
					DataImportGrid.SetValue(Grid.ColumnProperty, 1);

					TestCompanyLabel.SetValue(Grid.ColumnProperty, 0);
					TestCompanyLabel.SetValue(Grid.ColumnSpanProperty, 2);

					DataImportLabel.SetValue(Grid.ColumnProperty, 0);
					DataImportLabel.SetValue(Grid.ColumnSpanProperty, 2);

					TestCompanyButton.SetValue(Grid.ColumnProperty, 0);
					TestCompanyButton.HorizontalOptions = LayoutOptions.Start;

					TestCompanyLayout.SetValue(Grid.ColumnProperty, 0);
					TestCompanyLayout.SetValue(Grid.ColumnSpanProperty, 2);

					DataImportLayout.SetValue(Grid.ColumnProperty, 0);
					DataImportLayout.SetValue(Grid.ColumnSpanProperty, 2);
					DataImportLayout.ColumnDefinitions.Last().Width = GridLength.Star;

					SyncTypePicker.SetValue(Grid.ColumnProperty, 0);
					SyncTypePicker.HorizontalOptions = LayoutOptions.Center;
				}
				else
				{
					FirstPageBody.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
					FirstPageBody.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

					DataImportGrid.SetValue(Grid.RowProperty, 1);
					DataImportGrid.SetValue(Grid.ColumnProperty, 0);

					TestCompanyLabel.SetValue(Grid.ColumnProperty, 1);
					TestCompanyLabel.SetValue(Grid.ColumnSpanProperty, 1);

					DataImportLabel.SetValue(Grid.ColumnProperty, 1);
					DataImportLabel.SetValue(Grid.ColumnSpanProperty, 1);

					TestCompanyButton.SetValue(Grid.ColumnProperty, 1);

					TestCompanyLayout.SetValue(Grid.ColumnProperty, 1);
					TestCompanyLayout.SetValue(Grid.ColumnSpanProperty, 1);

					DataImportLayout.SetValue(Grid.ColumnProperty, 1);
					DataImportLayout.SetValue(Grid.ColumnSpanProperty, 1);

					// In stacked mode, a body at least 375 wide keeps controls right-aligned; a
					// narrower body centers the button and moves the picker to column 0.
					if(FirstPageBody.Width >= 375)
					{
						DataImportLayout.ColumnDefinitions.Last().Width = GridLength.Auto;
						TestCompanyButton.HorizontalOptions = LayoutOptions.End;
						SyncTypePicker.HorizontalOptions = LayoutOptions.EndAndExpand;
					}
					else
					{
						DataImportLayout.ColumnDefinitions.Last().Width = GridLength.Star;
						TestCompanyButton.HorizontalOptions = LayoutOptions.Center;
						SyncTypePicker.SetValue(Grid.ColumnProperty, 0);
						SyncTypePicker.HorizontalOptions = LayoutOptions.Start;
					}
				}
				// Setting the text to empty and back gives two real value changes, since assigning
				// the same value alone would raise no change.
				var labelText = ImportLabel.Text;
				ImportLabel.Text = string.Empty;
				ImportLabel.Text = labelText;
			}
		}

		/// <summary>
		/// Detaches the two handlers added in the constructor and clears the entry behaviors.
		/// </summary>
		public void ClearInstance()
		{
			SizeChanged -= OnSizeChanged;
			PageLayout.SizeChanged -= OnPageLayoutSizeChanged;
			PackageCustomerIdEntry.Behaviors.Clear();
			MserverCustomerIdEntry.Behaviors.Clear();
			IdentificationNumberEntry.Behaviors.Clear();
			KeyCandidateEntry.Behaviors.Clear();
			ControlCodeEntry.Behaviors.Clear();
		}

		public List<IClearInstance> ChildClearInstances { get; set; }
	}
}
