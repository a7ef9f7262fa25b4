/*
 * Binds company-database migrations to the ICompanyDatabase connection type.
 */
using ralsaLio.Database;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase
{
    public abstract class CompanyDatabaseMigrationBase : DatabaseMigrationBase<ICompanyDatabase>
    {
    }
}
