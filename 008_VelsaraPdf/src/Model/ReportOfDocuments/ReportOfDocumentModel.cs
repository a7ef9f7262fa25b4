using System;
using Velsara.Pdf.Constants.Enums;

namespace Velsara.Pdf.Model.ReportOfDocuments
{
    /// <summary>
    /// One document in the report of documents, with its amounts in home and in its own currency.
    /// </summary>
    public class ReportOfDocumentModel
    {
        public DateTime Date { get; set; }

        public string DocumentNumber { get; set; }

        public string CustomerName { get; set; }

        public string CurrencySymbol { get; set; }

        public bool IsDocumentInForeignCurrency { get; set; }

        public decimal TotalPriceWithVatInHomeCurrency { get; set; }

        public decimal TotalPriceWithVatInForeignCurrency { get; set; }

        public decimal TotalVatInHomeCurrency { get; set; }

        public decimal TotalVatInForeignCurrency { get; set; }

        public decimal AmountToPayInHomeCurrency { get; set; }

        public decimal AmountToPayInForeignCurrency { get; set; }

        public DateTime DateDue { get; set; }

        public DocumentDemandPaymentStatusEnum DocumentDemandPaymentStatus { get; set; }

        /// <summary>
        /// Date the document was paid; null while it is not.
        /// </summary>
        public DateTime? LiquidationDate { get; set; }
    }
}
