using System;
using System.Reflection;
using ralsaLio.Utils;
using Microsoft.AppCenter;

namespace ralsaLio.Providers
{
    /// <summary>
    /// Gathers the app's name, version, build and App Center details; each platform supplies the
    /// values.
    /// </summary>
    public abstract class AppInfoProviderBase : IAppInfoProvider
    {
        #region Properties

        /// <summary>
        /// Api klíč aplikace
        /// </summary>
        protected abstract string ApplicationApiKey { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Získání informací o aplikaci.
        /// </summary>
        /// <returns>Informace o aplikaci.</returns>
        public AppInfo GetAppInfo()
        {
            // HockeyAppId carries the App Center secret.
            return new AppInfo
            {
                Name = GetApplicationName(),
                PackageName = GetPackageName(),
                Version = GetVersion(),
                Build = GetBuild(),
                BuildDate = GetBuildDate(),
                DevelopmentStartYear = 2016,
                HockeyAppId = GetAppCenterSecret(),
                AppCenterInstallId = GetAppCenterInstallId(),
                ApplicationApiKey = GetApplicationApiKey()
            };
        }

        /// <summary>
        /// Získání názvu aplikace.
        /// </summary>
        /// <returns>Název aplikace.</returns>
        protected abstract string GetApplicationName();

        /// <summary>
        /// Získání názvu packagu
        /// </summary>
        /// <returns>Název packagu.</returns>
        protected abstract string GetPackageName();

        /// <summary>
        /// Verze aplikace.
        /// </summary>
        /// <returns>Verze aplikace</returns>
        protected abstract string GetVersion();

        /// <summary>
        /// Implementace musí vrátit verzi sestavení
        /// </summary>
        /// <returns>Verze sestavení</returns>
        protected abstract string GetBuild();

        /// <summary>
        /// Sestavení vyžadované k načtení času sestavení.
        /// </summary>
        /// <returns>Sestavení aplikace.</returns>
        protected abstract Assembly GetAssembly();

        /// <summary>
        /// Secret pro AppCenter
        /// </summary>
        protected abstract string GetAppCenterSecret();

        /// <summary>
        /// Načtení času sestavení.
        /// </summary>
        /// <returns>Čas sestavení.</returns>
        protected virtual DateTime GetBuildDate()
        {
            Version version = GetAssembly().GetName().Version;

            // Reads the default assembly version layout: Build counts days from 2000-01-01 and
            // Revision counts two-second steps. Build 10 with Revision 1800 gives 10 days and 1
            // hour after that start.
            DateTime buildDate = new DateTime(2000, 1, 1)
                .Add(new TimeSpan(TimeSpan.TicksPerDay * version.Build + TimeSpan.TicksPerSecond * 2 * version.Revision));

            // The computed value is treated as UTC and converted to device time.
            return buildDate.ToLocalTime();
        }

        /// <summary>
        /// Install id aplikace z AppCenter.
        /// </summary>
        /// <returns>Install id aplikace z AppCenter.</returns>
        protected string GetAppCenterInstallId() => Microsoft.AppCenter.AppCenter.GetInstallIdAsync().Result?.ToString("D") ?? string.Empty;

        private string GetApplicationApiKey() => ApplicationApiKey;

        #endregion Methods
    }
}
