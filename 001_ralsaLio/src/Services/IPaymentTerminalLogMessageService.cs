/*
 * Returns all payment terminal log messages as an ordered list, with an optional cancellation
 * token.
 */
using ralsaLio.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public interface IPaymentTerminalLogMessageService
    {
        Task<List<PaymentTerminalLogMessage>> GetAllLogMessagesOrderedAsync(CancellationToken token = default);
    }
}
