/*
 * Maps an application locale to its home currency abbreviation taken from the string resources.
 */
using System;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Resources;

namespace Velsara.Common.Util
{
    /// <summary> Culture helpers. </summary>
    public static class CultureUtil
    {
        /// <summary> Gets home currency short cut. </summary>
        public static string GetHomeCurrencyShortCut(AlredorApplicationLocaleEnum alredorApplicationLocaleEnum)
        {
            switch (alredorApplicationLocaleEnum)
            {
                case AlredorApplicationLocaleEnum.Czech:
                    return Strings.CurrencyKc;
                case AlredorApplicationLocaleEnum.Slovak:
                    return Strings.CurrencyEur;
                // Unhandled locales throw. The "G" format prints the enum name, or the bare number
                // for a value the enum does not define.
                default:
                    throw new Exception($"Cannot map alredor application locale {alredorApplicationLocaleEnum:G} and get home currency shortcut.");
            }
        }
    }
}
