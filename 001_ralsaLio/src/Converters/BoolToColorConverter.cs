using ralsaLio.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Slouží pro konverzi hodnoty true/false do příslušné barvy dle nastavení.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        #region Constants

        /// <summary>
        /// Konstanta pro barvu pozadí v řádku vyjadřujícího vybranou položku.
        /// </summary>
        public const string SelectedBackgroundColor = "SelectedBackgroundColor";

        /// <summary>
        /// Konstanta pro barvu textu v seznamu.
        /// </summary>
        public const string HighlightedTextColor = "HighlightedTextColor";

        /// <summary>
        /// Konstanta pro barvu smazané záloby.
        /// </summary>
        public const string OldBackupColor = "OldBackupColor";

        #endregion

        #region Public methods

        /// <summary>
        /// Konverze hodnoty.
        /// </summary>
        /// <param name="value">Hodnota k převodu.</param>
        /// <param name="targetType">Parametr pro implementaci rozhraní IValueConverter.</param>
        /// <param name="parameter">Parametr pro implementaci rozhraní IValueConverter.</param>
        /// <param name="culture">Parametr pro implementaci rozhraní IValueConverter.</param>
        /// <returns>Vrací požadovanou barvu.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a bool, including null, throws instead of falling back to a
            // default colour.
            if (!(value is bool boolean))
            {
                throw new ArgumentException("Argument musí být typu bool!", nameof(value));
            }

            // parameter must be one of the key constants of this class.
            var param = parameter as string;
            if (!string.IsNullOrEmpty(param))
            {
                // Keys must stay unique in booleanColors, because SingleOrDefault throws when
                // there is more than one match.
                var booleanColor = booleanColors.SingleOrDefault(i => i.Key == param);
                if (booleanColor != null)
                {
                    return boolean ? booleanColor.TrueColor : booleanColor.FalseColor;
                }
            }

            // Reached for a null, empty or unknown key.
            throw new ArgumentOutOfRangeException(nameof(parameter), "Argument musí být jeden z podporovaných typů konverze!");
        }

        /// <summary>
        /// Konverze hodnoty.
        /// </summary>
        /// <param name="value">Hodnota k převodu.</param>
        /// <param name="targetType">Parametr pro implementaci rozhraní IValueConverter.</param>
        /// <param name="parameter">Parametr pro implementaci rozhraní IValueConverter.</param>
        /// <param name="culture">Parametr pro implementaci rozhraní IValueConverter.</param>
        /// <returns>Vrací požadovaný typ</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack does the reverse conversion and gives true only for an exact match with
            // TrueColor.
            if (!(value is Color color))
            {
                throw new ArgumentException("Argument musí být typu Color!", nameof(value));
            }

            if (parameter is string stringParameter)
            {
                var booleanColor = booleanColors.SingleOrDefault(i => i.Key == stringParameter);
                if (booleanColor != null)
                {
                    // Any colour other than TrueColor, not just FalseColor, gives false.
                    return color == booleanColor.TrueColor;
                }
            }

            throw new ArgumentOutOfRangeException(nameof(parameter), "Argument musí být jeden z podporovaných typů konverze!");
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Maps each key to its colour pair. Add new keys here and as a constant.
        /// </summary>
        private readonly List<BooleanColor> booleanColors = new List<BooleanColor>
        {
            new BooleanColor
            {
                Key = SelectedBackgroundColor,
                TrueColor = Color.FromHex("DFDFDF"),
                FalseColor = Color.Transparent,
            },
            new BooleanColor
            {
                Key = HighlightedTextColor,
                TrueColor = Color.Red,
                FalseColor = Color.White
            },
            new BooleanColor
            {
                Key = OldBackupColor,
                TrueColor = Color.Red,
                FalseColor = Color.Black,
            },
        };

        /// <summary>
        /// A true and a false colour for one key.
        /// </summary>
        private class BooleanColor
        {
            public string Key { get; set; }
            public Color TrueColor { get; set; }

            public Color FalseColor { get; set; }

        }

        #endregion
    }
}
