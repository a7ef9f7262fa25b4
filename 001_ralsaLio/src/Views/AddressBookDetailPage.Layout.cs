/*
 * Builds the address-book detail page in code as a scrolling two-column grid of labels and bound
 * inputs for one business partner, wrapped in an activity indicator layout. Most inputs bind
 * IsEnabled to IsBusinessPartnerEditable, so that one view-model flag switches the form between
 * editing and read-only. Static helpers place each view by row and column and fetch styles and
 * converters from the application resources.
 */
using System.Collections.Generic;
using ralsaLio.Constants;
using ralsaLio.Controls;
using ralsaLio.Resources;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ralsaLio.Views
{
    public partial class AddressBookDetailPage : ContentPage
    {
        /// <summary>
        /// Must exceed the highest row used, which is 18; the extra rows are Auto-height and empty.
        /// </summary>
        private const int GridRowCount = 22;

        private ExtendedEditor CompanyEditor;
        private ExtendedEditor CityEditor;

        /// <summary>
        /// The two editors are created first so they can be registered by name in the page's name
        /// scope.
        /// </summary>
        private void InitializeComponent()
        {
            CompanyEditor = CreateEditor(3, 255, "BusinessPartner.CompanyName");
            CityEditor = CreateEditor(9, 45, "BusinessPartner.City");

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("CompanyEditor", CompanyEditor);
            if (CompanyEditor.StyleId == null)
                CompanyEditor.StyleId = "CompanyEditor";
            nameScope.RegisterName("CityEditor", CityEditor);
            if (CityEditor.StyleId == null)
                CityEditor.StyleId = "CityEditor";

            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            Title = Strings.AddressBook;

            var contentScrollView = new ScrollView();
            RelativeLayout.SetWidthConstraint(contentScrollView, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(contentScrollView, Constraint.RelativeToParent(parent => parent.Height));

            var grid = new Grid
            {
                Style = FindStaticResource<Style>("ContentScrollViewStyle")
            };
            for (var row = 0; row < GridRowCount; row++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            grid.Children.Add(CreateHeadlineLabel(Strings.BasicInformation, 0));

            grid.Children.Add(CreateDescriptionLabel(Strings.IdentificationNumber, 1));

            var identificationGrid = new Grid();
            Place(identificationGrid, 1, 1);
            identificationGrid.SetBinding(VisualElement.IsVisibleProperty, "IsBusinessPartnerEditable");
            identificationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            identificationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            identificationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            var identificationEntry = new Entry { MaxLength = 15 };
            Place(identificationEntry, 0, 0);
            identificationEntry.SetBinding(Entry.TextProperty, "BusinessPartner.IdentificationNumber");
            identificationGrid.Children.Add(identificationEntry);

            var aresImage = new ExtendedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageConstants.Ares,
                WidthRequest = 36d,
                HeightRequest = 24d
            };
            Place(aresImage, 0, 1);
            var aresTapGestureRecognizer = new TapGestureRecognizer();
            aresTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "LoadDataFromAresCommand");
            aresImage.GestureRecognizers.Add(aresTapGestureRecognizer);
            identificationGrid.Children.Add(aresImage);

            grid.Children.Add(identificationGrid);

            var readOnlyIdentificationEntry = new Entry { IsEnabled = false };
            Place(readOnlyIdentificationEntry, 1, 1);
            readOnlyIdentificationEntry.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsBusinessPartnerEditable", converter: FindStaticResource<IValueConverter>("InverseBooleanConverter")));
            readOnlyIdentificationEntry.SetBinding(Entry.TextProperty, "BusinessPartner.IdentificationNumber");
            grid.Children.Add(readOnlyIdentificationEntry);

            grid.Children.Add(CreateDescriptionLabel(Strings.TaxIdentificationNumber, 2));
            grid.Children.Add(CreateEntry(2, 18, "BusinessPartner.TaxIdentificationNumber"));

            grid.Children.Add(CreateDescriptionLabel(Strings.Company, 3));
            grid.Children.Add(CompanyEditor);

            grid.Children.Add(CreateDescriptionLabel(Strings.Division, 4));
            grid.Children.Add(CreateEditor(4, 32, "BusinessPartner.Division"));

            grid.Children.Add(CreateDescriptionLabel(Strings.NameText, 5));
            grid.Children.Add(CreateEditor(5, 64, "BusinessPartner.Name"));

            grid.Children.Add(CreateHeadlineLabel(Strings.SettingsAddress, 6));

            grid.Children.Add(CreateDescriptionLabel(Strings.Street, 7));
            grid.Children.Add(CreateEditor(7, 64, "BusinessPartner.Street"));

            grid.Children.Add(CreateDescriptionLabel(Strings.Zip, 8));
            grid.Children.Add(CreateEntry(8, 15, "BusinessPartner.Zip"));

            grid.Children.Add(CreateDescriptionLabel(Strings.City, 9));
            grid.Children.Add(CityEditor);

            grid.Children.Add(CreateDescriptionLabel(Strings.Country, 10));

            var countryPicker = new BindablePickerWithArrow();
            Place(countryPicker, 10, 1);
            countryPicker.SetBinding(VisualElement.IsEnabledProperty, "IsBusinessPartnerEditable");
            countryPicker.SetBinding(BindablePicker.ItemsSourceProperty, "CountryList");
            countryPicker.SetValue(BindablePicker.DisplayMemberPathProperty, "Name");
            countryPicker.SetValue(BindablePicker.SelectedValuePathProperty, "Code");
            countryPicker.SetBinding(BindablePicker.SelectedValueProperty, new Binding("BusinessPartner.Country", BindingMode.TwoWay));
            grid.Children.Add(countryPicker);

            grid.Children.Add(CreateHeadlineLabel(Strings.SettingsContacts, 11));

            grid.Children.Add(CreateDescriptionLabel(Strings.Email, 12));
            var emailEntry = CreateEntry(12, 98, "BusinessPartner.Email");
            emailEntry.Keyboard = Keyboard.Email;
            grid.Children.Add(emailEntry);

            grid.Children.Add(CreateDescriptionLabel(Strings.Phone, 13));
            var phoneEntry = CreateEntry(13, 40, "BusinessPartner.Phone");
            phoneEntry.Keyboard = Keyboard.Telephone;
            grid.Children.Add(phoneEntry);

            grid.Children.Add(CreateDescriptionLabel(Strings.MobilePhone, 14));
            var mobilePhoneEntry = CreateEntry(14, 24, "BusinessPartner.MobilePhone");
            mobilePhoneEntry.Keyboard = Keyboard.Telephone;
            grid.Children.Add(mobilePhoneEntry);

            grid.Children.Add(CreateDescriptionLabel(Strings.Web, 15));
            grid.Children.Add(CreateEntry(15, 32, "BusinessPartner.Web"));

            var additionalInformationLabel = CreateHeadlineLabel(Strings.AdditionalInformation, 16);
            additionalInformationLabel.SetBinding(VisualElement.IsVisibleProperty, "ExistAnyStockItem");
            grid.Children.Add(additionalInformationLabel);

            var sellingPriceLabel = CreateDescriptionLabel(Strings.SellingPrice, 17);
            sellingPriceLabel.SetBinding(VisualElement.IsVisibleProperty, "ExistAnyStockItem");
            grid.Children.Add(sellingPriceLabel);

            var sellingPriceEntry = new Entry { IsEnabled = false };
            Place(sellingPriceEntry, 17, 1);
            sellingPriceEntry.SetBinding(VisualElement.IsVisibleProperty, "ExistAnyStockItem");
            sellingPriceEntry.SetBinding(Entry.TextProperty, "BusinessPartner.SellingPriceType");
            grid.Children.Add(sellingPriceEntry);

            var buttonsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Place(buttonsLayout, 18, 0, 2);
            buttonsLayout.SetBinding(VisualElement.IsVisibleProperty, "IsBusinessPartnerEditable");

            var backButton = new Button
            {
                Style = FindStaticResource<Style>("InactiveButtonStyle"),
                Margin = new Thickness(0d, 10d),
                HorizontalOptions = LayoutOptions.Start,
                Text = Strings.Back
            };
            backButton.SetBinding(Button.CommandProperty, "CloseBusinessPartnerDetailCommand");
            buttonsLayout.Children.Add(backButton);

            var saveButton = new Button
            {
                Style = FindStaticResource<Style>("NormalButtonStyle"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = Strings.Save,
                Margin = new Thickness(0d, 10d)
            };
            saveButton.SetBinding(Button.CommandProperty, "SaveBusinessPartnerCommand");
            buttonsLayout.Children.Add(saveButton);

            grid.Children.Add(buttonsLayout);

            contentScrollView.Content = grid;

            var activityIndicatorLayout = new ActivityIndicatorLayout();
            ((ICollection<View>)activityIndicatorLayout.Children).Add(contentScrollView);
            Content = activityIndicatorLayout;
        }

        /// <summary>
        /// Casts without checking, so a missing or wrongly typed resource throws.
        /// </summary>
        private static T FindStaticResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private static void Place(View view, int row, int column, int columnSpan = 1)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            // Headlines and the button row pass 2 here to stretch across both the label and input
            // columns.
            if (columnSpan > 1)
                Grid.SetColumnSpan(view, columnSpan);
        }

        private static Label CreateHeadlineLabel(string text, int row)
        {
            var label = new Label
            {
                Style = FindStaticResource<Style>("SettingsHeadlineLabelStyle"),
                Text = text
            };
            Place(label, row, 0, 2);
            return label;
        }

        private static Label CreateDescriptionLabel(string text, int row)
        {
            var label = new Label
            {
                Style = FindStaticResource<Style>("GreyDescriptionLabelStyle"),
                Text = text
            };
            Place(label, row, 0);
            return label;
        }

        private static Entry CreateEntry(int row, int maxLength, string textPath)
        {
            var entry = new Entry { MaxLength = maxLength };
            Place(entry, row, 1);
            entry.SetBinding(VisualElement.IsEnabledProperty, "IsBusinessPartnerEditable");
            entry.SetBinding(Entry.TextProperty, textPath);
            return entry;
        }

        private static ExtendedEditor CreateEditor(int row, int maxLength, string textPath)
        {
            var editor = new ExtendedEditor { MaxLength = maxLength };
            Place(editor, row, 1);
            editor.SetBinding(VisualElement.IsEnabledProperty, "IsBusinessPartnerEditable");
            editor.Style = FindStaticResource<Style>("DisabledEditor");
            editor.SetBinding(Editor.TextProperty, textPath);
            return editor;
        }
    }
}
