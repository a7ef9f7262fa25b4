/*
 * Validates three numeric entry fields as the user types and pushes each result to the page's
 * binding context. Each TextChanged handler strips spaces, parses the text as a decimal, checks
 * its range with an extension method and sets a bindable flag, which a one-way-to-source binding
 * copies out. ClearInstance undoes the constructor's handler wiring and also clears the behaviors
 * of TextEntry.
 */
using ralsaLio.Controls;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using ralsaLio.Utils.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [IocRegisterNavigation]
    public partial class DocumentItemEditPage : ContentPage, IClearInstance
    {
        #region Properties

        /// <summary>
        /// Starts false and stays false until the first text change in the unit price entry sets
        /// it.
        /// </summary>
        public static readonly BindableProperty IsUnitPriceValidProperty = BindableProperty.Create("IsUnitPriceValid", typeof(bool), typeof(DocumentItemEditPage), false);
        public bool IsUnitPriceValid { get { return (bool)GetValue(IsUnitPriceValidProperty); } set { SetValue(IsUnitPriceValidProperty, value); } }

        public static readonly BindableProperty IsQuantityValidProperty = BindableProperty.Create("IsQuantityValid", typeof(bool), typeof(DocumentItemEditPage), false);
        public bool IsQuantityValid { get { return (bool)GetValue(IsQuantityValidProperty); } set { SetValue(IsQuantityValidProperty, value); } }

        public static readonly BindableProperty IsDiscountPercentageValidProperty = BindableProperty.Create("IsDiscountPercentageValid", typeof(bool), typeof(DocumentItemEditPage), false);
        public bool IsDiscountPercentageValid { get { return (bool)GetValue(IsDiscountPercentageValidProperty); } set { SetValue(IsDiscountPercentageValidProperty, value); } }

        #endregion Properties

        #region Constructors

        public DocumentItemEditPage()
        {
            InitializeComponent();

            UnitPriceEntry.TextChanged += HandleUnitPriceEntryTextChanged;
            QuantityEntry.TextChanged += HandleQuantityEntryTextChanged;
            DiscountPercentageEntry.TextChanged += HandleDiscountPercentageEntryTextChanged;

            // OneWayToSource copies each flag into the same-named property of whatever object is
            // the BindingContext; the page never reads those properties back.
            this.SetBinding(IsUnitPriceValidProperty, "IsUnitPriceValid", BindingMode.OneWayToSource);
            this.SetBinding(IsQuantityValidProperty, "IsQuantityValid", BindingMode.OneWayToSource);
            this.SetBinding(IsDiscountPercentageValidProperty, "IsDiscountPercentageValid", BindingMode.OneWayToSource);
        }

        #endregion Constructors

        #region EventHandlers

        private void HandleUnitPriceEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Spaces are removed first, so "1 000" parses as 1000; null text becomes an empty
            // string, which fails the parse.
            var isValid = decimal.TryParse(e.NewTextValue == null ? string.Empty : e.NewTextValue.Replace(" ", ""), out decimal d);
            // Empty or null text counts as valid, so a cleared field raises no error; otherwise,
            // for example, "abc" fails TryParse and yields false.
            IsUnitPriceValid = string.IsNullOrEmpty(e.NewTextValue) || (isValid && d.TestRangeMoney());
        }

        private void HandleQuantityEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var isValid = decimal.TryParse(e.NewTextValue == null ? string.Empty : e.NewTextValue.Replace(" ", ""), out decimal d);
            // Same rule as the unit price, but the parsed value must pass the quantity range
            // check.
            IsQuantityValid = string.IsNullOrEmpty(e.NewTextValue) || (isValid && d.TestRangeQuantity());
        }

        private void HandleDiscountPercentageEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var isValid = decimal.TryParse(e.NewTextValue == null ? string.Empty : e.NewTextValue.Replace(" ", ""), out decimal d);
            // Same rule again, with the discount percentage range check.
            IsDiscountPercentageValid = string.IsNullOrEmpty(e.NewTextValue) || (isValid && d.TestRangeDiscountPercentage());
        }

        #endregion EventHandlers

        #region IClear

        /// <summary>
        /// After this runs the three validity flags stop updating, so it belongs at the end of the
        /// page's use.
        /// </summary>
        public void ClearInstance()
        {
            UnitPriceEntry.TextChanged -= HandleUnitPriceEntryTextChanged;
            QuantityEntry.TextChanged -= HandleQuantityEntryTextChanged;
            DiscountPercentageEntry.TextChanged -= HandleDiscountPercentageEntryTextChanged;

            TextEntry.Behaviors.Clear();
        }

        public List<IClearInstance> ChildClearInstances { get; set; }

        #endregion IClear
    }
}
