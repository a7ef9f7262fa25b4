/*
 * Parameterless start and stop calls, inherited by the Mph and NonMph checker contracts.
 */
namespace ralsaLio.MultiUnitSupport.Duplication
{
    public interface ICompanyUnitDuplicationChecker
    {
        void StartChecking();

        void StopChecking();
    }
}
