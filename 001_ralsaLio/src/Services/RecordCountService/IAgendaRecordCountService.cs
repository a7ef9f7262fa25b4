/*
 * Internal contract, per entity type, for an agenda's record count: a limit check that throws,
 * increment, decrement, counts set from the API and a wrapper running work with counting enabled.
 */
using ralsaLio.Models.Interfaces;
using System;
using System.Threading.Tasks;

namespace ralsaLio.Services.RecordCountService
{
    internal interface IAgendaRecordCountService<TEntity>
        where TEntity : IEntity
    {
        void ThrowExceptionIfRecordCountLimitExceeded();

        Task ExecuteWithRecordCountProcessingEnabled(Func<Task> func);

        void IncrementCurrentRecordCount();

        void DecrementCurrentRecordCount();

        void SetNewAgendaRecordCountFromApi(int currentCount, int maxCount);
    }
}
