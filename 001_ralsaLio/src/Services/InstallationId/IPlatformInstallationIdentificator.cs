/*
 * Exposes a platform-specific installation identifier string.
 */
namespace ralsaLio.Services.InstallationId
{
    public interface IPlatformInstallationIdentificator
    {
        string Identificator { get; }
    }
}
