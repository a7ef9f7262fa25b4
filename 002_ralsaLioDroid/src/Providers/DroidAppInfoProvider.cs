/*
 * Feeds AppInfoProviderBase with metadata about this app's own package, read from the Android
 * package manager through the application context of CrossCurrentActivity. Name, package, version
 * name and build number are looked up on each call, not cached here, so the current activity
 * plugin must already be set up before any getter runs.
 */
using System;
using System.Reflection;

using ralsaLio.AppCenter;
using ralsaLio.Constants;
using ralsaLio.Providers;
using ralsaLio.Utils;

using Android.Content.PM;

using Environment = Android.OS.Environment;
using Plugin.CurrentActivity;

namespace ralsaLio.Droid.Providers
{
    public class DroidAppInfoProvider : AppInfoProviderBase
    {
        protected override string ApplicationApiKey => "YOUR_APPLICATION_API_KEY";

        protected override string GetApplicationName()
        {
            var context = CrossCurrentActivity.Current.AppContext;
            // Flags 0 request the plain ApplicationInfo; only its label is needed.
            var appInfo = context.PackageManager.GetApplicationInfo(context.PackageName, 0);
            return context.PackageManager.GetApplicationLabel(appInfo);
        }

        protected override string GetPackageName()
        {
            return CrossCurrentActivity.Current.AppContext.PackageName;
        }

        protected override string GetVersion()
        {
            var context = CrossCurrentActivity.Current.AppContext;
            var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);

            return packageInfo.VersionName;
        }

        protected override string GetBuild()
        {
            var context = CrossCurrentActivity.Current.AppContext;
            var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);

            // The build is the integer version code as text, for example VersionCode 42 gives
            // "42", while GetVersion returns the human-readable version name.
            return packageInfo.VersionCode.ToString();
        }

        /// <summary>
        /// The assembly is located through the AppInfo type, so it is the assembly that declares
        /// AppInfo.
        /// </summary>
        protected override Assembly GetAssembly() => typeof(AppInfo).Assembly;

        protected override string GetAppCenterSecret()
        {
            return AppCenterHelper.GetAndroidSecret();
        }
    }
}
