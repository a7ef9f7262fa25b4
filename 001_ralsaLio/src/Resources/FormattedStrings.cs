/*
 * Builds display texts on every read by combining localized resources from Strings with the
 * application names from AppInfo.Instance. Some insert the full app name through string.Format,
 * some upper-case a resource, and some append a fixed edition suffix. Nothing is cached, so each
 * access reads the resources again.
 */
using ralsaLio.Utils;

namespace ralsaLio.Resources
{
    /// <summary>
    /// Class with common Strings used by ralsaLio with formatting.
    /// </summary>
    public class FormattedStrings
    {
        /// <summary>
        /// App name using <see cref="AppInfo.ShortName"/> 
        /// </summary>
        public static string AppName => AppInfo.Instance.ShortName;

        #region PH License

        /// <summary>
        /// string.Format puts the full Name, not ShortName, into the resource's first placeholder,
        /// and throws FormatException if the template refers to any index above zero.
        /// </summary>
        public static string PhLicenseInfo => string.Format(Strings.PHLicenceInfo, AppInfo.Instance.Name);

        public static string CreateCompanyWithMPh6 => string.Format(Strings.CreateCompanyWithMPh6, AppInfo.Instance.Name);

        public static string CreateCompanyWithBackup => string.Format(Strings.CreateCompanyWithBackup, AppInfo.Instance.Name);

        #endregion //PH License

        #region Lower to upper case

        /// <summary>
        /// ToUpper uses the current culture, so the text follows the thread's culture at the moment
        /// of each read.
        /// </summary>
        public static string DateUpper { get { return Strings.Date.ToUpper(); } }

        public static string AmountUpper { get { return Strings.Amount.ToUpper(); } }


        public static string SynchronizationUpper { get { return Strings.Synchronization.ToUpper(); } }

        public static string EetVerificationSendingModeUpper { get { return Strings.EetVerificationSendingMode.ToUpper(); } }

        public static string DefaultUpper { get { return Strings.Default.ToUpper(); } }


        public static string PrintUpper { get { return Strings.Print.ToUpper(); } }

        public static string DocumentTypeUpper { get { return Strings.DocumentType.ToUpper(); } }


        public static string DefaultPaymentMethodsUpper { get { return Strings.DefaultPaymentMethods.ToUpper(); } }

        #endregion //Lower to upper case

        #region Quantity and State

        public static string PriceUpper { get { return Strings.Price.ToUpper(); } }

        public static string QuantityAndStateUpper { get { return Strings.QuantityAndState.ToUpper(); } }

        #endregion //Quantity and State

        #region mPH

        /// <summary>
        /// The edition suffixes are fixed untranslated text appended after the localized product
        /// name, separated by a space.
        /// </summary>
        public static string MphStart => Strings.Mph + " Start";

        public static string MphBasic => Strings.Mph + " Basic";

        public static string MphPro => Strings.Mph + " PRO";

        public static string BuyUpper => Strings.Buy.ToUpper();

        #endregion //mPH

        #region MessageForm

        /// <summary>
        /// Suggestion for <seealso cref="AppInfo.Name"/>
        /// </summary>
        public static string SuggestionForApp => string.Format(Strings.SuggestionForApp, AppInfo.Instance.Name);

        /// <summary>
        /// Both instructions share one template and differ only in the literal word passed as its
        /// single argument.
        /// </summary>
        public static string ServiceBoxInstruction => string.Format(Strings.MessageFormInstruction, "dotaz");

        public static string SuggestionInstruction => string.Format(Strings.MessageFormInstruction, "námět");

        #endregion //MessageForm
    }
}
