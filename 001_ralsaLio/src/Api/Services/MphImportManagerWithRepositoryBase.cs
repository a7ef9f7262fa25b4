/*
 * Gives the import hooks default implementations backed by a lazily resolved TRepository. Saving a
 * batch and marking deletions each run in one repository transaction. Deletion is soft: the
 * entity's IsDeleted flag is set and the row is updated.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ralsaLio.Api.Models;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;

namespace ralsaLio.Api.Services
{
	public abstract class MphImportManagerWithRepositoryBase<TEntity, TEntityDto, TRepository> : MphImportManagerBase<TEntity, TEntityDto>
		where TEntity : EntityBase, IPhSync, new()
		where TEntityDto : IEntityDto, new()
		where TRepository : PhSyncRepositoryBase<TEntity>
	{
		TRepository repository;
		protected TRepository Repository => repository ?? (repository = ContainerProvider.Resolve<TRepository>());

		protected override void MarkDeletedEntities(IEnumerable<Guid> deletedEntityIds)
		{
			Repository.DoInTransaction(() =>
			{
				foreach (Guid deletedEntityId in deletedEntityIds)
				{
					// Ids not found locally, or already flagged as deleted, are skipped, so a
					// repeated or unknown id changes nothing.
					TEntity entity = Repository.Get(deletedEntityId, DeletedRecord.Without);
					if (entity != null && !entity.IsDeleted)
					{
						DeleteEntity(entity);
					}
				}
			});
		}

		protected override Task SaveEntities(IEnumerable<TEntity> entities)
		{
			return Repository.DoInTransactionAsync(async () =>
			{
				// The whole batch is saved in one transaction, and each entity goes through the
				// overridable SaveEntity.
				foreach (var entity in entities)
				{
					await SaveEntity(entity);
				}
			});
		}

		protected override Task SaveEntity(TEntity importedEntity)
		{
			Repository.InsertOrUpdate(importedEntity, true);
			return Task.CompletedTask;
		}

		protected virtual void DeleteEntity(TEntity entity)
		{
			entity.IsDeleted = true;
			Repository.Update(entity);
		}
	}
}
