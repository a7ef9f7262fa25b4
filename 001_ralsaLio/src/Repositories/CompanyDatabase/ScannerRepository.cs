using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models.Scanners;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>
    /// Repozitář pro skenery
    /// </summary>
    public class ScannerRepository : CompanyDatabaseRepositoryBase<Scanner>
    {
        /// <summary>
        /// Gets the scanner by its type
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public Scanner GetScannerByType(ScannerTypeEnum type) => GetQuery().FirstOrDefault(x => x.Type == type);
    }
}
