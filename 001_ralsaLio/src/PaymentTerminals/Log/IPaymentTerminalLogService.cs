/*
 * Internal sink taking one payment terminal log data object per call.
 */
using Velsara.Terminals.Interfaces.Log;

namespace ralsaLio.PaymentTerminals.Log
{
    internal interface IPaymentTerminalLogService
    {
        void LogData(IPaymentTerminalLogData logData);
    }
}
