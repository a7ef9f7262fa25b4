/*
 * Imports selling price list entries from a single, non-paged XML. Each element is mapped to a
 * SellingPrice, with text codes turned into enum or integer values, and inserted or updated
 * through the repository. After the import, the stored SelectedSellingPriceId application property
 * is cleared when that price is no longer among the prices returned by GetValidAndInCzCurrency.
 */
using Velsara.Common.Extensions;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ralsaLio.Xml
{
    public class SellingPriceImportManager : ImportManagerBase<SellingPrice>
    {
        /// <summary>
        /// Date elements hold this text when no date is set. It is compared as a string before any
        /// DateTime cast, which could not parse it.
        /// </summary>
        private const string PhDateNullValue = "-1--1--1";

        protected override AgendaType AgendaType => AgendaType.SellingPrice;

        protected override bool IsPagedXml => false;

        protected override XName ResponsePackSubRootElementName => SellingPriceXmlName.LstItemSellingPrice;

        protected override string PhExportAgendaName => "SkCeny";

        protected override string ProgressMessage => Resources.Strings.SynchronizationOfSellingPrices;

        public SellingPriceImportManager()
            : base(ContainerProvider.Resolve<SellingPriceRepository>())
        {
        }

        protected override Task<SellingPrice> SaveEntity(ImportEntity<SellingPrice> importedEntity)
        {
            return Task.FromResult(Repository.InsertOrUpdate(importedEntity));
        }

        protected override void ParseEntityProperties(XElement element, ImportEntity<SellingPrice> importedEntity)
        {
            var sellingPrice = importedEntity.Entity;
            sellingPrice.Id = Guid.NewGuid();
            // PhId is required; the cast throws if the element is missing.
            sellingPrice.PhId = (int)element.Element(SellingPriceXmlName.LstId);
            sellingPrice.Code = (string)element.Element(SellingPriceXmlName.LstCode);
            sellingPrice.Name = (string)element.Element(SellingPriceXmlName.LstName);
            sellingPrice.Type = ParseSellingPriceType((string)element.Element(SellingPriceXmlName.LstPriceType));
            sellingPrice.ValidityType = ParseSellingPriceValidityType((string)element.Element(SellingPriceXmlName.LstDiscountValidity));

            var validFrom = element.Element(SellingPriceXmlName.LstDateFrom);
            // A missing element gives a null string, which passes this check, and the nullable
            // cast then yields null.
            if ((string)validFrom != PhDateNullValue)
            {
                sellingPrice.ValidFrom = (DateTime?)validFrom;
            }

            var validTo = element.Element(SellingPriceXmlName.LstDateTill);
            if ((string)validTo != PhDateNullValue)
            {
                // ValidTo goes through GetLastTimeOfDay, while ValidFrom is stored as parsed.
                sellingPrice.ValidTo = ((DateTime?)validTo).GetLastTimeOfDay();
            }

            // Nullable casts leave these values null when their elements are absent.
            sellingPrice.Margin = (decimal?)element.Element(SellingPriceXmlName.LstMargin);
            sellingPrice.Rebate = (decimal?)element.Element(SellingPriceXmlName.LstRebate);
            sellingPrice.Discount = (decimal?)element.Element(SellingPriceXmlName.LstDiscountPercentage);
            // Only the exact text "includedVAT" yields true; any other value, or a missing
            // element, yields false.
            sellingPrice.IsVatIncluded = ParseVatCalculation((string)element.Element(SellingPriceXmlName.LstCalculation));
            var roundingElement = element.Element(SellingPriceXmlName.LstRounding);
            if (roundingElement != null)
            {
                // XElement's decimal conversion accepts only a dot separator, so "0,5" becomes
                // "0.5" and then 0.5. This also changes the source element's text.
                roundingElement.Value = roundingElement.Value.Replace(",", ".");
                sellingPrice.Rounding = (decimal)roundingElement;
            }

            // The currency code is read from the nested ids element under the currency element.
            sellingPrice.Currency = (string)element.ElementWithPath(SellingPriceXmlName.LstCurrency, CommonXmlName.TypIds);
            sellingPrice.ExchangeRate = (decimal?)element.Element(SellingPriceXmlName.LstRate);
        }

        protected override int ParsePhIdFromElement(XElement element)
        {
            return (int)element.Element(SellingPriceXmlName.LstId);
        }

        protected override void AfterImportEntities(IEnumerable<ImportEntity<SellingPrice>> importedEntities, List<Models.Helpers.IdPhIdHolder> deletedEntities)
        {
            // The base work finishes before the stored selection is checked against the updated
            // prices.
            base.AfterImportEntities(importedEntities, deletedEntities);
            RemoveSellingPriceIdFromAppProperty();
        }

        private SellingPriceType ParseSellingPriceType(string value)
        {
            switch (value)
            {
                case "basicPrice":
                    // Unrecognised or missing values fall back to BasicPrice, the same as
                    // "basicPrice"; "accessoryPrice" maps to SecondaryPrice.
                    return SellingPriceType.BasicPrice;
                case "accessoryPrice":
                    return SellingPriceType.SecondaryPrice;
                case "discount":
                    return SellingPriceType.Discount;
                default:
                    return SellingPriceType.BasicPrice;
            }
        }

        private int ParseSellingPriceValidityType(string value)
        {
            // Returns 0, 1 or 2 for the three known texts, using the spelling "pernament" as it
            // appears here; any other value gives 0.
            switch (value)
            {
                case "pernament":
                    return 0;
                case "temporary":
                    return 1;
                case "suspended":
                    return 2;
                default:
                    return 0;
            }
        }

        private bool ParseVatCalculation(string value)
        {
            return value == "includedVAT";
        }

        private void RemoveSellingPriceIdFromAppProperty()
        {
            Guid? sellingPriceId = ApplicationProperty.GetPropertyValue<Guid>("SelectedSellingPriceId");
            if (sellingPriceId == null)
            {
                return;
            }

            // The cast relies on Repository being the SellingPriceRepository passed in by the
            // constructor.
            var sellingPriceRepository = (SellingPriceRepository)Repository;
            var validAndInCZKSellingPrices = sellingPriceRepository.GetValidAndInCzCurrency().ToList();

            // For example, a selected id that GetValidAndInCzCurrency no longer returns is
            // cleared, so the property stops pointing at that price.
            if (validAndInCZKSellingPrices.All(i => i.Id != sellingPriceId.Value))
            {
                ApplicationProperty.SavePropertyValue("SelectedSellingPriceId", null, true);
            }
        }
    }
}
