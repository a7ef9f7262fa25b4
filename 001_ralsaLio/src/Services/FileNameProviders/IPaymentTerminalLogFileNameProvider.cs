/*
 * Supplies the file name used for payment terminal logs.
 */
using ralsaLio.Models;

namespace ralsaLio.Services.FileNameProviders
{
    internal interface IPaymentTerminalLogFileNameProvider
    {
        string GetFileName();
    }
}
