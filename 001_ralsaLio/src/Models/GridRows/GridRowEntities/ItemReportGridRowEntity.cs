/*
 * Raw item line for the item report, with a price, a VAT amount and a derived price including VAT.
 */
using System;

namespace ralsaLio.Models.GridRows.GridRowEntities
{
    public class ItemReportGridRowEntity : ReportGridRowEntityBase
    {
        public string Text { get; set; }

        public decimal Quantity { get; set; }

        public Guid? ItemTemplateId { get; set; }

        public decimal Price { get; set; }

        public string UnitOfMeasurement { get; set; }

        public decimal Vat { get; set; }

        /// <summary>
        /// Vat is an amount added to Price, so Price 100 and Vat 21 give 121.
        /// </summary>
        public decimal PriceWithVat => Price + Vat;
    }
}
