/*
 * Returns the agenda record counts for sale vouchers, issue slips and business partners from the
 * company database. They come back in that fixed order rather than in the order the repository
 * returns them. The query runs through the base class's ExecuteAsync with the caller's
 * cancellation token.
 */
using ralsaLio.Exceptions;
using ralsaLio.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.Database;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;

namespace ralsaLio.Services
{
    public class AgendaRecordCountService : ServiceBase<AgendaRecordCount, ICompanyDatabase>
    {
        public Task<List<AgendaRecordCount>> GetAllSupportedAsync(CancellationToken token = default) => ExecuteAsync(
            () => ContainerProvider
                .Resolve<AgendaRecordCountRepository>()
                .GetQuery()
                .Where(agendaRecordCount =>
                    agendaRecordCount.AgendaType == RecordCountAgendaType.SaleVoucher ||
                    agendaRecordCount.AgendaType == RecordCountAgendaType.IssueSlip ||
                    agendaRecordCount.AgendaType == RecordCountAgendaType.BusinessPartner)
                .ToList()
                .OrderBy(agendaRecordCount => GetOrderOfRecordCountAgendaType(agendaRecordCount.AgendaType))
                .ToList(),
            token);

        /// <summary>
        /// Gives the sort rank, for example IssueSlip is 1 and sorts between SaleVoucher and
        /// BusinessPartner. Any other agenda type throws, but the filter above lets only these
        /// three through.
        /// </summary>
        private int GetOrderOfRecordCountAgendaType(RecordCountAgendaType recordCountAgendaType) =>
            recordCountAgendaType switch
            {
                RecordCountAgendaType.SaleVoucher => 0,
                RecordCountAgendaType.IssueSlip => 1,
                RecordCountAgendaType.BusinessPartner => 2,
                _ => throw new EnumValueNotImplementedException<RecordCountAgendaType>(recordCountAgendaType)
            };
    }
}
