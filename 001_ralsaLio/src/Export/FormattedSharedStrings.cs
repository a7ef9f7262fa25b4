/*
 * Builds the footer label naming the app, using the Czech resource text only when the culture
 * equals the Czech culture and the English variant for every other culture.
 */
using ralsaLio.Resources;
using ralsaLio.Utils;
using System.Globalization;

namespace ralsaLio.Export
{
    public static class FormattedSharedStrings
    {
        public static string GetLocalizedFooterCreatedInLabel(CultureInfo cultureInfo)
        {
            if (!cultureInfo.Equals(CultureInfoHelper.CzechCultureInfo))
            {
                return string.Format(Strings.FooterCreatedInLabelInEnglish, AppInfo.Instance.Name);
            }
            else
            {
                return string.Format(Strings.FooterCreatedInLabel, AppInfo.Instance.Name);
            }
        }
    }
}
