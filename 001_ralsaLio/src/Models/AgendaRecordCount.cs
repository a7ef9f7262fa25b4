/*
 * Stores one record counter per agenda type, since AgendaType is unique, holding a current and a
 * maximum count. The remaining count and the state are not stored; the resolved calculator works
 * them out each time they are read.
 */
using System;
using ralsaLio.Api;
using ralsaLio.Database.Attributes;
using ralsaLio.Providers;
using ralsaLio.Services;
using SQLite;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table("AgendaRecordCount")]
    public class AgendaRecordCount : EntityBase
    {
        [Unique]
        public RecordCountAgendaType AgendaType { get; set; }

        public int CurrentCount { get; set; }

        public int MaxCount { get; set; }

        /// <summary>
        /// Any negative result from the calculator is clamped to 0. For example, a result of -3
        /// reads as 0.
        /// </summary>
        [Ignore]
        public int RemainingCount => Math.Max(ContainerProvider.Resolve<IRecordCountAgendaCalculator>().CalculateRemainingCount(MaxCount, CurrentCount), 0);

        [Ignore]
        public RecordCountAgendaStateEnum RecordCountAgendaState => ContainerProvider.Resolve<IRecordCountAgendaCalculator>().CalculateState(MaxCount, CurrentCount);
    }
}
