/*
 * Generic document service for one document and item type. It inserts documents with a number from
 * the active numerical series, updates and deletes them, runs filtered queries, and checks whether
 * stock availability stays non-negative after a document is created or deleted. Repositories are
 * resolved from the container on first use and cached per instance. Insert and numbered delete run
 * their steps inside one DoInTransaction call. Their results carry either the document with stock
 * quantities or an error message, and exceptions are not rethrown. The async variants wrap the
 * synchronous methods in Task.Run.
 */
using Prism.Unity;
using ralsaLio.Database;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.Documents;
using ralsaLio.Models.SimpleDocuments;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using System.Threading;
using ralsaLio.Constants;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services.Documents
{
	[IocRegisterIncludingInterfacesAsMultiInstance]
	public abstract class DocumentServiceBase<TDocument, TDocumentItem> : ServiceBase<TDocument, ICompanyDatabase>, IDocumentService<TDocument, TDocumentItem>
		where TDocument : DocumentBase<TDocumentItem>, new()
		where TDocumentItem : DocumentItemBase, new()
	{
		private IDocumentRepository<TDocument, TDocumentItem> documentRepository;
		private DelayedDocumentRepository delayedDocumentRepository;
		private StockItemRepository stockItemRepository;

		protected IDocumentRepository<TDocument, TDocumentItem> DocumentRepository
		{
			// Resolved on first access and kept for the life of this instance; the two properties
			// below follow the same pattern.
			get { return this.documentRepository ?? (this.documentRepository = ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>()); }
		}

		protected DelayedDocumentRepository DelayedDocumentRepository
		{
			get { return this.delayedDocumentRepository ?? (this.delayedDocumentRepository = ContainerProvider.Resolve<DelayedDocumentRepository>()); }
		}

		protected StockItemRepository StockItemRepository
		{
			get { return this.stockItemRepository ?? (this.stockItemRepository = ContainerProvider.Resolve<StockItemRepository>()); }
		}

		public InsertDocumentResult<TDocument, TDocumentItem> InsertDocument<TNumericalSeries>(TDocument document)
			where TNumericalSeries : EntityBase, IPhSync, INumericalSeries, new()
		{
			InsertDocumentResult<TDocument, TDocumentItem> result = new InsertDocumentResult<TDocument, TDocumentItem>();
			try
			{
				// Set before the series lookup because the active series is chosen by this date,
				// and the no-series error message is built from it too.
				document.Date = DateTimeOffset.Now;
				// Declared outside the lambda so that values assigned inside the transaction can
				// build the result afterwards.
				Dictionary<Guid, decimal> newStockItemQuantities = null;
				TDocument insertedDocument = null;

				this.DoInTransaction(() =>
				{
					// Resolved per call because the series entity type is a type parameter of this
					// method, not of the class.
					var numericalSerieRepository = ContainerProvider.Resolve<INumericalSeriesRepository<TNumericalSeries>>();
					var numericalSerie = numericalSerieRepository.GetActiveNumericalSerie(document.Date.DateTime, document.DocumentType);

					// Without an active series no number can be assigned, so the insert stops here
					// and the outer catch turns the message into ErrorMessage.
					if (numericalSerie == null) throw new Exception(numericalSerieRepository.GetNoActiveNumSeriesError(document.Date));
					// Stock quantities are reduced and saved before the document is inserted,
					// inside the same transaction call.
					newStockItemQuantities = this.GetNewStockItemQuantity(document);
					UniqueDocumentNumberException uniqueDocumentNumberException;

					// Slucka je tu preto, ze ak pri inserte dokumentu vznikne constrarint violation (teda unique document number je viac krat v db),
					// zoberie sa dalsie cislo dokladu a skusa sa insert znova. Pokracuje sa dovtedy, kym nebude cislo dokumentu unikatne alebo nastane nejaka ina chyba.
					do
					{
						// Reset on each pass so the loop repeats only when this attempt hit a
						// duplicate number.
						uniqueDocumentNumberException = null;
						document.DocumentNumber = numericalSerie.GetNextDocumentNumber();
						// The counter is advanced and saved before each attempt, so a colliding
						// number is skipped rather than tried again; e.g. if the series yields 15
						// and 15 already exists, the next pass takes 16.
						numericalSerie.IncreaseNextNumber();
						numericalSerieRepository.Update(numericalSerie);
						try
						{
							insertedDocument = this.DocumentRepository.InsertDocumentWithRelatedEntities(document);
						}
						catch (UniqueDocumentNumberException uqEx)
						{
							uniqueDocumentNumberException = uqEx;
						}

					} while (uniqueDocumentNumberException != null);
				});

				// Reached only when the transaction lambda finished without throwing.
				result = new InsertDocumentResult<TDocument, TDocumentItem>(insertedDocument, newStockItemQuantities);
			}
			catch (AgendaRecordCountLimitExceededException)
			{
			}
			catch (Exception e)
			{
				// Any other failure is logged and its message returned in the result. An
				// AgendaRecordCountLimitExceededException is caught above without logging or
				// setting a message, so the caller gets the default result.
				ExceptionService.LogException(e);
				result.ErrorMessage = e.Message;
			}

			return result;
		}

		public async Task<InsertDocumentResult<TDocument, TDocumentItem>> InsertDocumentAsync<TNumericalSeries>(TDocument document)
			where TNumericalSeries : EntityBase, IPhSync, INumericalSeries, new()
		{
			return await Task.Run(() => this.InsertDocument<TNumericalSeries>(document));
		}

		public async Task<SaveDocumentResult<TDocument, TDocumentItem>> UpdateDocumentAsync(TDocument document)
		{
			// Runs on the thread pool; failures are logged and reported through ErrorMessage
			// instead of faulting the task.
			return await Task.Run(() =>
			{
				SaveDocumentResult<TDocument, TDocumentItem> result = new SaveDocumentResult<TDocument, TDocumentItem>();
				try
				{
					result = new SaveDocumentResult<TDocument, TDocumentItem>(this.DocumentRepository.UpdateDocumentWithRelatedEntities(document, true));
				}
				catch (Exception e)
				{
					ExceptionService.LogException(e);
					result.ErrorMessage = e.Message;
				}

				return result;
			});
		}

		public Dictionary<Guid, decimal> GetNewStockItemQuantity(TDocument document)
		{
			// Sums quantities per stock item, skipping lines without a template id and service
			// lines; e.g. two lines of item A with quantities 2 and 3 give A → 5.
			Dictionary<Guid, decimal> itemQuantityById = document.Items.Where(i => i.ItemTemplateId.HasValue && i.ItemTemplateType != (int)StockItemType.Service)
				.GroupBy(i => i.ItemTemplateId.Value).ToDictionary(i => i.Key, i => i.Sum(j => j.Quantity));

			// Ids with no matching stock item are simply absent from the returned map.
			List<StockItem> stockItems = this.StockItemRepository.GetStockItems(itemQuantityById.Keys).ToList();
			Dictionary<Guid, decimal> stockItems2 = new Dictionary<Guid, decimal>();
			foreach (var stockItem in stockItems)
			{
				// Subtracts this document's total: a stock of 10 and a total of 5 leave 5. That
				// value is stored on the entity and also reported in the returned map.
				stockItem.Quantity -= itemQuantityById[stockItem.Id];
				stockItems2.Add(stockItem.Id, stockItem.Quantity);
			}

			// Writes the reduced quantities to the database; InsertDocument calls this inside its
			// transaction.
			this.StockItemRepository.UpdateAll(stockItems);

			return stockItems2;
		}

		public Dictionary<Guid, decimal> GetOldStockItemQuantity(TDocument document)
		{
			// Collects the distinct stock item ids with the same line filter as
			// GetNewStockItemQuantity, but changes no quantity.
			HashSet<Guid> stockItem_ids = document.Items.Where(i => i.ItemTemplateId.HasValue && i.ItemTemplateType != (int)StockItemType.Service)
				.GroupBy(i => i.ItemTemplateId.Value).Select(group => group.Key).ToHashSet();

			// Returns the currently stored quantities; ids with no stock item are absent from the
			// map.
			return this.StockItemRepository.GetStockItems(stockItem_ids).ToList().ToDictionary(stockItem => stockItem.Id, stockItem => stockItem.Quantity);
		}

		public void DeleteDocument(Guid documentGuid)
		{
			// Removes only the document; the numerical series and stock quantities are left as
			// they are, unlike DeleteDocumentAndDecreaseNumericalSeries.
			this.DocumentRepository.Delete(documentGuid);
		}

		public DeleteDocumentResult<TDocument, TDocumentItem> DeleteDocumentAndDecreaseNumericalSeries<TNumericalSeries>(TDocument document)
			where TNumericalSeries : EntityBase, IPhSync, INumericalSeries, new()
		{
			DeleteDocumentResult<TDocument, TDocumentItem> result = new DeleteDocumentResult<TDocument, TDocumentItem>();
			try
			{
				this.DoInTransaction(() =>
				{
					this.DocumentRepository.Delete(document.Id);

					var numericalSerieRepository = ContainerProvider.Resolve<INumericalSeriesRepository<TNumericalSeries>>();
					var numericalSerie = numericalSerieRepository.GetActiveNumericalSerie(document.Date.DateTime, document.DocumentType);

					// When no series is active for the document's date and type, the delete still
					// proceeds and no counter changes.
					if (numericalSerie != null)
					{
						// Lowers the series' next number by one through DecreaseNextNumber; e.g. a
						// next number of 16 becomes 15. This step does not look at the number the
						// document held.
						numericalSerie.DecreaseNextNumber();
						numericalSerieRepository.Update(numericalSerie);
					}

					// Stock is not changed in this method, so these are the quantities currently
					// stored for the document's items.
					Dictionary<Guid, decimal> newStockItemQuantities = this.GetOldStockItemQuantity(document);
					// The returned document keeps its items but no longer carries a number.
					document.DocumentNumber = null;

					// Assigned inside the lambda, so if any earlier step throws, result stays the
					// empty instance and receives the error message.
					result = new DeleteDocumentResult<TDocument, TDocumentItem>(document, newStockItemQuantities);
				});
			}
			catch (Exception e)
			{
				ExceptionService.LogException(e);
				result.ErrorMessage = e.Message;
			}

			return result;
		}

		public Task<DeleteDocumentResult<TDocument, TDocumentItem>> DeleteDocumentAndDecreaseNumericalSeriesAsync<TNumericalSeries>(TDocument document)
			where TNumericalSeries : EntityBase, IPhSync, INumericalSeries, new()
		{
			return Task.Run(() => this.DeleteDocumentAndDecreaseNumericalSeries<TNumericalSeries>(document));
		}

		public Task<List<DocumentPhSyncStatusHolder>> GetDocumentPhSyncStatusesByDocumentFilter(DocumentFilterBase documentFilter)
		{
			// Runs through the base ExecuteAsync with no cancellation; the two queries below do
			// the same.
			return ExecuteAsync(() => this.DocumentRepository.GetDocumentPhSyncStatusesByDocumentFilter(documentFilter), CancellationToken.None);
		}

		public Task<List<TDocument>> GetFilteredDocuments(DocumentFilterBase documentFilter, string additionalWhereCondition = null)
		{
			return ExecuteAsync(() => this.DocumentRepository.GetFilteredDocuments(documentFilter, additionalWhereCondition), CancellationToken.None);
		}

		public Task<List<TDocument>> GetFilteredDocumentsWithRelatedEntities(DocumentFilterBase documentFilter, string additionalWhereCondition = null)
		{
			return ExecuteAsync(() => this.DocumentRepository.GetFilteredDocumentsWithRelatedEntities(documentFilter, additionalWhereCondition), CancellationToken.None);
		}

		public async Task DeleteDocumentsAsync(List<Guid> documentIds)
		{
			await Task.Run(() => { this.DocumentRepository.DeleteDocuments(documentIds); });
		}

		public async Task<int> DeleteSynchronizedDocumentsAsync(int olderThanDays)
		{
			return await Task.Run(() => this.DocumentRepository.DeleteSynchronized(olderThanDays));
		}

		public async Task<List<Guid>> GetDocumentsSynchronizedWithWarningAsync(int olderThanDays)
		{
			return await Task.Run(() => this.DocumentRepository.GetDocumentSynchronizedWithWarningIds(olderThanDays));
		}

		public Task<bool> CanCreateDocumentAsync(IEnumerable<ITemplatedItem> documentItems)
		{
			return Task.Run(() =>
			{
				// Create check: the items' quantities count as a positive change, and none are
				// ignored.
				return this.WillBeAvailableQuantityValidAfterDocumentCreateOrDelete(documentItems, false, false);
			});
		}

		public bool CanDeleteDocumentFromAppProperties(TDocument document)
		{
			// Passes true, so the document's own item quantities are left out of the check.
			return this.CanDeleteDocument(document, true);
		}

		public bool CanDeleteDocumentFromHistory(Guid documentGuid)
		{
			// Loads the stored document and includes its item quantities, counted as a delete.
			return this.CanDeleteDocument(this.DocumentRepository.Get(documentGuid), false);
		}

		// prisiel do uvahy aj kvantita dokladu, ktora sa ma este vyvarat, preto ignoreDocumentItemsQuatity - true pri appPropoerties, lebo tam sa to uz zohladnilo pri prednavrhu
		// ignoreDocumentItemsQuatity - false pri UI Kase, pri mazani dokladu z DB
		private bool CanDeleteDocument(TDocument document, bool ignoreDocumentItemsQuatity)
		{
			return this.CanDeleteDocument(document.Items, ignoreDocumentItemsQuatity);
		}

		protected bool CanDeleteDocument(IEnumerable<ITemplatedItem> documentItems, bool ignoreDocumentItemsQuatity)
		{
			return this.WillBeAvailableQuantityValidAfterDocumentCreateOrDelete(documentItems, ignoreDocumentItemsQuatity, true);
		}

		protected bool WillBeAvailableQuantityValidAfterDocumentCreateOrDelete(IEnumerable<ITemplatedItem> documentItems, bool ignoreDocumentItemsQuatity,
			bool deleteOperation)
		{
			// Only stock-tracked lines are checked. Lines without a template id, and services,
			// price levels, complets and cards, are skipped. Lines of the same item are grouped so
			// their quantities are summed.
			IEnumerable<IGrouping<Guid, ITemplatedItem>> groupedDocumentItems = documentItems.Where(i => i.ItemTemplateId.HasValue
				&& i.ItemTemplateType.NotIn((int)StockItemType.Service, (int)StockItemType.PriceLevel,
					(int)StockItemType.Complet, (int)StockItemType.Card)).GroupBy(i => i.ItemTemplateId.Value);

			foreach (IGrouping<Guid, ITemplatedItem> group in groupedDocumentItems)
			{
				// Deleted records are excluded; a missing stock item is skipped and never fails
				// the check.
				StockItem stockItem = this.StockItemRepository.Get(group.Key, DeletedRecord.Without);

				if (stockItem == null)
				{
					continue;
				}

				// Skipped when nothing is serviced or reserved and the item's warehouse division
				// allows negative quantity, so no availability limit applies to it.
				if (stockItem.ServicedQuantity <= 0 && stockItem.PhReservedQuantity <= 0 && ContainerProvider.Resolve<WarehouseDivisionRepository>().IsNegativeQuantityAllowedInWarehouseDivision(stockItem.WarehouseDivisionId))
				{
					continue;
				}

				// E.g. lines of 2 and 3 give 5 for a create and -5 for a delete; with
				// ignoreDocumentItemsQuatity true the value stays 0 either way.
				decimal quantityChange = 0;
				if (!ignoreDocumentItemsQuatity)
				{
					quantityChange = group.ToList().Sum(i => i.Quantity);
				}
				if (deleteOperation)
				{
					quantityChange = quantityChange * -1;
				}

				// Quantities held in delayed documents for this item also enter the availability
				// calculation.
				decimal delayedDocumentQuantity = this.DelayedDocumentRepository.GetDelayedDocumentItemsQuantity(stockItem.Id);

				// The first item whose computed availability is below zero makes the whole check
				// fail at once.
				if (StockItemsQuantityHelper.GetAvailableQuantity(stockItem, delayedDocumentQuantity, quantityChange) < 0)
				{
					return false;
				}
			}

			// An empty item list, or one whose lines are all skipped, also passes.
			return true;
		}
	}
}
