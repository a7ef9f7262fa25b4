/*
 * Returns an AppInfo object through one parameterless call.
 */
using ralsaLio.Utils;

namespace ralsaLio.Providers
{
    public interface IAppInfoProvider
    {
        AppInfo GetAppInfo();
    }
}
