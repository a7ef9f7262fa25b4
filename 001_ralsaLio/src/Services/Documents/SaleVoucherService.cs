/*
 * Sale voucher service that adds two operations to the shared document service. The first is a
 * stock check for deleting a delayed document. The second moves the in-progress document kept in
 * application properties into a new delayed document. The move reads the business partner, items,
 * item counter, selling price, account and internal note from application properties and saves
 * them as one delayed document. It clears those properties in a finally block, so they are cleared
 * even when nothing was saved or saving failed.
 */
using ralsaLio.AppProperties;
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ralsaLio.Services.Documents
{
	public class SaleVoucherService : DocumentServiceBase<Document, DocumentItem>
	{
		public bool CanDeleteDocumentFromDelayedDocuments(Guid documentGuid)
		{
			// Items come from the delayed-document store, and their quantities are included in the
			// check as a delete.
			List<DelayedDocumentItem> documentItems = this.DelayedDocumentRepository.GetItems(documentGuid);

			return this.CanDeleteDocument(documentItems, false);
		}

		public async Task MoveDocumentFromAppPropertyToDelayedDocument()
		{
			try
			{
				BusinessPartner businessPartner = ApplicationProperty.GetObjectPropertyValue<BusinessPartner>("BusinessPartner");
				ObservableCollection<DocumentItem> documentItems = ApplicationProperty.GetObjectPropertyValue<ObservableCollection<DocumentItem>>("DocumentItems");

				// Falls back to 1 when the property holds no value.
				int itemCounter = ApplicationProperty.GetPropertyValue<int>("ItemCounter") ?? 1;

				// Nothing is saved unless there is a partner or at least one item; the finally
				// block still clears the properties.
				if (businessPartner != null || (documentItems != null && documentItems.Any()))
				{
					Document document = new Document();

					if (businessPartner != null)
					{
						document.SetBusinessPartner(businessPartner);
					}

					if (documentItems != null && documentItems.Any())
					{
						document.Items.AddRange(documentItems);
					}

					DelayedDocument delayedDocument = new DelayedDocument(document, itemCounter);

					var selectedSellingPriceId = ApplicationProperty.GetPropertyValue<Guid>("SelectedSellingPriceId");
					// Set only when the property holds a value; otherwise the delayed document
					// keeps whatever selling price its constructor gave it.
					if (selectedSellingPriceId != null)
					{
						delayedDocument.SellingPriceId = selectedSellingPriceId.Value;
					}

					string selectedDelayedDocumentAccount = ApplicationProperty.GetStringPropertyValue("DelayedDocumentAccount");
					string delayedDocumentInternalNote = ApplicationProperty.GetStringPropertyValue("DocumentInternalNote");
					delayedDocument.Account = selectedDelayedDocumentAccount;
					delayedDocument.InternalNote = delayedDocumentInternalNote;

					this.DelayedDocumentRepository.InsertDocumentWithItemsAndPayments(delayedDocument);
				}
				else
				{
					return;
				}
			}
			finally
			{
				// Runs on every exit, including the early return and any exception from the
				// insert, so the stored draft is discarded in each case.
				await ContainerProvider.Resolve<IDocumentAppPropertiesService>().ClearAppPropertiesAsync();
			}
		}
	}
}
