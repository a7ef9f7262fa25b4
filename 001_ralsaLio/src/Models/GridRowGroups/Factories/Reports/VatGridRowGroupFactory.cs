/*
 * Builds VAT report groups. Each date group's entities are summed into totals of price without VAT
 * and of VAT for each rate. The totals become four VatGridRow rows, wrapped in a GridRowGroup with
 * the container's period type and the date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Constants.Enums;
using ralsaLio.Models.GridRowGroups.DataContainers;
using ralsaLio.Models.GridRows;
using ralsaLio.Models.GridRows.GridRowEntities;

namespace ralsaLio.Models.GridRowGroups.Factories.Reports
{
    public class VatGridRowGroupFactory : GridRowGroupFactoryBase<VatReportGridRowEntity, GridRowGroupsDataContainer<VatReportGridRowEntity>>
    {
        #region Overrides

        protected override GridRowGroup GroupGridRows(IGrouping<DateTime, VatReportGridRowEntity> dateGroup, GridRowGroupsDataContainer<VatReportGridRowEntity> dataContainer)
        {
            var gridRows = GroupGridRows(dateGroup);
            var gridRowGroup = new GridRowGroup(dataContainer.PeriodType, gridRows, dateGroup.Key);
            return gridRowGroup;
        }

        #endregion

        #region Private methods

        private IEnumerable<GridRowBase> GroupGridRows(IGrouping<DateTime, VatReportGridRowEntity> dateGroup)
        {
            var vatGridRows = new List<VatGridRow>();
            decimal high = default, low = default, third = default, threeRateVat = default,
                highVat = default, lowVat = default, thirdVat = default;
            foreach (var vatReportGridRowEntity in dateGroup)
            {
                // Entities of the receivedReturnsInvoice document type are subtracted and all
                // others are added. For example, an entity with PriceHigh 100 and PriceHighVat 21,
                // plus a receivedReturnsInvoice entity with 40 and 8.4, give high 60 and highVat
                // 12.6.
                var documentPaymentTypeMultiplier = vatReportGridRowEntity.DocumentType == DocumentTypeEnum.receivedReturnsInvoice
                    ? -1
                    : 1;
                high += vatReportGridRowEntity.PriceHigh * documentPaymentTypeMultiplier;
                low += vatReportGridRowEntity.PriceLow * documentPaymentTypeMultiplier;
                third += vatReportGridRowEntity.PriceThird * documentPaymentTypeMultiplier;
                // This total uses Price plus RoundingAmount rather than the per-rate fields.
                threeRateVat += (vatReportGridRowEntity.Price + vatReportGridRowEntity.RoundingAmount) * documentPaymentTypeMultiplier;
                highVat += vatReportGridRowEntity.PriceHighVat * documentPaymentTypeMultiplier;
                lowVat += vatReportGridRowEntity.PriceLowVat * documentPaymentTypeMultiplier;
                thirdVat += vatReportGridRowEntity.PriceThirdVat * documentPaymentTypeMultiplier;
            }
            // Four rows are always added, in the order VatRate 1, 2, 3, 0, even when a total is
            // zero. Each Amount is its base plus its VAT, so the example above gives 72.6.
            vatGridRows.Add(new VatGridRow
            {
                VatRate = 1,
                PriceWithoutVat = high,
                Vat = highVat,
                Amount = high + highVat
            });
            vatGridRows.Add(new VatGridRow
            {
                VatRate = 2,
                PriceWithoutVat = low,
                Vat = lowVat,
                Amount = low + lowVat
            });
            vatGridRows.Add(new VatGridRow
            {
                VatRate = 3,
                PriceWithoutVat = third,
                Vat = thirdVat,
                Amount = third + thirdVat
            });
            // The VatRate 0 row carries the Price plus rounding total with no VAT, so its Amount
            // equals its base.
            vatGridRows.Add(new VatGridRow
            {
                VatRate = 0,
                PriceWithoutVat = threeRateVat,
                Vat = decimal.Zero,
                Amount = threeRateVat
            });
            return vatGridRows;
        }

        #endregion
    }
}
