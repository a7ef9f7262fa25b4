// Stands in for 002's DroidAppInfoProvider: the app's name and package as the Android head names
// them, the version from the app's assembly (the phone reads them from the package manager).
using System.Reflection;
using ralsaLio.AppCenter;
using ralsaLio.Providers;
using ralsaLio.Utils;

namespace Host.Droid
{
    public class HostAppInfoProvider : AppInfoProviderBase
    {
        protected override string ApplicationApiKey => "YOUR_APPLICATION_API_KEY";

        protected override string GetApplicationName() => "ralsaLio";

        protected override string GetPackageName() => "com.example.ralsalio";

        protected override string GetVersion() => GetAssembly().GetName().Version.ToString(3);

        protected override string GetBuild() => GetAssembly().GetName().Version.Revision.ToString();

        protected override Assembly GetAssembly() => typeof(AppInfo).Assembly;

        protected override string GetAppCenterSecret() => AppCenterHelper.GetAndroidSecret();
    }
}
