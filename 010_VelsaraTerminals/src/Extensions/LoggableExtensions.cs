/*
 * Turns loggable requests and responses into PaymentTerminalLogData records that hold the
 * communication direction and message text. Response records also carry the terminal timestamp.
 */
namespace Velsara.Terminals.Extensions
{
    using Interfaces.Log;
    using Models.Log;

    internal static class LoggableExtensions
    {
        internal static IPaymentTerminalLogData CreateLogData(this ILoggableRequest loggableRequest)
        {
            // The cast sends the call to the shared private overload instead of back to this
            // method.
            return CreateLogData((ILoggableMessage)loggableRequest);
        }
        
        internal static IPaymentTerminalLogData CreateLogData(this ILoggableResponse loggableResponse)
        {
            var logData = CreateLogData((ILoggableMessage)loggableResponse);
            logData.TerminalTimestamp = loggableResponse.TerminalTimestamp;
            return logData;
        }

        private static IPaymentTerminalLogData CreateLogData(ILoggableMessage loggableMessage)
        {
            return new PaymentTerminalLogData
            {
                CommunicationDirection = loggableMessage.CommunicationDirection,
                Message = loggableMessage.Message
            };
        }
    }
}
