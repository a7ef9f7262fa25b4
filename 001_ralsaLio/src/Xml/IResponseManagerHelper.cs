/*
 * Processes a response XDocument for a list of entities using that entity's repository and a
 * synchronization result detail; the repository type must be the repository base for the same
 * entity type.
 */
using ralsaLio.Models;
using ralsaLio.Repositories.CompanyDatabase;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralsaLio.Xml
{
    public interface IResponseManagerHelper<TEntity, TEntityRepository>
        where TEntity : EntityBase, new()
        where TEntityRepository : CompanyDatabaseRepositoryBase<TEntity>
    {
        void ProcessResponse(XDocument xResponse, List<TEntity> entityList, TEntityRepository entityRepository,
            SynchronizationResultDetail synchronizationResultDetail);
    }
}
