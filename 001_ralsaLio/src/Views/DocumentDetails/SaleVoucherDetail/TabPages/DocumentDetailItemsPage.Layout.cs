using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml.Internals;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages
{
    public partial class DocumentDetailItemsPage : ContentPage
    {
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent()
        {
            if (ResourceLoader.IsEnabled && ResourceLoader.CanProvideContentFor(new ResourceLoader.ResourceLoadingQuery
            {
                AssemblyName = typeof(DocumentDetailItemsPage).GetTypeInfo().Assembly.GetName(),
                ResourcePath = "Views/DocumentDetails/SaleVoucherDetail/TabPages/DocumentDetailItemsPage.xaml",
                Instance = this
            }))
            {
                __InitComponentRuntime();
                return;
            }
            if (XamlLoader.XamlFileProvider != null && XamlLoader.XamlFileProvider(GetType()) != null)
            {
                __InitComponentRuntime();
                return;
            }

            object FindResource(string key)
            {
                if (Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("DocumentDatailItemsPage", this);
            if (StyleId == null)
                StyleId = "DocumentDatailItemsPage";
            DocumentDatailItemsPage = this;

            Resources = new ResourceDictionary
            {
                { "VatRateConverter", new ralsaLio.Converters.VatRateConverter() }
            };
            Title = ralsaLio.Resources.Strings.Items;

            var icon = new OnPlatform<ImageSource>();
            icon.Platforms.Add(new On
            {
                Platform = new List<string> { "iOS" },
                Value = "Tabs/ico_polozky_zasoby.png"
            });
            IconImageSource = icon;

            var content = new StackLayout();

            // Item list with header and total
            var listGrid = new Grid
            {
                RowSpacing = 0d,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDocumentItemInEditMode",
                converter: (IValueConverter)FindResource("InverseBooleanConverter")));
            listGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            listGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            var headerGrid = new Grid { Style = (Style)FindResource("BaseGridStyle") };
            Grid.SetRow(headerGrid, 0);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var unitPriceHeader = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                Style = (Style)FindResource("GridHeaderStyle"),
                Text = ralsaLio.Resources.Strings.UnitPriceShort
            };
            headerGrid.Children.Add(unitPriceHeader, 0, 0);

            var quantityHeader = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalTextAlignment = TextAlignment.End,
                Style = (Style)FindResource("GridHeaderStyle"),
                Text = ralsaLio.Resources.Strings.Quantity
            };
            headerGrid.Children.Add(quantityHeader, 1, 0);

            var vatRateHeader = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                Style = (Style)FindResource("GridHeaderStyle"),
                Text = ralsaLio.Resources.Strings.VatRate
            };
            headerGrid.Children.Add(vatRateHeader, 2, 0);

            var totalHeader = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                Style = (Style)FindResource("GridHeaderStyle"),
                Text = ralsaLio.Resources.Strings.Total
            };
            headerGrid.Children.Add(totalHeader, 3, 0);

            listGrid.Children.Add(headerGrid);

            var itemsListView = new ralsaLio.Controls.ListView();
            Grid.SetRow(itemsListView, 1);
            itemsListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("Document.Items"));
            itemsListView.SetBinding(ralsaLio.Controls.ListView.ItemClickCommandProperty, new Binding("ShowItemDetailCommand"));
            itemsListView.HasUnevenRows = true;

            var templateLoader = new ItemTemplateLoader { root = this };
            var itemsTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[] { itemsTemplate, itemsListView, listGrid, content, this };
            itemsListView.ItemTemplate = itemsTemplate;
            listGrid.Children.Add(itemsListView);

            var totalView = new ContentView
            {
                BackgroundColor = ralsaLio.Constants.UIConstants.BaseOrangeColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(5d, 10d)
            };
            Grid.SetRow(totalView, 2);

            var totalPriceLabel = new Label { Style = (Style)FindResource("TotalPriceLabel") };
            totalPriceLabel.SetBinding(Label.TextProperty, new Binding("Document.TotalPrice", stringFormat: "Celkem {0:n} Kč"));
            totalPriceLabel.VerticalTextAlignment = TextAlignment.Center;
            totalPriceLabel.HorizontalTextAlignment = TextAlignment.End;
            totalView.Content = totalPriceLabel;
            listGrid.Children.Add(totalView);

            content.Children.Add(listGrid);

            // Item detail
            var detailScrollView = new ScrollView();
            detailScrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDocumentItemInEditMode"));
            detailScrollView.VerticalOptions = LayoutOptions.FillAndExpand;
            detailScrollView.HorizontalOptions = LayoutOptions.FillAndExpand;

            var detailGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)FindResource("ContentScrollViewStyle")
            };
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (var row = 0; row < 10; row++)
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var nameLabel = new Label
            {
                Style = (Style)FindResource("GreyDescriptionLabelStyle"),
                Text = ralsaLio.Resources.Strings.Name
            };
            detailGrid.Children.Add(nameLabel, 0, 0);

            var textEditor = new ralsaLio.Controls.ExtendedEditor
            {
                IsEnabled = false,
                Style = (Style)FindResource("DisabledEditor")
            };
            textEditor.SetBinding(Editor.TextProperty, new Binding("SelectedDocumentItem.Text"));
            detailGrid.Children.Add(textEditor, 1, 0);

            var quantityLabel = new Label
            {
                Style = (Style)FindResource("GreyDescriptionLabelStyle"),
                Text = ralsaLio.Resources.Strings.Quantity
            };
            detailGrid.Children.Add(quantityLabel, 0, 1);

            var quantityEntry = new Entry { IsEnabled = false };
            quantityEntry.SetBinding(Entry.TextProperty, new Binding("DocumentItemQuantity", BindingMode.OneWay));
            detailGrid.Children.Add(quantityEntry, 1, 1);

            var unitLabel = new Label
            {
                Style = (Style)FindResource("GreyDescriptionLabelStyle"),
                Text = ralsaLio.Resources.Strings.UnitOfMeasurement
            };
            detailGrid.Children.Add(unitLabel, 0, 2);

            var unitEntry = new Entry { IsEnabled = false };
            unitEntry.SetBinding(Entry.TextProperty, new Binding("SelectedDocumentItem.UnitOfMeasurement"));
            detailGrid.Children.Add(unitEntry, 1, 2);

            var unitPriceLabel = new Label
            {
                Style = (Style)FindResource("GreyDescriptionLabelStyle"),
                Text = ralsaLio.Resources.Strings.UnitPriceShort
            };
            detailGrid.Children.Add(unitPriceLabel, 0, 3);

            var unitPriceEntry = new Entry { IsEnabled = false };
            unitPriceEntry.SetBinding(Entry.TextProperty, new Binding("SelectedDocumentItem.UnitPrice", BindingMode.OneWay,
                stringFormat: "{0:n} Kč"));
            detailGrid.Children.Add(unitPriceEntry, 1, 3);

            var isVatIncludedLabel = new Label { Style = (Style)FindResource("GreyDescriptionLabelStyle") };
            isVatIncludedLabel.SetBinding(Label.TextProperty, new Binding("SelectedDocumentItem.IsVatIncluded",
                converter: (IValueConverter)FindResource("IsVatIncludedToSpecificTextConverter")));
            detailGrid.Children.Add(isVatIncludedLabel, 0, 4);

            var isVatIncludedSwitch = new ralsaLio.Controls.ExtendedSwitch { Style = (Style)FindResource("NormalSwitchStyle") };
            isVatIncludedSwitch.SetBinding(Switch.IsToggledProperty, new Binding("SelectedDocumentItem.IsVatIncluded"));
            isVatIncludedSwitch.IsEnabled = false;
            detailGrid.Children.Add(isVatIncludedSwitch, 1, 4);

            var vatRateTypeLabel = new Label
            {
                Style = (Style)FindResource("GreyDescriptionLabelStyle"),
                Text = ralsaLio.Resources.Strings.VatRateType
            };
            detailGrid.Children.Add(vatRateTypeLabel, 0, 5);

            var vatRateTypeEntry = new Entry { IsEnabled = false };
            vatRateTypeEntry.SetBinding(Entry.TextProperty, new Binding("SelectedDocumentItem.VatRate", BindingMode.OneWay,
                (IValueConverter)FindResource("VatRateConverter")));
            detailGrid.Children.Add(vatRateTypeEntry, 1, 5);

            var discountLabel = new Label
            {
                Style = (Style)FindResource("GreyDescriptionLabelStyle"),
                Text = ralsaLio.Resources.Strings.Discount
            };
            detailGrid.Children.Add(discountLabel, 0, 6);

            var discountEntry = new Entry { IsEnabled = false };
            discountEntry.SetBinding(Entry.TextProperty, new Binding("SelectedDocumentItem.DiscountPercentage", BindingMode.OneWay,
                stringFormat: "{0}%"));
            detailGrid.Children.Add(discountEntry, 1, 6);

            var noteLabel = new Label
            {
                Style = (Style)FindResource("GreyDescriptionLabelStyle"),
                Text = ralsaLio.Resources.Strings.Note
            };
            detailGrid.Children.Add(noteLabel, 0, 7);

            var noteEditor = new ralsaLio.Controls.ExtendedEditor
            {
                IsEnabled = false,
                Style = (Style)FindResource("DisabledEditor")
            };
            noteEditor.SetBinding(Editor.TextProperty, new Binding("SelectedDocumentItem.AdditionalText"));
            detailGrid.Children.Add(noteEditor, 1, 7);

            var eetItemLabel = new Label
            {
                Style = (Style)FindResource("GreyDescriptionLabelStyle"),
                Text = ralsaLio.Resources.Strings.EetItem
            };
            eetItemLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEetItemTypeVisible"));
            detailGrid.Children.Add(eetItemLabel, 0, 8);

            var eetItemTypeEntry = new Entry { IsEnabled = false };
            eetItemTypeEntry.SetBinding(Entry.TextProperty, new Binding("SelectedDocumentItem.EetItemType", BindingMode.OneWay,
                (IValueConverter)FindResource("EetItemConverter")));
            eetItemTypeEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEetItemTypeVisible"));
            detailGrid.Children.Add(eetItemTypeEntry, 1, 8);

            var closeButton = new Button
            {
                Style = (Style)FindResource("NormalButtonStyle"),
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 150d,
                Text = ralsaLio.Resources.Strings.Close
            };
            closeButton.SetBinding(Button.CommandProperty, new Binding("CloseDocumentItemDetailCommand"));
            detailGrid.Children.Add(closeButton, 1, 9);

            detailScrollView.Content = detailGrid;
            content.Children.Add(detailScrollView);

            Content = content;
        }
    }
}
