/*
 * Kinds of terminal operations: payment, preauthorization steps, reversal, and service commands.
 */
namespace Velsara.Terminals.Constants
{
    internal enum TransactionTypeEnum
    {
        NormalPurchase,
        Preauthorization,
        CompletionOfPreauthorization,
        Reversal,
        GetAppInfo,
        Passivate,
        GetLastTransaction,
        Confirm
    }
}
