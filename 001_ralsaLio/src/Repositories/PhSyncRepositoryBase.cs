/*
 * Extends the generic repository for entities that carry an external PhId alongside their Guid Id.
 * Insert-or-update decides between the base Insert and this class's Update, and Update always runs
 * the overridable sub-entity hook before the base update. Reads can exclude, include or isolate
 * soft-deleted rows. Deletion here only sets the IsDeleted flag.
 */
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Xml;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Repositories
{
    public abstract class PhSyncRepositoryBase<TEntity> : RepositoryBase<TEntity>, IPhSyncRepository<TEntity>
        where TEntity : EntityBase, IPhSync, new()
    {
        protected PhSyncRepositoryBase()
        {
        }

        protected PhSyncRepositoryBase(Utils.DatabaseConnection connection) : base(connection)
        {
        }

        public virtual TEntity InsertOrUpdate(ImportEntity<TEntity> entity)
        {
            // IsInDatabase is taken as given; unlike the overload below, no lookup is made.
            if (!entity.IsInDatabase)
            {
                return Insert(entity.Entity);
            }
            else
            {
                return Update(entity.Entity);
            }
        }

        public virtual TEntity InsertOrUpdate(TEntity entity, bool isIdInsteadPhIdUsed = false)
        {
            // Only the Id column is selected, so entityDb just supplies the existing key. Matching
            // by PhId takes the first row when several share it. Matching by Id uses
            // SingleOrDefault, which throws if more than one row matches.
            var entityDb = isIdInsteadPhIdUsed
                ? Connection.Query<TEntity>($"SELECT {nameof(EntityBase.Id)} FROM {typeof(TEntity).Name} WHERE {nameof(EntityBase.Id)} = '{entity.Id}';").SingleOrDefault()
                : Connection.Query<TEntity>($"SELECT {nameof(EntityBase.Id)} FROM {typeof(TEntity).Name} WHERE {nameof(OrderItem.PhId)} = {entity.PhId} LIMIT 1;").FirstOrDefault();

            if (entityDb == null)
            {
                return Insert(entity);
            }
            else
            {
                // Copying the stored Id makes the update target the existing row even when the
                // incoming entity was matched by PhId.
                entity.Id = entityDb.Id;
                return Update(entity);
            }
        }

        public override TEntity Update(TEntity entity)
        {
            // Children are updated before the parent row. The default hook does nothing.
            UpdateSubEntities(entity);

            return base.Update(entity);
        }

        #region SubEntities

        // sub entities (child entities)

        protected virtual void UpdateSubEntities(TEntity entity) { } // do nothing (child entities do not exist)

        #endregion SubEntities

        #region select

        public TEntity Get(Guid id, DeletedRecord deletedRecord = DeletedRecord.Without)
        {
            return GetQuery(deletedRecord).FirstOrDefault(e => e.Id == id);
        }

        public TEntity GetByPhId(int phId, DeletedRecord deletedRecord = DeletedRecord.Without)
        {
            return GetQuery(deletedRecord).FirstOrDefault(e => e.PhId == phId);
        }

        public TableQuery<TEntity> GetQuery(DeletedRecord deletedRecord = DeletedRecord.Without)
        {
            var query = base.GetQuery();

            // Any DeletedRecord value other than Without and Only leaves the query unfiltered,
            // returning live and deleted rows together.
            if (deletedRecord == DeletedRecord.Without)
            {
                query = query.Where(e => e.IsDeleted == false);
            }
            else if (deletedRecord == DeletedRecord.Only)
            {
                query = query.Where(e => e.IsDeleted == true);
            }

            return query;
        }

        /// <summary>
        /// Unlike GetQuery's default, soft-deleted rows are included.
        /// </summary>
        public List<IdPhIdHolder> GetIdPhIdHoldersOfAllEntities()
        {
            return Connection.Query<IdPhIdHolder>($"SELECT {nameof(EntityBase.Id)}, {nameof(IPhSync.PhId)} FROM {typeof(TEntity).Name};");
        }

        #endregion select

        #region delete
        /// <summary>
        /// Soft delete: the row stays in the table and is hidden only from queries that filter on
        /// IsDeleted.
        /// </summary>
        public virtual void SetAsDeleted(Guid id)
        {
            Connection.Execute($"UPDATE {typeof(TEntity).Name} SET {nameof(EntityBase.IsDeleted)} = 1 WHERE {nameof(EntityBase.Id)} = '{id}';");
        }

        #endregion delete
    }
}
