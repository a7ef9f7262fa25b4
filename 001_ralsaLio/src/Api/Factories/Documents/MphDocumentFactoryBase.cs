/*
 * Maps stored document entities and their items to transfer DTOs and back, with derived factories
 * extending each step through the virtual methods. Outgoing, numeric centre and operation ids are
 * turned into Guids by repository lookups. Incoming, the Guids are turned back into those ids
 * through lists that are loaded once per instance and then cached. Converting a DTO back needs the
 * stored document: the date and the synchronisation date, note and status are merged from it, and
 * unless comparison is skipped, items are paired by position with the original's items. Old and
 * new objects are then compared by reflection, and the first mismatch found is logged rather than
 * passed to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ralsaLio.Api.Models.Documents;
using Velsara.Common.Extensions;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;
using Velsara.Eet.Models.Interfaces;

namespace ralsaLio.Api.Factories.Documents
{
    /// <summary>
    /// Each closed type pairs a document entity, its item entity and their DTOs; all four need
    /// parameterless constructors because every conversion builds fresh objects with new().
    /// </summary>
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class MphDocumentFactoryBase<TDocument, TDocumentItem, TDocumentDto, TDocumentItemDto> 
        : IMphDocumentFactory<TDocument, TDocumentItem, TDocumentDto, TDocumentItemDto> 
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
        where TDocumentDto : DocumentDtoBase<TDocumentItemDto>, new()
        where TDocumentItemDto : DocumentItemDtoBase, new()
    {
        #region Properties

        /// <summary>
        /// Backing fields for the lazy lists below: null until first read, then kept for the life
        /// of this factory instance, so the same instance does not see later database changes.
        /// </summary>
        private List<PaymentMethod> paymentMethods;
        private List<CostCenter> costCenters;
        private List<Operation> operations;

        /// <summary>
        /// Loaded on first access with deleted records included, so a Guid pointing at a deleted
        /// payment method still finds its record.
        /// </summary>
        protected List<PaymentMethod> PaymentMethods =>
            paymentMethods ?? (paymentMethods = ContainerProvider.Resolve<PaymentMethodService>().GetAll(DeletedRecord.With, false).ToList());

        /// <summary>
        /// Cost centres, deleted ones included; GetCentrePhId searches this list instead of
        /// querying once per call.
        /// </summary>
        protected List<CostCenter> CostCenters => 
            costCenters ?? (costCenters = ContainerProvider.Resolve<CostCenterRepository>().GetQuery(DeletedRecord.With).ToList());

        /// <summary>
        /// Operations, deleted ones included, cached the same way for GetOperationPhId.
        /// </summary>
        protected List<Operation> Operations => 
            operations ?? (operations = ContainerProvider.Resolve<OperationRepository>().GetQuery(DeletedRecord.With).ToList());

        #endregion

        #region IMphDocumentFactory<TDocument,TDcoumentItem> Members

        /// <summary>
        /// Items are converted one by one through the virtual ConvertDocumentItemToDto, so a
        /// derived factory's override applies to every item.
        /// </summary>
        public virtual TDocumentDto ConvertDocumentToDto(TDocument document)
        {
            // DateAccounting reuses the document date, and Date.DateTime drops the offset. A null
            // ServerModifiedDate is sent as the current time. Centre and Operation hold numeric
            // ids that are each turned into a Guid by a repository query; an id with no matching
            // record gives a null Guid.
            var documentDto = new TDocumentDto
            {
                Guid = document.Id,
                ServerModifiedDate = document.ServerModifiedDate ?? DateTimeOffset.Now,
                DocumentNumber = document.DocumentNumber,
                Date = document.Date.DateTime,
                VatCalculationMethod = document.VatCalculationMethod,
                DateAccounting = document.Date.DateTime,
                Text = document.Text,
                BusinessPartnerGuid = document.BusinessPartnerId,
                CompanyName = document.CompanyName,
                Division = document.Division,
                Name = document.Name,
                Street = document.Street,
                ZIP = document.Zip,
                City = document.City,
                Country = document.Country,
                IC = document.IdentificationNumber,
                DIC = document.TaxIdentificationNumber,
                Email = document.Email,
                Phone = document.Phone,
                MobilePhone = document.MobilePhone,
                Fax = document.Fax,
                RoundingAmount = document.RoundingAmount,
                RoundingDocument = document.RoundingDocument,
                RoundingVat = document.RoundingVat,
                CalculateVat = document.CalculateVat,
                Price = document.Price,
                PriceHigh = document.PriceHigh,
                PriceHighVAT = document.PriceHighVat,
                PriceLow = document.PriceLow,
                PriceLowVAT = document.PriceLowVat,
                PriceThird = document.PriceThird,
                PriceThirdVAT = document.PriceThirdVat,
                TotalPriceWithVAT = document.TotalPrice,
                Note = document.Note,
                InternalNote = document.InternalNote,                
                IsDeleted = document.IsDeleted,
                CentreGuid = GetCentreGuid(document.Centre),
                ActivityGuid = GetOperationGuid(document.Operation),
            };
            foreach (var item in document.Items)
            {
                documentDto.Items.Add(ConvertDocumentItemToDto(item));
            }
            return documentDto;
        }

        /// <summary>
        /// Centre and Operation go through the same id-to-Guid lookup as the header, one repository
        /// query per non-null id.
        /// </summary>
        protected virtual TDocumentItemDto ConvertDocumentItemToDto(TDocumentItem documentItem)
        {
            var documentItemDto = new TDocumentItemDto
            {
                Guid = documentItem.Id,
                MasterGuid = documentItem.MasterId,
                ItemTemplateGuid = documentItem.ItemTemplateId,
                ItemTemplateType = documentItem.ItemTemplateType,
                Code = documentItem.Code,
                Text = documentItem.Text,
                Quantity = documentItem.Quantity,
                Unit = documentItem.UnitOfMeasurement,
                DiscountPercentage = documentItem.DiscountPercentage,
                RateVAT = documentItem.VatRate,
                PayVAT = documentItem.IsVatIncluded,
                UnitPrice = documentItem.UnitPrice,
                Price = documentItem.Price,
                PriceVAT = documentItem.Vat,
                ParentItemGuid = documentItem.ParentItemId,
                RelationType = documentItem.RelationType,
                CentreGuid = GetCentreGuid(documentItem.Centre),
                ActivityGuid = GetOperationGuid(documentItem.Operation),
                Note = documentItem.AdditionalText,
            };
            return documentItemDto;
        }

        /// <summary>
        /// Builds a new document rather than editing the original. Most fields come straight from
        /// the DTO, but the date and the synchronisation fields are merged with originalDocument,
        /// so it must not be null. Items are not filled here; ConvertDtoToDocument adds them.
        /// </summary>
        protected virtual TDocument CreateDocumentFromDto(TDocument originalDocument, TDocumentDto dto)
        {
            // Null PriceThird and PriceThirdVAT become 0. IsReadOnly depends only on the DTO's own
            // PhSyncDate, not on the merged value, so a DTO without one yields an editable
            // document even when the original has a sync date. Centre and Operation Guids that
            // match nothing in the cached lists become null.
            var document = new TDocument
            {
                Id = dto.Guid,
                DocumentNumber = dto.DocumentNumber,
                ServerModifiedDate = dto.ServerModifiedDate,
                Date = GetDate(originalDocument, dto),
                VatCalculationMethod = dto.VatCalculationMethod,
                Text = dto.Text,
                BusinessPartnerId = dto.BusinessPartnerGuid,
                CompanyName = dto.CompanyName, 
                Division = dto.Division,
                Name = dto.Name, 
                Street = dto.Street, 
                Zip = dto.ZIP, 
                City = dto.City, 
                Country = dto.Country, 
                IdentificationNumber = dto.IC, 
                TaxIdentificationNumber = dto.DIC, 
                Email = dto.Email, 
                Phone = dto.Phone, 
                MobilePhone = dto.MobilePhone, 
                Fax = dto.Fax,
                RoundingAmount = dto.RoundingAmount,
                RoundingDocument = dto.RoundingDocument,
                RoundingVat = dto.RoundingVat,
                CalculateVat = dto.CalculateVat,
                Price = dto.Price,
                PriceHigh = dto.PriceHigh,
                PriceHighVat = dto.PriceHighVAT,
                PriceLow = dto.PriceLow,
                PriceLowVat = dto.PriceLowVAT,
                PriceThird = dto.PriceThird ?? 0,
                PriceThirdVat = dto.PriceThirdVAT ?? 0,
                TotalPrice = dto.TotalPriceWithVAT,
                Note = dto.Note,
                InternalNote = dto.InternalNote,
                PhSyncDate = GetPhSyncDate(originalDocument, dto),
                PhSyncNote = GetPhSyncNote(originalDocument, dto),
                PhSyncStatus = GetPhSyncStatus(originalDocument),
                IsReadOnly = dto.PhSyncDate != null,
                IsDeleted = dto.IsDeleted,
                Centre = GetCentrePhId(dto.CentreGuid),
                Operation = GetOperationPhId(dto.ActivityGuid),
                CreatedBy = dto.CreatedBy,
            };

            return document; 
        }

        /// <summary>
        /// This overload always compares with the original, so it needs originalDocument and a DTO
        /// with at least as many items as the original.
        /// </summary>
        public TDocument ConvertDtoToDocument(TDocument originalDocument, TDocumentDto dto)
        {
            return ConvertDtoToDocument(originalDocument, dto, false);
        }

        /// <summary>
        /// With skipComparisonWithOriginal, every DTO item is converted without an original item,
        /// so ItemTemplateType and IsStockItem come out null. Otherwise items are paired by index:
        /// for an original with 3 items, dto.Items[0..2] are converted and any further DTO items
        /// are not converted, so the DTO must hold at least as many items as the original.
        /// </summary>
        public TDocument ConvertDtoToDocument(TDocument originalDocument, TDocumentDto dto, bool skipComparisonWithOriginal)
        {
            var document = CreateDocumentFromDto(originalDocument, dto);
            if (skipComparisonWithOriginal)
            {
                foreach (var item in dto.Items)
                    document.Items.Add(ConvertDtoToDocumentItem(null, item));
            }
            else
            {
                for (var i = 0; i < originalDocument.Items.Count; i++)
                {
                    document.Items.Add(ConvertDtoToDocumentItem(originalDocument.Items[i], dto.Items[i]));
                }

                // Runs after the items are attached, because the item comparison indexes
                // document.Items alongside the original's.
                CheckPropertiesOnOriginalAndNewDocument(originalDocument, document);
            }

            return document;
        }


        /// <summary>
        /// Catches any exception from the comparison and only logs it, so a mismatch never stops
        /// the conversion. Because CompareWithOriginal throws on the first difference, checks after
        /// that point are not made.
        /// </summary>
        private void CheckPropertiesOnOriginalAndNewDocument(TDocument originalDocument, TDocument document)
        {
            try
            {
                HandleIgnoredProperties(originalDocument, document);
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
            }
        }
       

        /// <summary>
        /// Compares the header using the overridable ignore list, then each item pair by index
        /// while skipping IsSelected on items.
        /// </summary>
        protected virtual void HandleIgnoredProperties(TDocument originalDocument, TDocument document)
        {
            CompareWithOriginal(originalDocument, document, GetIgnoredProperties());
            var ignoredDocumentItemProperties = new List<string>
            {
                nameof(DocumentItemBase.IsSelected),
            };
            for (int i = 0; i < originalDocument.Items.Count; i++)
            {
                CompareWithOriginal(originalDocument.Items[i], document.Items[i], ignoredDocumentItemProperties);
            }
        }

        /// <summary>
        /// ServerModifiedDate is set from the DTO and PhSyncStatus may be rewritten from
        /// NotSynchronized, so both can legitimately differ. Items are compared item by item
        /// instead. The entry built from the interface's full name has the form reflection gives an
        /// explicitly implemented interface property.
        /// </summary>
        protected virtual List<string> GetIgnoredProperties()
        {
            return new List<string>
            {
                nameof(DocumentBase<TDocumentItem>.Items),
                typeof(IAlredorEetDocument).FullName + "." + nameof(IAlredorEetDocument.Items),
                nameof(DocumentBase<TDocumentItem>.ServerModifiedDate),
                nameof(DocumentBase<TDocumentItem>.PhSyncStatus),
                "RecalculateAfterPaymentTypeChange",
            };
        }

        /// <summary>
        /// ItemTemplateType and IsStockItem come from the original item rather than the DTO, so
        /// they are null when originalDocumentItem is null. Null Quantity, UnitPrice and
        /// RelationType become 0, and Centre and Operation Guids map through the cached lists as in
        /// the header.
        /// </summary>
        protected virtual TDocumentItem ConvertDtoToDocumentItem(TDocumentItem originalDocumentItem, TDocumentItemDto dto)
        {
            var documentItem = new TDocumentItem
            {
                Id = dto.Guid,
                MasterId = dto.MasterGuid,
                ItemTemplateId = dto.ItemTemplateGuid,
                ItemTemplateType = originalDocumentItem?.ItemTemplateType,
                Code = dto.Code,
                Text = dto.Text,
                Quantity = dto.Quantity ?? 0,
                UnitOfMeasurement = dto.Unit,
                DiscountPercentage = dto.DiscountPercentage,
                VatRate = dto.RateVAT,
                IsVatIncluded = dto.PayVAT,
                UnitPrice = dto.UnitPrice ?? 0,
                Price = dto.Price,
                Vat = dto.PriceVAT,
                IsStockItem = originalDocumentItem?.IsStockItem,
                ParentItemId = dto.ParentItemGuid,
                RelationType = dto.RelationType ?? 0,
                Centre = GetCentrePhId(dto.CentreGuid),
                Operation = GetOperationPhId(dto.ActivityGuid),
                AdditionalText = dto.Note,
            };

            return documentItem;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Throws on the first property whose values differ, reporting its name and both values.
        /// Only properties declared on the runtime type of originalObject are read, not inherited
        /// ones, and newObject must have the same properties. Nothing is compared when either
        /// object is null.
        /// </summary>
        protected void CompareWithOriginal(object originalObject, object newObject, IEnumerable<string> ignoredProperties)
        {
            if (originalObject == null || newObject == null)
                return;

            var propertyInfos = originalObject.GetType().GetTypeInfo().DeclaredProperties;
            foreach (var propertyInfo in propertyInfos)
            {
                if (propertyInfo.Name.In(ignoredProperties))
                    continue;
                
                var originalValue = propertyInfo.GetValue(originalObject, null);
                var newValue = propertyInfo.GetValue(newObject, null);

                // GetValue boxes value types, so two equal ints are different references; the
                // reference test only passes for the same instance or both null, and Equals
                // decides the rest. Null original with a non-null new value throws, and so does a
                // non-null original with a null new value, through Equals.
                if (originalValue != newValue && (originalValue == null || !originalValue.Equals(newValue)))
                    throw new Exception(string.Format(ApiStrings.DifferentValue, propertyInfo.Name, originalValue, newValue));
            }
        }

        protected Guid? GetCentreGuid(int? centreId)
        {
            return GetGuid<CostCenter, CostCenterRepository>(centreId);
        }

        protected Guid? GetOperationGuid(int? operationId)
        {
            return GetGuid<Operation, OperationRepository>(operationId);
        }

        /// <summary>
        /// Queries by numeric id, deleted records included, on every call with no caching. A null
        /// id, a null repository or an unknown id all give null.
        /// </summary>
        protected Guid? GetGuid<TEntity, TRepository>(int? phId)
            where TEntity : EntityBase
            where TRepository : IPhSyncRepository<TEntity>
        {
            if (phId != null)
            {
                var option = ContainerProvider.Resolve<TRepository>()?.GetByPhId(phId.Value, DeletedRecord.With);
                if (option != null)
                {
                    return option.Id;
                }
            }
            return null;
        }

        private int? GetCentrePhId(Guid? centreGuid)
        {
            return GetPhId<CostCenter, CostCenterRepository>(null, centreGuid, CostCenters);
        }

        private int? GetOperationPhId(Guid? operationGuid)
        {
            return GetPhId<Operation, OperationRepository>(null, operationGuid, Operations);
        }

        /// <summary>
        /// Reverse of GetGuid: finds the entity by Guid in the given list, or in the repository
        /// when the list is null, and returns its numeric id. A null Guid or one with no match
        /// returns originalPhId, which both callers in this class pass as null.
        /// </summary>
        private int? GetPhId<TEntity,TRepository>(int? originalPhId, Guid? entityGuid, List<TEntity> entities) 
            where TEntity : EntityBase, IPhSync
            where TRepository : IPhSyncRepository<TEntity>
        {
            if (entityGuid != null)
            {
                var entity = entities == null 
                    ? ContainerProvider.Resolve<TRepository>()?.Get(entityGuid.Value, DeletedRecord.With) 
                    : entities.FirstOrDefault(i => i.Id == entityGuid.Value);
                if (entity != null)
                {
                    return entity.PhId;
                }
            }
            return originalPhId;
        }

        /// <summary>
        /// Hands the id string to the repository on each call; nothing is cached.
        /// </summary>
        protected Guid? GetBankAccountGuidByIds(string documentBankAccountPhIds)
        {
            return ContainerProvider.Resolve<BankAccountRepository>().GetBankAccountId(documentBankAccountPhIds);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// The DTO date is used only when the DTO's Guid differs from the original's Id and the DTO
        /// has a date. For example, original Id X with DTO Guid X keeps original.Date, whatever
        /// dto.Date holds. The cast to DateTimeOffset applies the local offset unless the DateTime
        /// is UTC.
        /// </summary>
        private DateTimeOffset GetDate(TDocument originalDocument, TDocumentDto dto)
        {
            return dto.Guid != originalDocument.Id && dto.Date != null
                ? (DateTimeOffset)dto.Date.Value
                : originalDocument.Date;
        }

        /// <summary>
        /// A sync date sent in the DTO wins; otherwise the original's is kept, so a DTO without one
        /// never clears it.
        /// </summary>
        private DateTimeOffset? GetPhSyncDate(TDocument originalDocument, TDocumentDto dto)
        {
            return dto.PhSyncDate != null
                ? dto.PhSyncDate
                : originalDocument.PhSyncDate;
        }

        /// <summary>
        /// NotSynchronized becomes SynchronizedAndConfirmed, and any other status of the original
        /// is kept; the DTO does not affect the result.
        /// </summary>
        private SyncStatusEnum GetPhSyncStatus(TDocument originalDocument)
        {
            return originalDocument.PhSyncStatus == SyncStatusEnum.NotSynchronized
                    ? SyncStatusEnum.SynchronizedAndConfirmed
                    : originalDocument.PhSyncStatus;
        }

        /// <summary>
        /// The DTO note is taken only when it is non-empty and the original has none; once the
        /// original has a note, it is kept.
        /// </summary>
        private string GetPhSyncNote(TDocument originalDocument, TDocumentDto dto)
        {
            return !string.IsNullOrEmpty(dto.PhSyncNote) && string.IsNullOrEmpty(originalDocument.PhSyncNote)
                ? dto.PhSyncNote
                : originalDocument.PhSyncNote;
        }

        #endregion
    }
}
