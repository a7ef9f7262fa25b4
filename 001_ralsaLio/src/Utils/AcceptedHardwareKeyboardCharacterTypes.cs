/*
 * Lists which hardware keyboard characters are accepted and gives each its display text. The text
 * map is built lazily from the enum's description attributes on first read and then reused. Two
 * fixed lists pick out the numeric-entry subset and the mathematical subset.
 */
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Converters;
using Velsara.Common.Util;

namespace ralsaLio.Utils
{
    public static class AcceptedHardwareKeyboardCharacterTypes
    {
        /// <summary>
        /// Null until the property below first runs. After that it holds the finished map for the
        /// life of the process.
        /// </summary>
        private static Dictionary<AcceptedHardwareKeyboardCharactersEnum, string> acceptedHardwareKeyboardCharactersDictionary;
        public static Dictionary<AcceptedHardwareKeyboardCharactersEnum, string> AcceptedHardwareKeyboardCharactersDictionary
        {
            get
            {
                if (acceptedHardwareKeyboardCharactersDictionary != null)
                {
                    return acceptedHardwareKeyboardCharactersDictionary;
                }

                // Every value of the enum becomes a key, so the map always covers the whole enum.
                // The converter supplies each value's description text, bypassing its cache.
                var acceptedHardwareKeyboardCharactersList = EnumHelper.GetEnumValuesAsList<AcceptedHardwareKeyboardCharactersEnum>();
                var enumConverter = new EnumDescriptionAttributeValueConverter<AcceptedHardwareKeyboardCharactersEnum>();

                acceptedHardwareKeyboardCharactersDictionary = acceptedHardwareKeyboardCharactersList
                    .ToDictionary(x => x, y => enumConverter.ConvertWithoutCache(y));

                return acceptedHardwareKeyboardCharactersDictionary;
            }
        }
        
        /// <summary>
        /// Digits zero through nine plus Subtract and Separator. Divide and Multiply are kept apart
        /// in the list below.
        /// </summary>
        public static List<AcceptedHardwareKeyboardCharactersEnum> NumericCharacters = new[]
        {
            AcceptedHardwareKeyboardCharactersEnum.Zero,
            AcceptedHardwareKeyboardCharactersEnum.One,
            AcceptedHardwareKeyboardCharactersEnum.Two,
            AcceptedHardwareKeyboardCharactersEnum.Three,
            AcceptedHardwareKeyboardCharactersEnum.Four,
            AcceptedHardwareKeyboardCharactersEnum.Five,
            AcceptedHardwareKeyboardCharactersEnum.Six,
            AcceptedHardwareKeyboardCharactersEnum.Seven,
            AcceptedHardwareKeyboardCharactersEnum.Eight,
            AcceptedHardwareKeyboardCharactersEnum.Nine,
            AcceptedHardwareKeyboardCharactersEnum.Subtract,
            AcceptedHardwareKeyboardCharactersEnum.Separator
        }.ToList();

        public static List<AcceptedHardwareKeyboardCharactersEnum> MathematicalCharacters = new[]
        {
            AcceptedHardwareKeyboardCharactersEnum.Divide,
            AcceptedHardwareKeyboardCharactersEnum.Multiply
        }.ToList();
    }
}
