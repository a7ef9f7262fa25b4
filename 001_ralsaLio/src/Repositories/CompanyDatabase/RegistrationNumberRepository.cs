using ralsaLio.Models;

/// <summary>
/// Repozitář pro evidenční čísla
/// </summary>
namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>
    /// Repozitář pro evidenční čísla.
    /// </summary>
    /// <seealso cref="ralsaLio.Repositories.CompanyDatabase.PhSyncRepositoryBase{ralsaLio.Models.RegistrationNumber}" />
    public class RegistrationNumberRepository : PhSyncRepositoryBase<RegistrationNumber>
    {
    }
}
