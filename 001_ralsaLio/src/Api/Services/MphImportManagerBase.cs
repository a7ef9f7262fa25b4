/*
 * Runs a paged, incremental import of one agenda: subclasses supply fetching, conversion, saving
 * and deletion, and ProcessImportAsync calls them in a fixed order. It reports progress, fetches
 * records changed since the agenda's last sync date in batches of BatchSize and saves each batch.
 * After that it marks deleted ids and runs AfterProcessImport, which writes the history.
 * Initialize must run first, because it creates the result that is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Api.Models;
using ralsaLio.Api.Services.Interfaces;
using ralsaLio.Models;

namespace ralsaLio.Api.Services
{
	public abstract class MphImportManagerBase<TEntity, TEntityDto> : MphSynchronizationManagerBase, IMphImportManager
		where TEntity : EntityBase, IPhSync, new()
		where TEntityDto : IEntityDto, new()
	{
		protected abstract Task<IEnumerable<TEntityDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip);

		protected abstract Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date);

		protected abstract IEnumerable<TEntity> ConvertToEntities(IEnumerable<TEntityDto> importedEntitiesDto);

		protected abstract Task SaveEntities(IEnumerable<TEntity> entities);

		protected abstract Task SaveEntity(TEntity importedEntity);

		protected abstract void MarkDeletedEntities(IEnumerable<Guid> deletedEntityIds);

		public async Task<Xml.SynchronizationResultDetail> ProcessImportAsync(IProgress<string> progressMessage)
		{
			BeforeProcessImport(progressMessage);

			var hasMore = false;
			var counter = 0;

			// ReSharper disable once PossibleInvalidOperationException
			DateTimeOffset? date = SynchronizationHistoryRepository.GetLastSyncDate(AgendaType);

			// The loop repeats until a batch returns fewer than BatchSize records; hasMore becomes
			// true at that point and ends it.
			while (!hasMore)
			{
				// Example with BatchSize 250 and 600 changed records: skips 0 and 250 each return
				// 250, and skip 500 returns 100, which ends the loop. With exactly 500 records, a
				// third request returns 0 and ends it.
				var importedEntitiesDto = (await CreateImportedEntitiesDto(date, BatchSize, counter * BatchSize)).ToList();
				var creatables = ConvertToEntities(importedEntitiesDto);

				await SaveEntities(creatables);

				hasMore = importedEntitiesDto.Count != BatchSize;
				counter = counter + 1;
			}

			// Deletions are queried with the same last-sync date, and only after every batch is
			// saved.
			var deletedEntityIds = (await GetDeletedEntitiesFromMph(date)).ToList();
			if (deletedEntityIds.Any())
			{
				MarkDeletedEntities(deletedEntityIds);
			}

			await AfterProcessImport().ConfigureAwait(false);

			return SynchronizationResult;
		}

		protected virtual void BeforeProcessImport(IProgress<string> progressMessage)
		{
			progressMessage.Report(ProgressMessage);
		}

		protected virtual Task AfterProcessImport()
		{
			SaveSynchronizationHistory();
			return Task.CompletedTask;
		}


		async Task<IEnumerable<TEntityDto>> CreateImportedEntitiesDto(DateTimeOffset? date, int take, int skip)
		{
			return await GetEntitiesFromMph(date, take, skip);
		}
	}
}
