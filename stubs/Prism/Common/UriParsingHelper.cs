// Stand-in for Prism's UriParsingHelper: splits navigation URIs such as
// "/RootPage/NavigationMenu/DocumentsPage?selectedTab=SaleVoucherListPage" into segments.
using System;
using System.Collections.Generic;
using Prism.Navigation;

namespace Prism.Common
{
    public static class UriParsingHelper
    {
        /// <summary>
        /// The page name of a segment, without its query.
        /// </summary>
        public static string GetSegmentName(string segment)
        {
            int queryStart = segment.IndexOf('?');
            return queryStart < 0 ? segment : segment.Substring(0, queryStart);
        }

        internal static bool IsAbsolute(string uri)
        {
            return uri.StartsWith("/", StringComparison.Ordinal);
        }

        internal static Queue<string> GetUriSegments(string uri)
        {
            var segments = new Queue<string>();
            foreach (string segment in uri.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                segments.Enqueue(segment);
            }

            return segments;
        }

        /// <summary>
        /// The segment's query values (unescaped) followed by the caller's parameters.
        /// </summary>
        internal static INavigationParameters GetSegmentParameters(string segment, INavigationParameters parameters)
        {
            var segmentParameters = new NavigationParameters();

            int queryStart = segment.IndexOf('?');
            if (queryStart >= 0)
            {
                foreach (string pair in segment.Substring(queryStart + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int equalsSign = pair.IndexOf('=');
                    string key = equalsSign < 0 ? pair : pair.Substring(0, equalsSign);
                    string value = equalsSign < 0 ? string.Empty : pair.Substring(equalsSign + 1);
                    segmentParameters.Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
                }
            }

            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    segmentParameters.Add(parameter.Key, parameter.Value);
                }
            }

            return segmentParameters;
        }
    }
}
