using System;
using ralsaLio.Models;
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    /// <summary>
    /// Picker of selling prices: shows each price's code and binds the id of the chosen one to
    /// SelectedSellingPriceId, in both directions.
    /// </summary>
    public class SellingPricePicker : BindablePickerWithArrow
    {
        public static readonly BindableProperty SelectedSellingPriceIdProperty =
            BindableProperty.Create(nameof(SelectedSellingPriceId), typeof(Guid), typeof(SellingPricePicker),
                defaultBindingMode: BindingMode.TwoWay);

        public Guid SelectedSellingPriceId
        {
            get => (Guid)GetValue(SelectedSellingPriceIdProperty);
            set => SetValue(SelectedSellingPriceIdProperty, value);
        }

        public SellingPricePicker()
        {
            DisplayMemberPath = nameof(SellingPrice.Code);
            SelectedValuePath = nameof(SellingPrice.Id);
            SetBinding(SelectedValueProperty, new Binding(nameof(SelectedSellingPriceId), BindingMode.TwoWay, source: this));
        }
    }
}
