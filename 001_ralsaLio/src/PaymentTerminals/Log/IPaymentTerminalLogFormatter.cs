/*
 * Builds one string of log file content from a list of terminal log messages.
 */
using ralsaLio.Models;
using System.Collections.Generic;

namespace ralsaLio.PaymentTerminals.Log
{
    internal interface IPaymentTerminalLogFormatter
    {
        string CreateLogFileContent(List<PaymentTerminalLogMessage> logMessages);
    }
}
