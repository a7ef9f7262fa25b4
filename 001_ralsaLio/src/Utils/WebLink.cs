/*
 * Builds the full address for a known link by appending a query string. Get looks the address up
 * in two lazily created tables. It takes any fixed parameters first, then the tracking parameters
 * from GoogleAnalytics.GetParameters, joins them with '&' through JoinUrlParameters, and adds a
 * leading '?'. Only addresses listed in Links are accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Resources;

namespace ralsaLio.Utils
{
    static class WebLink
    {
        /// <summary>
        /// Both tables are created on first use by the Links and CustomParameters properties and
        /// are keyed by the address strings from Resources.Links.
        /// </summary>
        private static Dictionary<string, string> links;
        private static Dictionary<string, List<string>> customParameters;

        private static Dictionary<string, string> Links => links ?? (links = new Dictionary<string, string>
        {
            { Resources.Links.Manual, GoogleAnalytics.GetParameters("o-aplikaci", "prirucka") },
            { Resources.Links.TermsOfUse, GoogleAnalytics.GetParameters("o-aplikaci", "podminky") },
            { Resources.Links.AppAuthor, GoogleAnalytics.GetParameters("o-aplikaci", string.Empty) },
            { Resources.Links.RalsaLio, GoogleAnalytics.GetParameters("o-aplikaci", "webmkasa") },
            { Resources.Links.Faq, GoogleAnalytics.GetParameters("o-aplikaci", "faqmobilniaplikace") },
            { Resources.Links.MServer, GoogleAnalytics.GetParameters("uvod", "mserver") },
            { Resources.Links.MPohoda, GoogleAnalytics.GetParameters("uvod", "mpohoda") },
            { Resources.Links.ProcessingAgreement, GoogleAnalytics.GetParameters("podpora", "zpracovatelska-smlouva") },
            { Resources.Links.InvalidEetCertificate, GoogleAnalytics.GetParameters("nastaveni", "faqmobilniaplikace") },
            { Resources.Links.MphVariants, GoogleAnalytics.GetParameters("limity", string.Empty) },
            { Resources.Links.MphSubscription, GoogleAnalytics.GetParameters("predplatne", string.Empty) },
            { Resources.Links.Eshop, GoogleAnalytics.GetParameters("eshop", string.Empty) },
            { Resources.Links.News, GoogleAnalytics.GetParameters("novinky", string.Empty) },
            { Resources.Links.MphRegistration, GoogleAnalytics.GetParameters("registrace", string.Empty) },
        });

        /// <summary>
        /// Only these links carry fixed parameters, and their fixed parameters come before the
        /// tracking parameters in the result.
        /// </summary>
        private static Dictionary<string, List<string>> CustomParameters => customParameters ?? (customParameters = new Dictionary<string, List<string>>
        {
            { Resources.Links.InvalidEetCertificate,  new List<string> { "id=3169" } },
            { Resources.Links.Eshop,  new List<string> { "product=11" } },
        });

        /// <summary>
        /// Null or empty input gives an empty string. Null and empty entries are skipped, so no
        /// stray '&amp;' appears: ("a", "", "b") gives "a&amp;b".
        /// </summary>
        internal static string JoinUrlParameters(params string[] parameters)
        {
            string p = string.Empty;
            if (parameters != null && parameters.Any())
            {
                p = string.Join("&", parameters.Where(i => !string.IsNullOrEmpty(i)));
            }

            return p;
        }

        internal static string Get(string url)
        {
            string parameters = string.Empty;

            if (CustomParameters.TryGetValue(url, out var customParameterValues))
            {
                parameters = JoinUrlParameters(customParameterValues.ToArray());
            }

            // An address missing from Links throws, even when it has custom parameters.
            if (!Links.TryGetValue(url, out string analyticsParameters))
            {
                throw new NotImplementedException();
            }

            // For Eshop the result is the url, then "?product=11&", then the tracking parameters.
            // When GetParameters returns an empty string, only the custom part is used.
            if (!string.IsNullOrEmpty(analyticsParameters))
            {
                if (!string.IsNullOrEmpty(parameters))
                {
                    parameters = JoinUrlParameters(parameters, analyticsParameters);
                }
                else
                {
                    parameters = analyticsParameters;
                }
            }

            // With no parameters at all, the url is returned unchanged and without a '?'.
            if (!string.IsNullOrEmpty(parameters))
            {
                parameters = "?" + parameters;
            }

            return url + parameters;
        }
    }
}
