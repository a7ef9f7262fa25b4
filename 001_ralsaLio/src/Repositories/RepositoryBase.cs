/*
 * Generic repository base that maps one entity type to a table named after that type, in the
 * database selected by TDatabase. Every member goes through the Connection property, which takes
 * its connection from a singleton provider in the container and fetches it again when missing or
 * closed. Insert, Update and Delete use an optional record-count service for the entity type when
 * one is registered, and run the write and the count change in one transaction. The Exists helpers
 * and raw deletes build SQL text from the table name and a WHERE clause.
 */
using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;
using ralsaLio.Utils.Attributes;
using SQLite;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Unity;

namespace ralsaLio.Repositories
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class RepositoryBase<TEntity, TDatabase> : IRepository<TDatabase>
        where TEntity : EntityBase, new()
        where TDatabase : IDatabase
    {
        private DatabaseConnection connection;
        /// <summary>
        /// The provider is asked again both when no connection is cached and when the cached one is
        /// no longer open, so a closed connection is replaced on its next use; setting null has the
        /// same effect.
        /// </summary>
        protected DatabaseConnection Connection
        {
            get
            {
                if (connection == null)
                {
                     connection = ContainerProvider.Resolve<ISingletonConnectionProvider<TDatabase>>().GetConnection();
                }
                if (!connection.IsOpened)
                {
                     connection = ContainerProvider.Resolve<ISingletonConnectionProvider<TDatabase>>().GetConnection();
                }
                return connection;
            }
            set
            {
                connection = value;
            }
        }

        protected RepositoryBase()
        {
        }

        protected RepositoryBase(DatabaseConnection connection)
        {
            Connection = connection;
        }

        public virtual void Initialize()
        {
            // sqlite-net's CreateTable creates the table if it is absent, so Initialize must run
            // before the first query on a fresh database.
            Connection.CreateTable<TEntity>();
        }


        public virtual TableQuery<TEntity> GetQuery()
        {
            return Connection.Table<TEntity>();
        }

        public virtual TEntity Get(Guid id)
        {
            return Connection.Find<TEntity>(i => i.Id == id);
        }

        public List<GuidHolder> GetAllIds()
        {
            // The column is aliased to Guid so that each row maps onto the Guid member of
            // GuidHolder.
            return Connection.Query<GuidHolder>($"SELECT Id AS Guid FROM {typeof(TEntity).Name};");
        }

        public virtual TEntity Insert(TEntity entity)
        {
            Services.RecordCountService.IAgendaRecordCountService<TEntity> agendaRecordCountService = null;
            // When no count service is registered for this entity type, the limit check and
            // counting are skipped.
            if (ContainerProvider.Container.IsRegistered<Services.RecordCountService.IAgendaRecordCountService<TEntity>>())
            {
                agendaRecordCountService = ContainerProvider.Resolve<Services.RecordCountService.IAgendaRecordCountService<TEntity>>();
            }

            // The limit is checked before the Id is assigned or any transaction starts, so an
            // exceeded limit throws with nothing written.
            agendaRecordCountService?.ThrowExceptionIfRecordCountLimitExceeded();

            // Only an empty Id is replaced, so an Id set by the caller is kept, and the same
            // instance is returned with its Id filled in.
            if(entity.Id.IsEmpty())
            {
                entity.Id = Guid.NewGuid();
            }

            // The row and the counter change share one transaction, so a failing counter call
            // rolls back the insert as well.
            DoInTransaction(() =>
            {
                Connection.Insert(entity);
                agendaRecordCountService?.IncrementCurrentRecordCount();
            });

            return entity;
        }

        public void InsertAll(IEnumerable<TEntity> entities, bool runInTransaction = true)
        {
            // Bulk insert does not go through the count service and does not fill in empty Ids.
            Connection.InsertAll(entities, runInTransaction);
        }

        public virtual TEntity Update(TEntity entity)
        {
            Services.RecordCountService.IAgendaRecordCountService<TEntity> agendaRecordCountService = null;
            if (ContainerProvider.Container.IsRegistered<Services.RecordCountService.IAgendaRecordCountService<TEntity>>())
            {
                agendaRecordCountService = ContainerProvider.Resolve<Services.RecordCountService.IAgendaRecordCountService<TEntity>>();
            }

            DoInTransaction(() =>
            {
                Connection.Update(entity);
                agendaRecordCountService?.DecrementCurrentRecordCount();
            });

            return entity;
        }

        public void UpdateAll(IEnumerable<TEntity> entities)
        {
            // Bulk update always runs in a transaction and does not touch the count service.
            Connection.UpdateAll(entities, true);
        }

        public virtual void Delete(Guid id)
        {
            Services.RecordCountService.IAgendaRecordCountService<TEntity> agendaRecordCountService = null;
            if (ContainerProvider.Container.IsRegistered<Services.RecordCountService.IAgendaRecordCountService<TEntity>>())
            {
                agendaRecordCountService = ContainerProvider.Resolve<Services.RecordCountService.IAgendaRecordCountService<TEntity>>();
            }

            DoInTransaction(() =>
            {
                Connection.Delete<TEntity>(id);
                agendaRecordCountService?.DecrementCurrentRecordCount();
            });
        }

        public void DeleteEntitiesByGuid(IEnumerable<Guid> guidList)
        {
            // Each Id goes through Delete on its own, so each gets its own transaction and its own
            // counter change; a failure partway leaves earlier deletions committed.
            foreach (var guid in guidList)
            {
                Delete(guid);
            }
        }

        public virtual void DeleteAll()
        {
            // Clears the table without adjusting the record count.
            Connection.DeleteAll<TEntity>();
        }

        protected T DoInTransaction<T>(Func<T> action)
        {
            // RunInTransaction takes an Action, so the value is captured in a closure and returned
            // once the transaction has finished.
            T result = default;
            Connection.RunInTransaction(() =>
            {
                result = action();
            });
            return result;
        }

        public void DoInTransaction(Action action)
        {
            Connection.RunInTransaction(action);
        }

        public Task DoInTransactionAsync(Func<Task> action)
        {
            return Connection.RunInTransactionAsync(action);
        }

        public bool ExistsTable()
        {
            return Connection.ExistsTable(typeof(TEntity).Name);
        }

        public bool Exists(Guid id)
        {
            // The Guid is written as a quoted string literal into a WHERE clause passed to Exists.
            return Exists($"WHERE {nameof(EntityBase.Id)} = '{id}'");
        }

        public bool ExistsAny()
        {
            return Exists();
        }


        /// <summary>
        /// A null where clause tests whether the table has any row at all.
        /// </summary>
        public bool Exists(string where = null)
        {
            return Connection.ExistsAny(typeof(TEntity).Name, where);
        }

        protected void DeleteEntities(IEnumerable<Guid> idsToWhereConditionToDelete, string tableName, string columnNameToWhereCondition)
        {
            // The Ids become a quoted list, so two Ids a and b give IN ('a','b').
            Connection.Execute($"DELETE FROM {tableName} WHERE {columnNameToWhereCondition} IN ({idsToWhereConditionToDelete.Select(g => $"'{g}'")
                                                                                                                            .JoinStringsWith(",")})");
        }
    }
}
