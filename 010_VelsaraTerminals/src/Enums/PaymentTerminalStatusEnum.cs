/*
 * Names the states a terminal payment can report, from unsent through preauthorized.
 */
namespace Velsara.Terminals.Enums
{
    public enum PaymentTerminalStatusEnum
    {
        DoNotSend,
        Success,
        Waiting,
        InProgress,
        SuccessByUser,
        PreAuthorized,
        CardNotUsed,
    }
}
