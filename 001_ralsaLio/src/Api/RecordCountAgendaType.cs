/*
 * Agenda types for record counts, with Unknown as zero. Only sale voucher, business partner and
 * issue slip carry display names from Strings, and business partner shows the AddressBook text.
 */
using System.ComponentModel.DataAnnotations;
using ralsaLio.Resources;

namespace ralsaLio.Api
{
	public enum RecordCountAgendaType
	{
		Unknown,
		
		Invoice,
		
		AdvanceInvoice,
		
		CashTransaction,
		
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.SaleVouchers))]
		SaleVoucher,
		
		ReceivedOrder,
		
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.AddressBook))]
		BusinessPartner,
		
		ItemTemplate,
		
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.IssueSlips))]
		IssueSlip,
		
		AdvanceInvoiceTaxDocument,
	}
}
