/*
 * Base for per-platform classes that supply the platform code appended to the installation
 * identifier.
 */
namespace ralsaLio.Services.InstallationId
{
	public abstract class PlatformInstallationIdentificatorBase : IPlatformInstallationIdentificator
	{
		public abstract string Identificator { get; }
	}
}
