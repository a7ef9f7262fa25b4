/*
 * Reports a fixed installation identifier for Android, the same on every call.
 */
using ralsaLio.Services.InstallationId;

namespace ralsaLio.Droid.Services.InstallationId
{
    public class PlatformInstallationIdentificator : PlatformInstallationIdentificatorBase
    {
        public override string Identificator => "A";
    }
}
