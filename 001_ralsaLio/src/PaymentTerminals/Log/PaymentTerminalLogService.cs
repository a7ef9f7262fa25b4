/*
 * Maps each log record from the terminal library to the app's log message model through the shared
 * mapper. Each call then inserts that one record into the company database repository.
 */
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Utils.Attributes;
using Velsara.Terminals.Interfaces.Log;

namespace ralsaLio.PaymentTerminals.Log
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public class PaymentTerminalLogService : IPaymentTerminalLogService
    {
        public void LogData(IPaymentTerminalLogData logData)
        {
            var paymentTerminalLogMessage = MapperProvider.Mapper.Map<IPaymentTerminalLogData, PaymentTerminalLogMessage>(logData);
            ContainerProvider.Resolve<PaymentTerminalLogMessageRepository>().Insert(paymentTerminalLogMessage);
        }
    }
}
