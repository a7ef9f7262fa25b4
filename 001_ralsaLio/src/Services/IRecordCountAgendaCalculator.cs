/*
 * Derives a record-count state and a remaining count from maximum and current counts.
 */
namespace ralsaLio.Services
{
    public interface IRecordCountAgendaCalculator
    {
        Api.RecordCountAgendaStateEnum CalculateState(int maxCount, int currentCount);

        int CalculateRemainingCount(int maxCount, int currentCount);
    }
}
