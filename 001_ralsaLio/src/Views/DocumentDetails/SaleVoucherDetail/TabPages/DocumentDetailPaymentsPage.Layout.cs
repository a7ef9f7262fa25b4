/*
 * Builds the sale voucher payments tab in code: a header row over a list of payments, and a
 * read-only detail pane with a close button. The list's visibility binds to IsPaymentDetailVisible
 * through an inverse converter, and the detail pane binds to it directly. Styles and widths come
 * from FindStaticResource, which checks page resources before application resources.
 */
using System.Collections.Generic;
using ralsaLio.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages
{
	public partial class DocumentDetailPaymentsPage : ContentPage
	{
		/// <summary>
		/// Page resources are added before any lookup, since later FindStaticResource calls depend
		/// on them.
		/// </summary>
		private void InitializeComponent()
		{
			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("DocumentDetailPaymentsPageName", this);
			if (StyleId == null)
			{
				StyleId = "DocumentDetailPaymentsPageName";
			}
			DocumentDetailPaymentsPageName = this;

			var resourceDictionary = new ResourceDictionary();
			Resources = resourceDictionary;
			resourceDictionary.Add("DetailColumnWidth", new GridLength(110));
			var listColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition { Width = new GridLength(100) },
				new ColumnDefinition { Width = GridLength.Star },
				new ColumnDefinition { Width = GridLength.Star }
			};
			resourceDictionary.Add("ListColumnDefinitions", listColumnDefinitions);

			var valueLabelStyle = new Style(typeof(Label));
			valueLabelStyle.BasedOn = (Style)FindStaticResource("ValueLabelStyle");
			valueLabelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
			valueLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 15.0 });
			resourceDictionary.Add("DocumentPaymentsValueLabelStyle", valueLabelStyle);

			Title = Strings.Payments;
			SetValue(IconProperty, Device.RuntimePlatform == Device.iOS ? (FileImageSource)"Tabs/ico_uhrady.png" : null);

			var stackLayout = new StackLayout();
			stackLayout.Orientation = StackOrientation.Vertical;

			// Payment list
			var listGrid = new Grid();
			listGrid.RowSpacing = 0.0;
			listGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPaymentDetailVisible", converter: (IValueConverter)FindStaticResource("InverseBooleanConverter")));
			listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var headerGrid = new Grid();
			Grid.SetRow(headerGrid, 0);
			headerGrid.Style = (Style)FindStaticResource("BaseGridStyle");
			headerGrid.ColumnDefinitions = (ColumnDefinitionCollection)FindStaticResource("ListColumnDefinitions");
			headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			headerGrid.Children.Add(CreateHeaderLabel(0, TextAlignment.Start, Strings.Method));
			headerGrid.Children.Add(CreateHeaderLabel(1, TextAlignment.End, Strings.Accepted));
			headerGrid.Children.Add(CreateHeaderLabel(2, TextAlignment.End, Strings.AcceptedCzk));
			listGrid.Children.Add(headerGrid);

			var listView = new ralsaLio.Controls.ListView();
			Grid.SetRow(listView, 1);
			listView.SetBinding(Xamarin.Forms.ListView.ItemsSourceProperty, "Document.Payments");
			listView.SetBinding(ralsaLio.Controls.ListView.ItemClickCommandProperty, "OpenPaymentDetailCommand");
			listView.SetValue(Xamarin.Forms.ListView.HasUnevenRowsProperty, true);
			var dataTemplate = new DataTemplate();
			var templateLoader = new PaymentTemplateLoader();
			templateLoader.parentValues = new object[] { dataTemplate, listView, listGrid, stackLayout, this };
			templateLoader.root = this;
			((IDataTemplate)dataTemplate).LoadTemplate = templateLoader.LoadDataTemplate;
			listView.SetValue(Xamarin.Forms.ListView.ItemTemplateProperty, dataTemplate);
			listGrid.Children.Add(listView);
			stackLayout.Children.Add(listGrid);

			// Payment detail
			var scrollView = new ScrollView();
			scrollView.SetBinding(VisualElement.IsVisibleProperty, "IsPaymentDetailVisible");
			scrollView.VerticalOptions = LayoutOptions.FillAndExpand;
			scrollView.HorizontalOptions = LayoutOptions.FillAndExpand;

			var detailGrid = new Grid();
			detailGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
			detailGrid.VerticalOptions = LayoutOptions.FillAndExpand;
			detailGrid.Style = (Style)FindStaticResource("ContentScrollViewStyle");
			detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)FindStaticResource("DetailColumnWidth") });
			detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			for (int i = 0; i < 7; i++)
			{
				detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}

			detailGrid.Children.Add(CreateDescriptionLabel(0, Strings.PaymentMethod));
			detailGrid.Children.Add(CreateReadOnlyEntry(0, "SelectedPaymentMethod.Name"));
			detailGrid.Children.Add(CreateDescriptionLabel(1, Strings.Text));
			detailGrid.Children.Add(CreateReadOnlyEntry(1, "SelectedPaymentMethod.Text"));
			detailGrid.Children.Add(CreateDescriptionLabel(2, Strings.Accepted));
			detailGrid.Children.Add(CreateReadOnlyEntry(2, "SelectedDocumentPayment.AcceptedAmount"));
			detailGrid.Children.Add(CreateDescriptionLabel(3, Strings.AcceptedCzk));
			detailGrid.Children.Add(CreateReadOnlyEntry(3, "SelectedDocumentPayment.AcceptedAmountInCzk"));
			detailGrid.Children.Add(CreateDescriptionLabel(4, Strings.Note));

			var noteEditor = new ralsaLio.Controls.ExtendedEditor();
			Grid.SetRow(noteEditor, 4);
			Grid.SetColumn(noteEditor, 1);
			noteEditor.IsEnabled = false;
			noteEditor.Style = (Style)FindStaticResource("DisabledEditor");
			noteEditor.SetBinding(Editor.TextProperty, "SelectedDocumentPayment.Note");
			detailGrid.Children.Add(noteEditor);

			// Credit card
			var creditCardGrid = CreateSectionGrid("IsSelectedPaymentCreditCardType", 3);
			creditCardGrid.Children.Add(CreateDescriptionLabel(0, Strings.Terminal));
			var terminalSwitch = new ralsaLio.Controls.ExtendedSwitch();
			Grid.SetRow(terminalSwitch, 0);
			Grid.SetColumn(terminalSwitch, 1);
			terminalSwitch.SetBinding(VisualElement.IsEnabledProperty, "IsSelectedPaymentTerminalStatusChangeEnabled");
			terminalSwitch.Style = (Style)FindStaticResource("NormalSwitchStyle");
			terminalSwitch.SetBinding(Switch.IsToggledProperty, "IsSelectedPaymentTerminalUsed");
			creditCardGrid.Children.Add(terminalSwitch);
			creditCardGrid.Children.Add(CreateDescriptionLabel(1, Strings.VarSymbol));
			var variableSymbolEditor = new ralsaLio.Controls.ExtendedEditor();
			Grid.SetRow(variableSymbolEditor, 1);
			Grid.SetColumn(variableSymbolEditor, 1);
			variableSymbolEditor.Style = (Style)FindStaticResource("DisabledEditor");
			variableSymbolEditor.IsEnabled = false;
			variableSymbolEditor.SetBinding(Editor.TextProperty, "SelectedDocumentPayment.VariableSymbol");
			creditCardGrid.Children.Add(variableSymbolEditor);
			creditCardGrid.Children.Add(CreateDescriptionLabel(2, Strings.BankAccount));
			creditCardGrid.Children.Add(CreateReadOnlyEntry(2, "SelectedDocumentPayment.BankAccountPhIds"));
			detailGrid.Children.Add(creditCardGrid);

			// Ticket
			var ticketGrid = CreateSectionGrid("IsSelectedPaymentTicketType", 1);
			ticketGrid.Children.Add(CreateDescriptionLabel(0, Strings.TickerValue));
			ticketGrid.Children.Add(CreateReadOnlyEntry(0, "SelectedDocumentPayment.TicketValue"));
			detailGrid.Children.Add(ticketGrid);

			// Foreign currency
			var foreignCurrencyGrid = CreateSectionGrid("IsSelectedPaymentForeignCurrencyType", 2);
			foreignCurrencyGrid.Children.Add(CreateDescriptionLabel(0, Strings.CurrencyRate));
			foreignCurrencyGrid.Children.Add(CreateReadOnlyEntry(0, "SelectedDocumentPayment.ExchangeRate"));
			foreignCurrencyGrid.Children.Add(CreateDescriptionLabel(1, Strings.CurrencyAmount));
			foreignCurrencyGrid.Children.Add(CreateReadOnlyEntry(1, "SelectedDocumentPayment.ExchangeRateAmount"));
			detailGrid.Children.Add(foreignCurrencyGrid);

			var closeButton = new Button();
			Grid.SetRow(closeButton, 6);
			Grid.SetColumn(closeButton, 1);
			closeButton.Style = (Style)FindStaticResource("NormalButtonStyle");
			closeButton.HorizontalOptions = LayoutOptions.End;
			closeButton.WidthRequest = 150.0;
			closeButton.Text = Strings.Close;
			closeButton.SetBinding(Button.CommandProperty, "ClosePaymentDetailCommand");
			detailGrid.Children.Add(closeButton);

			scrollView.Content = detailGrid;
			stackLayout.Children.Add(scrollView);
			Content = stackLayout;
		}

		private Label CreateHeaderLabel(int column, TextAlignment alignment, string text)
		{
			var label = new Label();
			Grid.SetColumn(label, column);
			label.HorizontalTextAlignment = alignment;
			label.Style = (Style)FindStaticResource("GridHeaderStyle");
			label.Text = text;
			return label;
		}

		private Label CreateDescriptionLabel(int row, string text)
		{
			var label = new Label();
			Grid.SetRow(label, row);
			Grid.SetColumn(label, 0);
			label.Style = (Style)FindStaticResource("GreyDescriptionLabelStyle");
			label.Text = text;
			return label;
		}

		private Entry CreateReadOnlyEntry(int row, string bindingPath)
		{
			var entry = new Entry();
			Grid.SetRow(entry, row);
			Grid.SetColumn(entry, 1);
			entry.IsEnabled = false;
			entry.SetBinding(Entry.TextProperty, bindingPath);
			return entry;
		}

		private Grid CreateSectionGrid(string visibilityPath, int rowCount)
		{
			var grid = new Grid();
			Grid.SetColumn(grid, 0);
			// Every section grid is placed in detail row 5 across both columns, so sections
			// overlap and rely on their bound visibility.
			Grid.SetRow(grid, 5);
			Grid.SetColumnSpan(grid, 2);
			grid.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)FindStaticResource("DetailColumnWidth") });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			for (int i = 0; i < rowCount; i++)
			{
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}
			return grid;
		}

		private object FindStaticResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
			{
				return value;
			}
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			// Construction fails if neither dictionary defines the key.
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
