/*
 * Picks each platform's App Center app secret according to the build's application version. It
 * also joins all three into the single string form used for a Forms start-up. GetFormsSecret calls
 * the per-platform methods in turn, so an unhandled version value throws from the first one, the
 * Android lookup, before any string is built.
 */
using ralsaLio.Constants;
using ralsaLio.Exceptions;

namespace ralsaLio.AppCenter
{
    public static class AppCenterHelper
    {
        public static string GetAndroidSecret()
        {
            switch (ApplicationVersion.GetVersion())
            {
                case ApplicationVersionEnum.Dev:
                    return "ANDROID_DEV_APP_SECRET";
                case ApplicationVersionEnum.Beta:
                    return "ANDROID_BETA_APP_SECRET";
                case ApplicationVersionEnum.Store:
                    return "ANDROID_STORE_APP_SECRET";
                // Any version other than Dev, Beta and Store throws; the iOS and UWP methods
                // follow the same rule.
                default:
                    throw new ApplicationVersionEnumValueNotImplementedException();
            }
        }

        public static string GetIosSecret()
        {
            switch (ApplicationVersion.GetVersion())
            {
                case ApplicationVersionEnum.Dev:
                    return "IOS_DEV_APP_SECRET";
                case ApplicationVersionEnum.Beta:
                    return "IOS_BETA_APP_SECRET";
                case ApplicationVersionEnum.Store:
                    return "IOS_STORE_APP_SECRET";
                default:
                    throw new ApplicationVersionEnumValueNotImplementedException();
            }
        }

        public static string GetUwpSecret()
        {
            switch (ApplicationVersion.GetVersion())
            {
                case ApplicationVersionEnum.Dev:
                    return "UWP_DEV_APP_SECRET";
                case ApplicationVersionEnum.Beta:
                    return "UWP_BETA_APP_SECRET";
                case ApplicationVersionEnum.Store:
                    return "UWP_STORE_APP_SECRET";
                default:
                    throw new ApplicationVersionEnumValueNotImplementedException();
            }
        }

        public static string GetFormsSecret()
        {
            var androidSecret = GetAndroidSecret();
            var iosSecret = GetIosSecret();
            var uwpSecret = GetUwpSecret();

            // Builds key=value pairs joined by semicolons in the fixed order android, ios, uwp,
            // each value taken from the matching method for the same version.
            return "android=" + androidSecret + ";ios=" + iosSecret + ";uwp=" + uwpSecret;
        }
    }
}
