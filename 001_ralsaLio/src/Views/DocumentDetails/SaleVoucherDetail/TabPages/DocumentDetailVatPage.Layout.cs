/*
 * Builds the VAT tab of a sale voucher in code: a four-column grid with a caption, a header row,
 * three rows binding a document's base, VAT and total for each rate, and a zero-rate row. The grid
 * scrolls to fill a RelativeLayout, over which a 60×60 busy indicator bound to IsBusy is centred.
 * Helpers place labels and look up styles and the converter through FindResource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Converters;
using ralsaLio.Resources;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages
{
    public partial class DocumentDetailVatPage : ContentPage
    {
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("VatRateConverter", new VatRateConverter());

            Title = Strings.Vat;
            if (Device.RuntimePlatform == Device.iOS)
            {
                Icon = "Tabs/ico_dph.png";
            }

            var layout = new RelativeLayout();

            var grid = new Grid { Style = (Style)FindResource("ContentScrollViewStyle") };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            for (int row = 0; row < 6; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var recapitulationLabel = new Label
            {
                Style = (Style)FindResource("DescriptionLabelStyle"),
                Text = Strings.PrintRecapitulationInCZK
            };
            Grid.SetColumnSpan(recapitulationLabel, 4);
            grid.Children.Add(recapitulationLabel, 0, 0);

            AddHeaderLabel(grid, 0, Strings.Base);
            AddHeaderLabel(grid, 1, Strings.VatRate);
            AddHeaderLabel(grid, 2, Strings.Vat);
            AddHeaderLabel(grid, 3, Strings.TotalWithVat);

            AddPriceLabel(grid, 2, 0, "Document.PriceHigh");
            AddVatRateLabel(grid, 2, "HighVatRate");
            AddPriceLabel(grid, 2, 2, "Document.PriceHighVat");
            AddPriceLabel(grid, 2, 3, "PriceHighTotal");

            AddPriceLabel(grid, 3, 0, "Document.PriceLow");
            AddVatRateLabel(grid, 3, "LowVatRate");
            AddPriceLabel(grid, 3, 2, "Document.PriceLowVat");
            AddPriceLabel(grid, 3, 3, "PriceLowTotal");

            AddPriceLabel(grid, 4, 0, "Document.PriceThird");
            AddVatRateLabel(grid, 4, "ThirdVatRate");
            AddPriceLabel(grid, 4, 2, "Document.PriceThirdVat");
            AddPriceLabel(grid, 4, 3, "PriceThirdTotal");

            AddPriceLabel(grid, 5, 0, "Price");
            AddVatRateLabel(grid, 5, "ZeroVatRate");
            AddValueLabel(grid, 5, 2);
            AddValueLabel(grid, 5, 3);

            var scrollView = new ScrollView { Content = grid };
            layout.Children.Add(scrollView,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            var busyIndicator = new ActivityIndicator
            {
                Style = (Style)FindResource("ProgressIndicatorStyle"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 60,
                HeightRequest = 60
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            layout.Children.Add(busyIndicator,
                Constraint.RelativeToParent(parent => parent.Width * 0.5 - 30),
                Constraint.RelativeToParent(parent => parent.Height * 0.5 - 30));

            Content = layout;
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so the VatRateConverter added at startup is found
            // there; other keys fall back to application resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current?.Resources[key];
        }

        private void AddHeaderLabel(Grid grid, int column, string text)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                Style = (Style)FindResource("DescriptionLabelStyle"),
                Text = text
            };
            // Headers always go in row 1, under the caption in row 0.
            grid.Children.Add(label, column, 1);
        }

        private Label AddValueLabel(Grid grid, int row, int column)
        {
            var label = new Label
            {
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.End,
                Style = (Style)FindResource("ValueLabelStyle")
            };
            grid.Children.Add(label, column, row);
            return label;
        }

        private void AddPriceLabel(Grid grid, int row, int column, string path)
        {
            var label = AddValueLabel(grid, row, column);
            // The "n" format groups digits and shows two decimals in the current culture, e.g.
            // 1234.5 becomes "1,234.50" in en-US.
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: "{0:n}"));
        }

        private void AddVatRateLabel(Grid grid, int row, string path)
        {
            // Rates always go in column 1, the Auto-width column.
            var label = AddValueLabel(grid, row, 1);
            label.SetBinding(Label.TextProperty, new Binding(path, converter: (IValueConverter)FindResource("VatRateConverter")));
        }
    }
}
