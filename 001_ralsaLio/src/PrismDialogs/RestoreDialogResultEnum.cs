/*
 * Restore dialog outcomes; implicit values are Cancel 0, Open 1, Rewrite 2.
 */
namespace ralsaLio.PrismDialogs
{
    public enum RestoreDialogResultEnum
    {
        Cancel,
        Open,
        Rewrite
    }
}
