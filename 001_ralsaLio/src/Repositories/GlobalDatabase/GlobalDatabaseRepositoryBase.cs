using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Models;

namespace ralsaLio.Repositories.GlobalDatabase
{
    ///<inheritdoc/>
    public abstract class GlobalDatabaseRepositoryBase<TEntity> : RepositoryBase<TEntity, IGlobalDatabase>
        where TEntity : EntityBase, new()
    {
        ///<inheritdoc/>
        protected GlobalDatabaseRepositoryBase() { }

        ///<inheritdoc/>        
        protected GlobalDatabaseRepositoryBase(DatabaseConnection connection) : base(connection) { }
    }
}
