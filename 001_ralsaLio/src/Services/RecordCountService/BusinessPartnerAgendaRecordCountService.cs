/*
 * Counts business partners against their limit, naming them in messages with the localized
 * business partner string.
 */
using ralsaLio.Models;
using ralsaLio.Resources;

namespace ralsaLio.Services.RecordCountService
{
	public class BusinessPartnerAgendaRecordCountService : AgendaRecordCountServiceBase<BusinessPartner>
	{
		protected override string RecordTypeName => Strings.BusinessPartner;
	}
}
