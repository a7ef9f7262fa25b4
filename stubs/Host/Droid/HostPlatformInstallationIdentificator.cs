// Stands in for 002's PlatformInstallationIdentificator: the platform letter of the installation
// id, that of Android, the platform this host stands in for.
using ralsaLio.Services.InstallationId;

namespace Host.Droid
{
    public class HostPlatformInstallationIdentificator : PlatformInstallationIdentificatorBase
    {
        public override string Identificator => "A";
    }
}
