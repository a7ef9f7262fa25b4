/*
 * Builds Google Analytics utm query parameters, with fixed source, medium and campaign values and
 * caller-given term and content.
 */
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Utils
{
    internal static class GoogleAnalytics
    {
        internal static string GetParameters(string term, string content)
        {
            return GetParameters("alredor", "program", term, content, "ralsalio");
        }

        private static string GetParameters(string source, string medium, string term, string content, string campaign)
        {
            return WebLink.JoinUrlParameters(new List<string>()
            {
                GetUtmParam("source", source),
                GetUtmParam("medium", medium),
                GetUtmParam("term", term),
                GetUtmParam("content", content),
                GetUtmParam("campaign", campaign)
            }.Where(i => !string.IsNullOrEmpty(i)).ToArray());
        }
        
        /// <summary>
        /// Returns an empty string for null or empty values, which GetParameters then filters out.
        /// For example, GetParameters("t", null) yields only the source, medium, term and campaign
        /// pairs.
        /// </summary>
        private static string GetUtmParam(string paramName, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"utm_{paramName}={value}";
            }

            return string.Empty;
        }
    }
}
