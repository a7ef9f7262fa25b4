/*
 * Builds the document item edit page in code: a three-column grid of labels, entries, pickers and
 * buttons, each bound by path to properties of the page's binding context, all wrapped in a scroll
 * view. OnAppearing and OnDisappearing cast the binding context to the view model and switch its
 * IsActive flag on or off. Static helpers fetch application resources by key, place views in grid
 * cells, and create labels and focus triggers.
 */
using Prism.Unity;
using Prism.Mvvm;
using ralsaLio.Controls;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using ralsaLio.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.ViewModels;

namespace ralsaLio.Views
{
    public partial class DocumentItemEditPage : ContentPage, IClearInstance
    {
        private ExtendedEntry TextEntry;
        private ExtendedEntry AvailableQuantityEntry;
        private NumericExtendedEntry QuantityEntry;
        private NumericExtendedEntry UnitPriceEntry;
        private NumericExtendedEntry DiscountPercentageEntry;

        DocumentItemEditPageViewModel viewModel;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The direct cast throws if the binding context is another type; a null context passes
            // and only skips setting the flag.
            viewModel = (DocumentItemEditPageViewModel)this.BindingContext;
            if (viewModel != null)
                viewModel.IsActive = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel = (DocumentItemEditPageViewModel)this.BindingContext;
            if (viewModel != null)
                viewModel.IsActive = false;
        }

        /// <summary>
        /// Content uses rows 0 to 14, so exactly fifteen auto-height rows are created.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(ViewModelLocator.AutowireViewModelProperty, (bool?)true);
            Title = Strings.DocumentItemDetail;

