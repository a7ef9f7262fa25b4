/*
 * Payment terminal states with explicit values 0 to 4, starting with DoNotSend.
 */
namespace ralsaLio.PaymentTerminals
{
    public enum PaymentTerminalStatusEnumhh
    {
        DoNotSend = 0, Success = 1, Waiting = 2, InProgress = 3, SuccessByUser = 4
    }
}
