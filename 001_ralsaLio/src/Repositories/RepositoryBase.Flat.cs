/*
 * Generic SQLite repository base holding one DatabaseConnection, taken either from the Xamarin
 * dependency service or from the caller. Insert and Update optionally resolve a record-count
 * service for the entity type from the Unity container. Insert checks the limit first, then writes
 * the row and increments the count in one transaction. Update writes and decrements in one
 * transaction. InsertAll, UpdateAll and the delete methods go straight to the connection without
 * counting. Table names in raw SQL come from the entity type's name.
 */
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Services.RecordCountService;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Velsara.Common.Extensions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Unity;

namespace ralsaLio.Repositories
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class RepositoryBase<TEntity> : IRepository where TEntity : EntityBase, new()
    {
        #region properties

        protected DatabaseConnection Connection { get; set; }

        #endregion properties

        protected RepositoryBase()
        {
            // The parameterless path requires a SqliteConnectionProviderBase implementation to be
            // registered with DependencyService before any repository is built this way.
            Connection = DependencyService.Get<SqliteConnectionProviderBase>().GetConnection();
        }

        protected RepositoryBase(DatabaseConnection connection)
        {
            Connection = connection;
        }

        public virtual void Initialize()
        {
            Connection.CreateTable<TEntity>();
        }

        public virtual TableQuery<TEntity> GetQuery()
        {
            return Connection.Table<TEntity>();
        }

        #region select

        public virtual TEntity Get(Guid id)
        {
            // Finds by primary key without checking IsDeleted; yields null when no row has that
            // Id.
            return Connection.Find<TEntity>(i => i.Id == id);
        }

        public List<GuidHolder> GetAllIds()
        {
            // Id is aliased to Guid so rows map onto GuidHolder. Soft-deleted rows are included.
            return Connection.Query<GuidHolder>($"SELECT {nameof(EntityBase.Id)} AS {nameof(GuidHolder.Guid)} FROM {typeof(TEntity).Name};");
        }

        #endregion select

        #region insert/update

        public virtual TEntity Insert(TEntity entity)
        {
            IAgendaRecordCountService<TEntity> agendaRecordCountService = null;
            // The record-count service is optional. When none is registered for TEntity, the limit
            // check and counting are skipped.
            if (ContainerProvider.Container.IsRegistered<IAgendaRecordCountService<TEntity>>())
            {
                agendaRecordCountService = ContainerProvider.Resolve<IAgendaRecordCountService<TEntity>>();
            }

            // checking RecordCount limit
            agendaRecordCountService?.ThrowExceptionIfRecordCountLimitExceeded();

            // createIdIfIsNotDefined
            if (entity.Id.IsEmpty())
            {
                // An empty Guid is replaced so callers may pass entities without a key. A preset
                // Id is kept.
                entity.Id = Guid.NewGuid();
            }

            // If the insert or the increment throws, RunInTransaction rolls back the database
            // insert.
            DoInTransaction(() =>
            {
                Connection.Insert(entity);

                // incrementing current RecordCount
                agendaRecordCountService?.IncrementCurrentRecordCount();
            });

            return entity;
        }

        public void InsertAll(IEnumerable<TEntity> entities, bool runInTransaction = true)
        {
            // Bypasses Insert, so there is no Id generation, limit check or counting. Entities are
            // stored exactly as given.
            Connection.InsertAll(entities, runInTransaction);
        }

        public virtual TEntity Update(TEntity entity)
        {
            // Same optional lookup as Insert, but no limit check is made before updating.
            IAgendaRecordCountService<TEntity> agendaRecordCountService = null;
            if (ContainerProvider.Container.IsRegistered<IAgendaRecordCountService<TEntity>>())
            {
                agendaRecordCountService = ContainerProvider.Resolve<IAgendaRecordCountService<TEntity>>();
            }

            // updating
            DoInTransaction(() =>
            {
                Connection.Update(entity);

                // decrementing current RecordCount (synchronization updates may be as newly inserts)
                agendaRecordCountService?.DecrementCurrentRecordCount();
            });

            return entity;
        }

        public void UpdateAll(IEnumerable<TEntity> entities)
        {
            Connection.UpdateAll(entities);
        }

        #endregion insert/update

        #region delete

        public virtual void Delete(Guid id)
        {
            // Physical delete by primary key, unlike the flag set by SetAsDeleted in the sync
            // base.
            Connection.Delete<TEntity>(id);
        }

        public void DeleteEntitiesByGuid(IEnumerable<Guid> guidList)
        {
            foreach (var guid in guidList)
            {
                // Goes through the virtual Delete so overrides apply. Each Guid runs as a separate
                // statement outside a shared transaction.
                Delete(guid);
            }
        }

        public virtual void DeleteAll()
        {
            Connection.DeleteAll<TEntity>();
        }

        #endregion delete

        #region other

        protected T DoInTransaction<T>(Func<T> action)
        {
            var result = default(T);

            // The result is captured in a closure because RunInTransaction accepts only an Action.
            Connection.RunInTransaction(() => { result = action.Invoke(); });

            return result;
        }

        public void DoInTransaction(Action action)
        {
            Connection.RunInTransaction(action);
        }

        public bool ExistsTable()
        {
            return Connection.ExistsTable(typeof(TEntity).Name);
        }

        public bool Exists(Guid id)
        {
            return Exists($"WHERE {nameof(EntityBase.Id)} = '{id}'");
        }

        public bool ExistsAny()
        {
            return Exists();
        }

        public bool Exists(string where = null) // default query parameter values have to be known at compile time
        {
            // The where text is placed verbatim after the table name, so it must start with WHERE
            // when given. Null or whitespace checks the whole table. For example, Exists(id)
            // builds SELECT EXISTS (SELECT 1 FROM <TEntity> WHERE Id = '<id>' LIMIT 1).
            return Connection.ExecuteScalar<int>($"SELECT EXISTS (SELECT 1 FROM {typeof(TEntity).Name} {where.EmptyIfNullOrWhiteSpace()} LIMIT 1);") == 1;
        }

        #region Delete

        protected void DeleteEntities(IEnumerable<Guid> idsToWhereConditionToDelete, string tableName, string columnNameToWhereCondition)
        {
            // Each Guid is quoted and comma-joined, so two ids give IN ('g1','g2'). The caller
            // supplies the table and column names.
            Connection.Execute($"DELETE FROM {tableName} WHERE {columnNameToWhereCondition} IN ({idsToWhereConditionToDelete.Select(g => $"'{g}'").JoinStringsWith(",")})");
        }

        #endregion Delete

        #endregion other
    }
}
