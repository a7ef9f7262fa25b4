/*
 * Holds the app's name, package, version, build and service identifiers, all supplied by the
 * platform's IAppInfoProvider.
 */
using System;
using Xamarin.Forms;
using ralsaLio.Constants;
using ralsaLio.Providers;

namespace ralsaLio.Utils
{
    public class AppInfo
    {
        private static AppInfo instance;
        public static AppInfo Instance
        {
            get
            {
                // Fetched through Xamarin's DependencyService on the first read only. Later reads
                // return the same object.
                if (instance == null)
                {
                    instance = DependencyService.Get<IAppInfoProvider>().GetAppInfo();
                }

                return instance;
            }
        }

        public string Name { get; set; }
        public string ShortName
        {
            get
            {
                // Beta builds show a fixed beta label in place of the name. Every other version
                // returns Name unchanged.
                if (ApplicationVersion.GetVersion() == ApplicationVersionEnum.Beta)
                {
                    return "BETA ralsaLio";
                }

                return Name;
            }
        }

        public string PackageName { get; set; }
        public string Version { get; set; }
        public string Build { get; set; }
        public DateTime BuildDate { get; set; }
        public int DevelopmentStartYear { get; set; }
        public string HockeyAppId { get; set; }
        public string AppCenterInstallId { get; set; }

        public string ApplicationApiKey { get; set; }
    }
}
