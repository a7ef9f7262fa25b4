using System.Collections.Generic;
using ralsaLio.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages {

    public partial class DocumentDetailItemsPage : ContentPage {

        private DocumentDetailItemsPage DocumentDatailItemsPage;

        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(DocumentDetailItemsPage));
            DocumentDatailItemsPage = this.FindByName<DocumentDetailItemsPage>("DocumentDatailItemsPage");
        }

        private sealed partial class ItemTemplateLoader {

            /// <summary>
            /// The page that owns the template, and the elements around the list from the innermost
            /// out, where the template looks up resources and names.
            /// </summary>
            internal DocumentDetailItemsPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate() {
                var grid = new Grid {
                    RowSpacing = 3d,
                    Style = (Style)FindResource("WhiteGridStyle")
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var textLabel = new Label {
                    AutomationId = "labelTextDocumentDetail",
                    FontSize = 15,
                    Style = (Style)FindResource("ValueLabelStyle")
                };
                Grid.SetRow(textLabel, 0);
                Grid.SetColumn(textLabel, 0);
                Grid.SetColumnSpan(textLabel, 4);
                textLabel.SetBinding(Label.TextProperty, new Binding("Text"));
                grid.Children.Add(textLabel);

                var unitPriceLabel = CreateValueLabel("labelUnitPriceDocumentDetail", 0);
                unitPriceLabel.SetBinding(Label.TextProperty, new Binding("UnitPrice", stringFormat: "{0:n} Kč"));
                grid.Children.Add(unitPriceLabel);

                var quantityLabel = CreateValueLabel("labelQuantityDocumentDetail", 1);
                quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity", stringFormat: (string)FindResource("QuantityNumberFormat")));
                grid.Children.Add(quantityLabel);

                var vatRateLabel = CreateValueLabel("labelVatRateDocumentDetailI", 2);
                vatRateLabel.SetBinding(Label.TextProperty, new Binding("VatRate", converter: (IValueConverter)FindResource("VatRateConverter")));
                grid.Children.Add(vatRateLabel);

                var priceWithVatLabel = CreateValueLabel("labelPriceWithVatDocumentDetail", 3);
                priceWithVatLabel.SetBinding(Label.TextProperty, new Binding("PriceWithVat", stringFormat: "{0:n} Kč"));
                grid.Children.Add(priceWithVatLabel);

                var deletedImage = new Image {
                    Source = ImageConstants.EetStatusError,
                    WidthRequest = (double)FindResource("IcoSize"),
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetRow(deletedImage, 2);
                Grid.SetColumn(deletedImage, 0);
                Grid.SetColumnSpan(deletedImage, 4);
                deletedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsItemTemplateDeleted"));

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.ShowInfoCommand", source: FindByName("DocumentDatailItemsPage")));
                deletedImage.GestureRecognizers.Add(tapGesture);
                grid.Children.Add(deletedImage);

                return new ViewCell { View = grid };
            }

            private Label CreateValueLabel(string automationId, int column) {
                var label = new Label {
                    AutomationId = automationId,
                    FontSize = 15,
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("ValueLabelStyle")
                };
                Grid.SetRow(label, 1);
                Grid.SetColumn(label, column);
                return label;
            }

            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        object value;
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
                            return value;
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
                            return value;
                    }
                }
                object applicationValue;
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out applicationValue))
                    return applicationValue;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            private object FindByName(string name) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is BindableObject bindable) {
                            var found = NameScope.GetNameScope(bindable)?.FindByName(name);
                            if (found != null)
                                return found;
                        }
                    }
                }
                throw new KeyNotFoundException($"Can not find the object referenced by `{name}`");
            }
        }
    }
}
