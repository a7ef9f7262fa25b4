using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Xml;
using SQLite;

/// <summary>
/// Repozitáře v rámci jedné CompanyDatabase.
/// </summary>
namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>
    /// Základ od kterého dědí repozitáře, které používají k synchronizaci ph_id - tj. položky synchronizované z Pohody (prostřednictvím XML exportu z Pohody).
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <seealso cref="ralsaLio.Repositories.CompanyDatabase.CompanyDatabaseRepositoryBase{TEntity}" />
    /// <seealso cref="IPhSyncRepository{TEntity}" />
    public abstract class PhSyncRepositoryBase<TEntity> : CompanyDatabaseRepositoryBase<TEntity>, IPhSyncRepository<TEntity> where TEntity : EntityBase, IPhSync, new()
    {
        /// <summary>
        /// Parameterless constructor for container resolution. The connection is then left to the
        /// base class.
        /// </summary>
        protected PhSyncRepositoryBase()
        {
        }

        protected PhSyncRepositoryBase(DatabaseConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Pokud entita zatím v databázi neobsažena (podle Id), pak je vložena, v opačném případě aktualizována.
        /// </summary>
        /// <param name="entity">Entita</param>
        /// <returns></returns>
        public virtual TEntity InsertOrUpdate(ImportEntity<TEntity> entity)
        {
            // The import entity already knows whether it exists, so no lookup query is made.
            // Update also refreshes sub-entities through the Update override below.
            return !entity.IsInDatabase ? Insert(entity.Entity) : Update(entity.Entity);
        }

        /// <summary>
        /// Pokud entita zatím v databázi neobsažena (podle PhId - nebo Id v případě isIdInsteadPhIdUsed=true), pak je vložena, v opačném případě aktualizována.
        /// </summary>
        /// <param name="isIdInsteadPhIdUsed">Pokud false, vyhledává se podle PhId, v opačném případě se vyhledává podle Id.</param>
        /// <returns></returns>
        public virtual TEntity InsertOrUpdate(TEntity entity, bool isIdInsteadPhIdUsed = false)
        {
            // Only the Id column is read, since the match just decides between insert and update.
            // By PhId, LIMIT 1 with FirstOrDefault tolerates duplicate PhIds. By Id,
            // SingleOrDefault relies on Id being unique.
            TEntity result = isIdInsteadPhIdUsed ?
                Connection.Query<TEntity>($"SELECT {nameof(EntityBase.Id)} FROM {typeof(TEntity).Name} WHERE {nameof(EntityBase.Id)} = '{entity.Id}';").SingleOrDefault() :
                Connection.Query<TEntity>($"SELECT {nameof(EntityBase.Id)} FROM {typeof(TEntity).Name} WHERE {nameof(IPhSync.PhId)} = {entity.PhId} LIMIT 1;").FirstOrDefault();
            if (result == null)
                return Insert(entity);
            else
            {
                // The stored Id is copied onto the incoming entity so that Update targets the
                // existing row found by PhId instead of the caller's Id.
                entity.Id = result.Id;
                return Update(entity);
            }
        }

        /// <summary>
        /// Updatuje všechny sub položky daného záznamu, které v DB jsou uloženy okrajově k main item jako separátní nové tabulky napojené pomocí FK.
        /// Více viz <seealso cref="DatabaseConnection.InsertOrUpdateAll{TEntity}"/>
        /// </summary>
        protected virtual void UpdateSubEntities(TEntity entity)
        {
        }

        /// <inheritdoc cref="DatabaseConnection.Update"/>
        public override TEntity Update(TEntity entity)
        {
            // Sub-entities are updated before the main record. Overrides run for every update,
            // including InsertOrUpdate.
            UpdateSubEntities(entity);
            return base.Update(entity);
        }

        /// <summary>
        /// Get the entity by identifier.
        /// </summary>
        /// <param name="id">The entity identifier.</param>
        /// <param name="deletedRecord">Deleted record processing.</param>
        /// <returns></returns>
        public TEntity Get(Guid id, DeletedRecord deletedRecord = DeletedRecord.Without)
            => GetQuery(deletedRecord).FirstOrDefault(e => e.Id == id);

        /// <summary>
        /// Get the entity by PhId.
        /// </summary>
        /// <param name="phId">The ph identifier.</param>
        /// <param name="deletedRecord">Deleted record processing.</param>
        /// <returns></returns>
        public TEntity GetByPhId(int phId, DeletedRecord deletedRecord = DeletedRecord.Without)
            => GetQuery(deletedRecord).FirstOrDefault(e => e.PhId == phId);

        /// <summary>
        /// Returns (based on the <paramref name="deletedRecord"/> parameter) the data table query for storing the items of the class <see cref="TEntity" />.
        /// </summary>
        /// <param name="deletedRecord">The deleted record.</param>
        /// <returns></returns>
        public new TableQuery<TEntity> GetQuery(DeletedRecord deletedRecord = DeletedRecord.Without)
        {
            // The base query is unfiltered. The switch below adds the IsDeleted condition, and any
            // value other than Without or Only returns all rows.
            var baseQuery = base.GetQuery();

            switch (deletedRecord)
            {
                case DeletedRecord.Without:
                    return baseQuery.Where(e => !e.IsDeleted);

                case DeletedRecord.Only:
                    return baseQuery.Where(e => e.IsDeleted);

                default:
                    return baseQuery;
            }
        }

        /// <summary>
        /// Vrátí ID a PhId všech instancí dané entity.
        /// </summary>
        /// <returns></returns>
        public List<IdPhIdHolder> GetIdPhIdHoldersOfAllEntities()
            => Connection.Query<IdPhIdHolder>($"SELECT {nameof(EntityBase.Id)}, {nameof(IPhSync.PhId)} FROM {typeof(TEntity).Name};");

        /// <inheritdoc cref="IPhSyncRepository{TEntity}.SetAsDeleted" />
        public virtual void SetAsDeleted(Guid id)
            => Connection.Execute($"UPDATE {typeof(TEntity).Name} SET {nameof(IPhSync.IsDeleted)} = 1 WHERE {nameof(EntityBase.Id)} = '{id}';");
    }
}
