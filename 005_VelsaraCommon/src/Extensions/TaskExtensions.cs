using System.Threading.Tasks;

namespace Velsara.Common.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// For a task that is no longer awaited: observes its exception when it faults later, so it
        /// does not surface as an unobserved task exception. Returns the observing continuation.
        /// </summary>
        public static Task IgnoreErrorsUntilCompleted(this Task task)
        {
            return task.ContinueWith(t => _ = t.Exception, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
