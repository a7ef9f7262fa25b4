/*
 * Base for repositories of the company database: it fixes RepositoryBase's database type to
 * ICompanyDatabase and passes an optional connection through.
 */
using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public abstract class CompanyDatabaseRepositoryBase<TEntity> : RepositoryBase<TEntity, ICompanyDatabase>
        where TEntity : EntityBase, new()
    {
        protected CompanyDatabaseRepositoryBase()
        {
        }

        protected CompanyDatabaseRepositoryBase(DatabaseConnection connection) : base(connection)
        {
        }
    }
}
