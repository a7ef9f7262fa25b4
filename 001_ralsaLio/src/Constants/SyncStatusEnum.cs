/*
 * Sync states with explicit values: Error is -1, NotSynchronized 0, and then Synchronized up to
 * SynchronizedWithWarning at 3.
 */
namespace ralsaLio.Constants
{
    public enum SyncStatusEnum
    {
        Error = -1,
        NotSynchronized = 0,
        Synchronized = 1,
        SynchronizedAndConfirmed = 2,
        SynchronizedWithWarning = 3,
    }
}
