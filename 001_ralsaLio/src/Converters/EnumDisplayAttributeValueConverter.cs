using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Shows the localized name that the Display attribute gives an enum value; a value without
    /// the attribute shows its own name.
    /// </summary>
    public abstract class EnumDisplayAttributeValueConverter<TEnum> : IValueConverter
        where TEnum : struct, Enum
    {
        public string Convert(TEnum value)
        {
            var displayAttribute = typeof(TEnum).GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>();
            return displayAttribute?.GetName() ?? value.ToString();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed TEnum, otherwise the cast throws.
            return Convert((TEnum)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only.
            throw new NotImplementedException();
        }
    }
}
