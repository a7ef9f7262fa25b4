/*
 * Holds fixed values for the API layer: a role name, an id constant, a currency Guid, HTTP request
 * header names and a message code. It also has the logic that picks the server base URL.
 * DefaultApiUrl reads the build's application version on every access. For store builds it also
 * reads the running platform, so its result is never cached and it can throw when either value is
 * not recognised.
 */
using System;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using Xamarin.Forms;

namespace ralsaLio.Api
{
    public static class ApiConstants
    {
        public const string AdminRoleName = "owner";
        public const int PhIdNotSpecified = -1;
        /// <summary>
        /// Parsed from its string once, when ApiConstants is first initialised.
        /// </summary>
        public static Guid HomeCurrencyGuid = Guid.Parse("7a7d3fb8-00ae-4953-8386-bcc77450aa27");
        public static class Server
        {
            private const string TestApiUrl = "http://test.vendor.example/api";
            private const string BetaApiUrl = "https://beta.mobile-pos.example/api";
            private const string AndroidProductionApiUrl = "https://app.mobile-pos.example/apin";
            /// <summary>
            /// iOS and UWP store builds use the same production URL.
            /// </summary>
            private const string IosProductionApiUrl = "https://app.mobile-pos.example/apip";
            private const string UwpProductionApiUrl = "https://app.mobile-pos.example/apip";

            public static string DefaultApiUrl
            {
                get
                {
                    // The version is read again on each get, so the URL follows whatever
                    // ApplicationVersion reports at that moment.
                    var version = ApplicationVersion.GetVersion();

                    switch (version)
                    {
                        case ApplicationVersionEnum.Store:

                            if (Device.RuntimePlatform == Device.Android)
                            {
                                return AndroidProductionApiUrl;
                            }
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                return IosProductionApiUrl;
                            }
                            if (Device.RuntimePlatform == Device.UWP)
                            {
                                return UwpProductionApiUrl;
                            }

                            // Reached only by store builds on a platform other than Android, iOS
                            // or UWP; callers get a plain Exception, not an ApiException.
                            throw new Exception("Unknown application platform. Unable to determine API url.");

                        case ApplicationVersionEnum.Beta:
                            return BetaApiUrl;

                        case ApplicationVersionEnum.Dev:
                            return TestApiUrl;

                        default:
                            // Any version value other than the three handled throws instead of
                            // falling back to some URL.
                            throw new ApplicationVersionEnumValueNotImplementedException();
                    }
                }
            }

        }

        public static class Messages
        {
            public const string CompanyDeleted = "COMPANY_DELETED";
        }

        /// <summary>
        /// Only the names of HTTP headers are kept here, not their values.
        /// </summary>
        public static class RequestHeader
        {
            public const string AppVersion = "AppVersion";
            public const string AppKey = "AppKey";
            public const string Platform = "Platform";
            public const string Release = "Release";
            public const string Manufacturer = "Manufacturer";
            public const string Model = "Model";
            public const string CompanyGuid = "CompanyGuid";
            public const string InstallationGuid = "InstallationGuid";
            public const string Cookie = "Cookie";
        }
    }
}
