/*
 * Awaits the given asynchronous delegate and swallows cancellation exceptions, so a cancelled
 * operation completes normally for the caller. Any other exception still propagates.
 */
using System;
using System.Threading.Tasks;

namespace ralsaLio.Utils
{
    static class TaskCancellationSupport
    {
        internal static async Task ProcessAndIgnoreCancellation(Func<Task> task)
        {
            try
            {
                await task();
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                // Don't do anything. Operation cancelled.
            }
            catch (OperationCanceledException)
            {
                // Don't do anything. Operation cancelled.
            }
        }
    }
}
