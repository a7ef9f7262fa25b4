// Stand-in for Xamarin.RangeSlider.Forms' RangeSlider: a view choosing a range between
// MinimumValue and MaximumValue with a lower and an upper thumb.
using System;
using Xamarin.Forms;

namespace Xamarin.RangeSlider.Forms
{
    public class RangeSlider : View
    {
        public static readonly BindableProperty MinimumValueProperty =
            BindableProperty.Create(nameof(MinimumValue), typeof(float), typeof(RangeSlider), 0f);

        public static readonly BindableProperty MaximumValueProperty =
            BindableProperty.Create(nameof(MaximumValue), typeof(float), typeof(RangeSlider), 0f);

        /// <summary>
        /// Set by code or a binding, it raises no event: LowerValueChanged stands for the user's move, and
        /// with no renderer here nothing moves the slider.
        /// </summary>
        public static readonly BindableProperty LowerValueProperty =
            BindableProperty.Create(nameof(LowerValue), typeof(float), typeof(RangeSlider), 0f, BindingMode.TwoWay);

        /// <summary>
        /// Set by code or a binding, it raises no event: UpperValueChanged stands for the user's move, and
        /// with no renderer here nothing moves the slider.
        /// </summary>
        public static readonly BindableProperty UpperValueProperty =
            BindableProperty.Create(nameof(UpperValue), typeof(float), typeof(RangeSlider), 0f, BindingMode.TwoWay);

        public static readonly BindableProperty MaterialUIProperty =
            BindableProperty.Create(nameof(MaterialUI), typeof(bool), typeof(RangeSlider), false);

        public static readonly BindableProperty BarHeightProperty =
            BindableProperty.Create(nameof(BarHeight), typeof(int), typeof(RangeSlider), 0);

        public static readonly BindableProperty ActiveColorProperty =
            BindableProperty.Create(nameof(ActiveColor), typeof(Color), typeof(RangeSlider), Color.Default);

        public event EventHandler LowerValueChanged;

        public event EventHandler UpperValueChanged;

        public float MinimumValue
        {
            get => (float)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        public float MaximumValue
        {
            get => (float)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        public float LowerValue
        {
            get => (float)GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }

        public float UpperValue
        {
            get => (float)GetValue(UpperValueProperty);
            set => SetValue(UpperValueProperty, value);
        }

        public bool MaterialUI
        {
            get => (bool)GetValue(MaterialUIProperty);
            set => SetValue(MaterialUIProperty, value);
        }

        public int BarHeight
        {
            get => (int)GetValue(BarHeightProperty);
            set => SetValue(BarHeightProperty, value);
        }

        public Color ActiveColor
        {
            get => (Color)GetValue(ActiveColorProperty);
            set => SetValue(ActiveColorProperty, value);
        }
    }
}
