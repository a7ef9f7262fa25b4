/*
 * Checks that a company unit's database can be opened. The file must exist at the path built from
 * DbFileName, and the Company and Settings tables must each exist and hold at least one row. A
 * failure returns a result with an ErrorMessage and Success left unset; only a full pass sets
 * Success.
 */
using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.MultiUnitSupport.Results;
using ralsaLio.Utils.Attributes;
using System.Threading.Tasks;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using Xamarin.Forms;

namespace ralsaLio.MultiUnitSupport
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    class CompanyUnitIntegrity : ICompanyUnitIntegrity
    {
        public async Task<CompanyUnitIntegrityCheckResult> Check(CompanyUnit companyUnit)
        {
            var databasePathProvider = ContainerProvider.Resolve<IDatabasePathProvider>();
            var databasePath = databasePathProvider.GetPath(companyUnit.DbFileName);
            var fileExistence = await DependencyService.Get<IFileService>().ExistsFile(databasePath);

            // A missing file is reported before any connection is attempted.
            if (!fileExistence)
            {
                return new CompanyUnitIntegrityCheckResult()
                {
                    ErrorMessage = Strings.DatabaseFileNotFound
                };
            }

            // A temporary connection provider is used and disposed by the using block, including
            // on the early return inside it.
            using (var connectionProvider = ContainerProvider.Resolve<ITempConnectionProvider<ICompanyDatabase>>())
            {
                connectionProvider.Initialize(databasePath, false);
                var databaseConnection = connectionProvider.GetConnection();
                // The || short-circuits, so Settings is not examined once Company fails.
                if (!CheckIfEntityExists(databaseConnection, "Company") ||
                    !CheckIfEntityExists(databaseConnection,"Settings"))
                {
                    return new CompanyUnitIntegrityCheckResult()
                    {
                        ErrorMessage = Strings.DatabaseFileContainsIncompleteData
                    };
                }
            }

            return new CompanyUnitIntegrityCheckResult()
            {
                Success = true
            };
        }

        /// <summary>
        /// Both the table and at least one row are required. For example, an existing but empty
        /// Settings table makes this return false.
        /// </summary>
        private bool CheckIfEntityExists(DatabaseConnection connection, string entityName)
        {
            if (!connection.ExistsTable(entityName))
            {
                return false;
            }
            if (!connection.ExistsAny(entityName, null))
            {
                return false;
            }

            return true;
        }
    }
}
