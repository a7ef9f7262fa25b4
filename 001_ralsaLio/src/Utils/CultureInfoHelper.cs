/*
 * Provides the Czech and British English cultures and makes Czech the app-wide default.
 */
using System.Globalization;
using System.Threading;

namespace ralsaLio.Utils
{
    public static class CultureInfoHelper
    {
        /// <summary>
        /// GetCultureInfo returns a cached, read-only instance.
        /// </summary>
        public static CultureInfo CzechCultureInfo => CultureInfo.GetCultureInfo("cs-CZ");

        public static CultureInfo EnglishCultureInfo => CultureInfo.GetCultureInfo("en-GB");

        public static void SetupCultureInfo()
        {
            // The defaults cover threads created later, so the already running current thread is
            // set separately below.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture("cs-CZ");
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;

            Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;
        }
    }
}
