/*
 * Carries a company's record counts, one AgendaRecordCountDto per agenda, and is the response of
 * the /company/recordcountsbyagenda GET request. Each property carries a RecordCountAgendaType
 * attribute naming the enum member it stands for, so the pairing of property and agenda is
 * declared on the property itself rather than left to its name.
 */
namespace ralsaLio.Api.Models
{
    using ralsaLio.Api.Attributes;
    using ralsaLio.Constants;

    /// <summary>
    /// Holds nine counts, and every property's attribute names a different enum member.
    /// </summary>
    public class RecordCountsByAgendaDto : IEntityDto
    {
        [RecordCountAgendaType(RecordCountAgendaType.BusinessPartner)]
        public AgendaRecordCountDto BusinessPartners { get; set; }

        [RecordCountAgendaType(RecordCountAgendaType.ItemTemplate)]
        public AgendaRecordCountDto ItemTemplates { get; set; }

        [RecordCountAgendaType(RecordCountAgendaType.ReceivedOrder)]
        public AgendaRecordCountDto ReceivedOrders { get; set; }

        [RecordCountAgendaType(RecordCountAgendaType.Invoice)]
        public AgendaRecordCountDto Invoices { get; set; }

        [RecordCountAgendaType(RecordCountAgendaType.AdvanceInvoice)]
        public AgendaRecordCountDto AdvanceInvoices { get; set; }

        [RecordCountAgendaType(RecordCountAgendaType.CashTransaction)]
        public AgendaRecordCountDto CashTransactions { get; set; }

        [RecordCountAgendaType(RecordCountAgendaType.SaleVoucher)]
        public AgendaRecordCountDto SaleVouchers { get; set; }

        [RecordCountAgendaType(RecordCountAgendaType.IssueSlip)]
        public AgendaRecordCountDto IssueSlips { get; set; }

        [RecordCountAgendaType(RecordCountAgendaType.AdvanceInvoiceTaxDocument)]
        public AgendaRecordCountDto AdvanceInvoiceTaxDocuments { get; set; }
    }
}
