/*
 * Holds the counts, warning ids and messages from synchronizing one agenda type.
 */
using System;
using System.Collections.Generic;
using ralsaLio.Constants.Xml;

namespace ralsaLio.Xml
{
    public class SynchronizationResultDetail
    {
        public AgendaType AgendaType { get; set; }

        /// <summary>
        /// Warnings are counted by their id list. Example: 5 successes, 2 warning ids and 1 error
        /// give a total of 8.
        /// </summary>
        public int SynchronizedTotalCount => SynchronizedSuccesfullyCount + SynchronizedWithWarningIds.Count + SynchronizedWithErrorCount;

        public int SynchronizedSuccesfullyCount { get; set; }

        public List<Guid> SynchronizedWithWarningIds { get; set; }

        public int SynchronizedWithErrorCount { get; set; }

        public List<string> Messages { get; set; }

        /// <summary>
        /// Both lists start empty, so the total and callers that add messages do not meet null.
        /// </summary>
        public SynchronizationResultDetail(AgendaType agendaType)
        {
            Messages = new List<string>();
            SynchronizedWithWarningIds = new List<Guid>();
            AgendaType = agendaType;
        }
    }
}