            var grid = new Grid { Style = GetResource<Style>("DetailGridStyle") };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(85) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            for (int row = 0; row < 15; row++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Name
            AddAt(grid, CreateDescriptionLabel(Strings.Name), 0, 0);

            TextEntry = new ExtendedEntry { AutomationId = "TextEntry" };
            TextEntry.SetBinding(VisualElement.IsEnabledProperty, "IsTextEditable");
            TextEntry.SetBinding(Entry.TextProperty, "DocumentItem.Text");
            TextEntry.SetValue(ExtendedEntry.MaxLengthProperty, 90);
            TextEntry.Triggers.Add(CreateFocusTrigger("IsItemTextFocused"));
            AddAt(grid, TextEntry, 0, 1, 2);

            // Available quantity
            var availableQuantityLabel = CreateDescriptionLabel(Strings.AvailableQuantity);
            availableQuantityLabel.SetBinding(VisualElement.IsVisibleProperty, "IsAvailableQuantityVisible");
            AddAt(grid, availableQuantityLabel, 1, 0);

            AvailableQuantityEntry = new ExtendedEntry
            {
                AutomationId = "DocumentItemEditAvailableQuantityEntry",
                IsEnabled = false
            };
            AvailableQuantityEntry.SetBinding(VisualElement.IsVisibleProperty, "IsAvailableQuantityVisible");
            AvailableQuantityEntry.SetBinding(Entry.TextProperty,
                new Binding("AvailableQuantityText", stringFormat: GetResource<string>("QuantityNumberFormat")));
            AddAt(grid, AvailableQuantityEntry, 1, 1, 2);

            // Quantity validator message
            var validatorLabel = new Label
            {
                AutomationId = "labelIsItemQuantityValidDocumentIemEditePage",
                TextColor = Color.Red
            };
            validatorLabel.SetBinding(Label.TextProperty, "ValidatorMessage");
            validatorLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsItemQuantityValid", converter: GetResource<IValueConverter>("InverseBooleanConverter")));
            AddAt(grid, validatorLabel, 2, 1, 2);

            // Quantity
            AddAt(grid, CreateDescriptionLabel(Strings.Quantity), 3, 0);

            QuantityEntry = new NumericExtendedEntry { AutomationId = "DocumentItemEditQuantityEntry" };
            QuantityEntry.SetBinding(VisualElement.IsEnabledProperty, "IsQuantityEditable");
            QuantityEntry.SetValue(ExtendedEntry.MaxLengthProperty, 28);
            QuantityEntry.SeparateThousands = true;
            QuantityEntry.MinimumDecimalPlaces = 2;
            QuantityEntry.MaximumDecimalPlaces = 4;
            QuantityEntry.TrimDecimalZeros = false;
            QuantityEntry.SetBinding(Entry.TextProperty,
                new Binding("DocumentItem.Quantity", converter: GetResource<IValueConverter>("DecimalConverter"), converterParameter: "4"));
            QuantityEntry.SetBinding(Entry.TextColorProperty, "ColorOfQuantitydEntry");
            QuantityEntry.Triggers.Add(CreateFocusTrigger("IsItemQuantityFocused"));
            AddAt(grid, QuantityEntry, 3, 1, 2);

            AddAt(grid, CreateOutOfRangeLabel("IsQuantityValid"), 4, 1, 2);

            // Unit of measurement
            AddAt(grid, CreateDescriptionLabel(Strings.UnitOfMeasurement), 5, 0);

            var unitEntry = new ExtendedEntry { AutomationId = "UnitOfMeasurementEntry" };
            unitEntry.SetBinding(VisualElement.IsEnabledProperty, "IsTextEditable");
            unitEntry.SetValue(ExtendedEntry.MaxLengthProperty, 10);
            unitEntry.SetBinding(Entry.TextProperty, "DocumentItem.UnitOfMeasurement");
            AddAt(grid, unitEntry, 5, 1, 2);

            // Unit price
            AddAt(grid, CreateDescriptionLabel(Strings.UnitPriceShort), 6, 0);

            UnitPriceEntry = new NumericExtendedEntry { AutomationId = "UnitPriceEntry" };
            UnitPriceEntry.SetValue(ExtendedEntry.MaxLengthProperty, 21);
            UnitPriceEntry.SeparateThousands = true;
            UnitPriceEntry.SetBinding(Entry.TextProperty,
                new Binding("DocumentItem.UnitPrice", converter: GetResource<IValueConverter>("DecimalConverter")));
            UnitPriceEntry.SetBinding(Entry.TextColorProperty, "ColorOfUnitPriceEntry");
            UnitPriceEntry.SetBinding(VisualElement.IsEnabledProperty, "IsUnitPriceEntryEnabled");
            AddAt(grid, UnitPriceEntry, 6, 1, 2);

            AddAt(grid, CreateOutOfRangeLabel("IsUnitPriceValid"), 7, 1, 2);

            // VAT included
            var vatIncludedLabel = new Label { Style = GetResource<Style>("GreyDescriptionLabelStyle") };
            vatIncludedLabel.SetBinding(Label.TextProperty,
                new Binding("DocumentItem.IsVatIncluded", converter: GetResource<IValueConverter>("IsVatIncludedToSpecificTextConverter")));
            AddAt(grid, vatIncludedLabel, 8, 0);

            var vatIncludedSwitch = new ExtendedSwitch
            {
                AutomationId = "IsVatIncludedSwitch",
                Style = GetResource<Style>("NormalSwitchStyle")
            };
            vatIncludedSwitch.SetBinding(VisualElement.IsEnabledProperty, "IsVatSwitchAndPickerEnabled");
            vatIncludedSwitch.SetBinding(Switch.IsToggledProperty, "DocumentItem.IsVatIncluded");
            AddAt(grid, vatIncludedSwitch, 8, 1, 2);

            // VAT rate
            AddAt(grid, CreateDescriptionLabel(Strings.VatRateType), 9, 0);

            var vatPicker = new BindablePickerWithArrow { AutomationId = "VatPicker" };
            vatPicker.SetBinding(VisualElement.IsEnabledProperty, "IsVatSwitchAndPickerEnabled");
            vatPicker.SetBinding(BindablePicker.ItemsSourceProperty, "VatRatesList");
            vatPicker.SetValue(BindablePicker.DisplayMemberPathProperty, "Value");
            vatPicker.SetValue(BindablePicker.SelectedValuePathProperty, "Id");
            vatPicker.SetBinding(BindablePicker.SelectedValueProperty, new Binding("DocumentItem.VatRate", BindingMode.TwoWay));
            AddAt(grid, vatPicker, 9, 1, 2);

            // Discount
            AddAt(grid, CreateDescriptionLabel(Strings.Discount), 10, 0);

            DiscountPercentageEntry = new NumericExtendedEntry { AutomationId = "DiscountPercentageEntry" };
            DiscountPercentageEntry.SetValue(ExtendedEntry.MaxLengthProperty, 22);
            DiscountPercentageEntry.SetBinding(VisualElement.IsEnabledProperty, "IsDiscountEntryEnabled");
            DiscountPercentageEntry.SeparateThousands = true;
            DiscountPercentageEntry.SetBinding(Entry.TextProperty,
                new Binding("DocumentItem.DiscountPercentage", converter: GetResource<IValueConverter>("DecimalConverter")));
            DiscountPercentageEntry.SetBinding(Entry.TextColorProperty, "ColorOfDiscountPercentageEntry");
            AddAt(grid, DiscountPercentageEntry, 10, 1, 2);

            AddAt(grid, CreateOutOfRangeLabel("IsDiscountPercentageValid"), 11, 1, 2);

            // Note
            AddAt(grid, CreateDescriptionLabel(Strings.Note), 12, 0);

            var noteEntry = new ExtendedEntry();
            noteEntry.SetBinding(Entry.TextProperty, "DocumentItem.AdditionalText");
            noteEntry.SetValue(ExtendedEntry.MaxLengthProperty, 90);
            AddAt(grid, noteEntry, 12, 1, 2);

            // EET item type
            var eetItemLabel = CreateDescriptionLabel(Strings.EetItem);
            eetItemLabel.SetBinding(VisualElement.IsVisibleProperty, "IsEetItemTypeVisible");
            AddAt(grid, eetItemLabel, 13, 0);

            var eetItemPicker = new BindablePickerWithArrow();
            eetItemPicker.SetBinding(BindablePicker.ItemsSourceProperty, "EetItemTypesList");
            eetItemPicker.SetValue(BindablePicker.DisplayMemberPathProperty, "Value");
            eetItemPicker.SetValue(BindablePicker.SelectedValuePathProperty, "Id");
            eetItemPicker.SetBinding(BindablePicker.SelectedValueProperty, new Binding("DocumentItem.EetItemType", BindingMode.TwoWay));
            eetItemPicker.SetBinding(VisualElement.IsVisibleProperty, "IsEetItemTypeVisible");
            eetItemPicker.SetBinding(VisualElement.IsEnabledProperty, "IsEetItemTypeEditable");
            AddAt(grid, eetItemPicker, 13, 1, 2);

            // Buttons
            var cancelButton = new Button
            {
                AutomationId = "DocumentItemEditCloseButton",
                Style = GetResource<Style>("InactiveButtonStyle"),
                Text = Strings.Cancel
            };
            cancelButton.SetBinding(Button.CommandProperty, "CancelModifyDocumentItemCommand");
            AddAt(grid, cancelButton, 14, 1);

            var saveButton = new Button
            {
                Style = GetResource<Style>("NormalButtonStyle"),
                Text = Strings.Save
            };
            saveButton.SetBinding(Button.CommandProperty, "ModifyDocumentItemCommand");
            AddAt(grid, saveButton, 14, 2);

            Content = new ScrollView { Content = grid };
        }

        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// The span is set only when above 1, leaving the default single column otherwise.
        /// </summary>
        private static void AddAt(Grid grid, View view, int row, int column, int columnSpan = 1)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            if (columnSpan > 1)
                Grid.SetColumnSpan(view, columnSpan);
            grid.Children.Add(view);
        }

        private static Label CreateDescriptionLabel(string text)
        {
            return new Label
            {
                Style = GetResource<Style>("GreyDescriptionLabelStyle"),
                Text = text
            };
        }

        private static Label CreateOutOfRangeLabel(string validPath)
        {
            var label = new Label { Text = Strings.OutOfRange, TextColor = Color.Red };
            // The inverse converter makes the label visible only while the bound validity flag is
            // false.
            label.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(validPath, converter: GetResource<IValueConverter>("InverseBooleanConverter")));
            return label;
        }

        private static DataTrigger CreateFocusTrigger(string path)
        {
            // The bound value is matched against the string "True"; entering sets focus on the
            // entry and leaving removes it.
            var trigger = new DataTrigger(typeof(Entry))
            {
                Binding = new Binding(path),
                Value = "True"
            };
            trigger.EnterActions.Add(new FocusTriggerAction { Focused = true });
            trigger.ExitActions.Add(new FocusTriggerAction { Focused = false });
            return trigger;
        }
    }
}
