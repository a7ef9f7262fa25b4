/*
 * Classifies how close a record count is to its limit, using 0.8 as the threshold for an
 * approaching limit.
 */
using ralsaLio.Api;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public class RecordCountAgendaCalculator : IRecordCountAgendaCalculator
    {
        private const decimal ApproachingLimitConstant = 0.8m;

        public RecordCountAgendaStateEnum CalculateState(int maxCount, int currentCount)
        {
            // For example, with maxCount 100: a count of 100 or more gives Exceeded, 85 leaves 15
            // ≤ 20 and gives AlmostExceeded, and 70 leaves 30 and gives NotExceeded. A maxCount of
            // 0 always gives Exceeded for non-negative counts.
            int remainingCount = CalculateRemainingCount(maxCount, currentCount);

            if (remainingCount <= 0)
            {
                return RecordCountAgendaStateEnum.Exceeded;
            }

            // The int is promoted to decimal, so the threshold is exact, with no integer
            // truncation. At maxCount 7 the threshold is 1.4, so only 1 remaining counts as almost
            // exceeded.
            if (remainingCount <= (1 - ApproachingLimitConstant) * maxCount)
            {
                return RecordCountAgendaStateEnum.AlmostExceeded;
            }

            return RecordCountAgendaStateEnum.NotExceeded;
        }

        public int CalculateRemainingCount(int maxCount, int currentCount)
        {
            return maxCount - currentCount;
        }
    }
}
