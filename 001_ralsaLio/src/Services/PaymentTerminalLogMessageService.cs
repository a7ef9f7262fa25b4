/*
 * Returns every payment terminal log message, sorted oldest first by AppTimestamp and fully
 * materialized inside the base service's ExecuteAsync.
 */
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Utils.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class PaymentTerminalLogMessageService : ServiceBase<PaymentTerminalLogMessage, ICompanyDatabase>, IPaymentTerminalLogMessageService
    {
        public Task<List<PaymentTerminalLogMessage>> GetAllLogMessagesOrderedAsync(CancellationToken token = default)
        {
            return this.ExecuteAsync(() =>
            {
                // Resolved fresh on each call instead of being held in a field.
                var repository = ContainerProvider.Resolve<PaymentTerminalLogMessageRepository>();
                var messages = repository.GetQuery().OrderBy(m => m.AppTimestamp).ToList();
                return messages;
            }, token);
        }
    }
}
