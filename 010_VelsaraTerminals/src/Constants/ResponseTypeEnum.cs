/*
 * Distinguishes terminal responses: activity confirmations versus final transaction results.
 */
namespace Velsara.Terminals.Constants
{
    internal enum ResponseTypeEnum
    {
        ActivityConfirmation,
        TransactionResult
    }
}
