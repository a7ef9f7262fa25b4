/*
 * Synchronization extent: Full (0) or Diff (1).
 */
namespace ralsaLio.Constants
{
    public enum SyncRange
    {
        Full,
        Diff,
    }
}
