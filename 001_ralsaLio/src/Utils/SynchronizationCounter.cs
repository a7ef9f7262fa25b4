/*
 * Reports a running save count through IProgress<string> as the base message, plus the formatted
 * count on a new line. Reports are throttled by a 100 ms delay task, and changes made while it is
 * still pending are not reported. A reset to zero is the exception and is always reported.
 */
using System;
using System.Threading.Tasks;

namespace ralsaLio.Utils
{
    public class SynchronizationCounter
    {
        private int savedEntitiesCount = 0;

        private string BaseProgressMessage { get; }

        private string ProgressMessage
        {
            get
            {
                var result = BaseProgressMessage;
                // With a count of zero only the base message is shown. N0 adds group separators
                // for the current culture.
                if (this.SavedEntitiesCount > 0)
                    result += Environment.NewLine + String.Format("({0:N0})", this.SavedEntitiesCount);
                return result;
            }
        }

        private IProgress<string> Progress { get; }

        public int SavedEntitiesCount
        {
            get => savedEntitiesCount;
            set
            {
                if (savedEntitiesCount != value)
                {
                    savedEntitiesCount = value;
                    // Starting a new Task.Delay after each report opens the next 100 ms window. An
                    // unchanged value never reports.
                    if (ProgressBlocker == null || ProgressBlocker.Status == TaskStatus.RanToCompletion || savedEntitiesCount == 0)
                    {
                        Progress.Report(ProgressMessage);
                        ProgressBlocker = Task.Delay(100);
                    }
                }
            }
        }

        private Task ProgressBlocker { get; set; }

        public SynchronizationCounter(IProgress<string> progress, string baseProgressMessage)
        {
            Progress = progress;
            BaseProgressMessage = baseProgressMessage;
        }
    }
}
