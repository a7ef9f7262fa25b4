/*
 * Imports registration numbers from paged XML exports into the company database.
 * BeforeProcessImport must run before any element is parsed, because ParseEntityProperties
 * resolves each number's stock item through the StockItemIds list it loads. Each element becomes a
 * RegistrationNumber that SaveEntity inserts or updates through the repository. If the connected
 * version is older than RequiredPohodaVersion, the import stops with an exception instead of
 * adding a warning to the result.
 */
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Linq;
using ralsaLio.Resources;

namespace ralsaLio.Xml
{
    public class RegistrationNumberImportManager : ImportManagerBase<RegistrationNumber>
    {
        protected override XName ResponsePackSubRootElementName
        {
            get
            {
                return LstXmlNames.LstRegistrationNumber;
            }
        }

        protected override string PhExportAgendaName
        {
            get
            {
                return "SKzVC";
            }
        }

        protected override AgendaType AgendaType
        {
            get
            {
                return AgendaType.RegistrationNumber;
            }
        }

        protected override bool IsPagedXml
        {
            get
            {
                return true;
            }
        }

        protected override string ProgressMessage
        {
            get
            {
                return Strings.SynchronizationOfRegistrationNumbers;
            }
        }

        protected override int? RequiredPohodaVersion
        {
            get
            {
                // The minimum version for this agenda; when the connected version is older,
                // ResolveOlderThanRequiredPohodaVersion below ends the import.
                return 12700;
            }
        }

        /// <summary>
        /// Holds the Id/PhId pairs of every stored stock item, loaded once per import; it is null
        /// until BeforeProcessImport has run.
        /// </summary>
        private List<IdPhIdHolder> StockItemIds { get; set; }

        public RegistrationNumberImportManager()
           : base(ContainerProvider.Resolve<RegistrationNumberRepository>())
        {
        }

        protected override void BeforeProcessImport(IProgress<string> progressMessage)
        {
            base.BeforeProcessImport(progressMessage);
            // Loads all pairs up front so that each parsed element is matched in memory with a
            // single list lookup.
            StockItemIds = ContainerProvider.Resolve<StockItemRepository>().GetIdPhIdHoldersOfAllEntities();
        }

        protected override Task<RegistrationNumber> SaveEntity(ImportEntity<RegistrationNumber> importedEntity)
        {
            return Task.FromResult(Repository.InsertOrUpdate(importedEntity));
        }

        protected override void ParseEntityProperties(XElement element, ImportEntity<RegistrationNumber> importedEntity)
        {
            var registrationNumber = importedEntity.Entity;
            // Every parse assigns a new Id to the entity.
            registrationNumber.Id = Guid.NewGuid();
            var rgnHeader = element.Element(RegistrationNumberXmlName.RgnRegistrationNumberHeader);
            // Chained Element calls throw NullReferenceException if the header, stock item or type
            // element is missing.
            var typStockItem = rgnHeader.Element(RegistrationNumberXmlName.RgnStockItem).Element(TypeXmlName.TypStockItem);
            var stockItemIdElement = typStockItem.Element(TypeXmlName.TypId);
            // The (int) cast throws if the id element is missing or not an integer. When no stored
            // stock item has that PhId, StockItemId is left as it was.
            var stockItemId = StockItemIds.FirstOrDefault(i => i.PhId == (int)stockItemIdElement)?.Id;
            if (stockItemId != null)
            {
                registrationNumber.StockItemId = (Guid)stockItemId;
            }
            // These non-nullable casts require each element to be present and well formed; a
            // missing count, service or reclamation element throws.
            registrationNumber.PhId = (int)rgnHeader.Element(RegistrationNumberXmlName.RgnId);
            registrationNumber.Name = (string)rgnHeader.Element(RegistrationNumberXmlName.RgnRegNumber);
            registrationNumber.Quantity = (decimal)rgnHeader.Element(RegistrationNumberXmlName.RgnCount);
            registrationNumber.ServicedQuantity = (decimal)rgnHeader.Element(RegistrationNumberXmlName.RgnService);
            registrationNumber.ReclamationQuantity = (decimal)rgnHeader.Element(RegistrationNumberXmlName.RgnReclamation);
            // The expiration date is optional; when it is absent the property keeps its default.
            var expirationDate = rgnHeader.Element(RegistrationNumberXmlName.RgnExpirationDate);
            if (expirationDate != null)
            {
                registrationNumber.ExpirationDate = (DateTime)expirationDate;
            }
        }

        protected override int ParsePhIdFromElement(XElement element)
        {
            var rgnHeader = element.Element(RegistrationNumberXmlName.RgnRegistrationNumberHeader);
            // A missing header yields PhId 0 rather than an exception.
            if (rgnHeader == null)
            {
                return 0;
            }

            return (int)rgnHeader.Element(RegistrationNumberXmlName.RgnId);
        }

        protected override void AddSyncWithOlderPohodaMessageToResult()
        {
            // intentionally left blank - raise pohoda version exception instead of adding this message
        }

        protected override void ResolveOlderThanRequiredPohodaVersion()
        {
            // The base handling runs first; the throw then stops the whole import.
            base.ResolveOlderThanRequiredPohodaVersion();
            throw new OldPohodaSynchronizationException();
        }
    }
}
