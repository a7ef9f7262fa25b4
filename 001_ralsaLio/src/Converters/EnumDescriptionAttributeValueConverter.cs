using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Shows the text of the Description attribute of an enum value; a value without the
    /// attribute shows its own name. Convert caches the texts per value, ConvertWithoutCache
    /// reads the attribute every time.
    /// </summary>
    public class EnumDescriptionAttributeValueConverter<TEnum> : IValueConverter
        where TEnum : struct, Enum
    {
        private static readonly ConcurrentDictionary<TEnum, string> Cache = new ConcurrentDictionary<TEnum, string>();

        public string Convert(TEnum value)
        {
            return Cache.GetOrAdd(value, ConvertWithoutCache);
        }

        public string ConvertWithoutCache(TEnum value)
        {
            var descriptionAttribute = typeof(TEnum).GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>();
            return descriptionAttribute?.Description ?? value.ToString();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TEnum enumValue ? Convert(enumValue) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
