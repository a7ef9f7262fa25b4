/*
 * Internal contract with one parameterless asynchronous Export operation.
 */
using System.Threading.Tasks;

namespace ralsaLio.PaymentTerminals.Log
{
    internal interface IPaymentTerminalLogExportService
    {
        Task Export();
    }
}
