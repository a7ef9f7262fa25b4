/*
 * Runs a restore and returns its result, reporting busy and progress messages through two
 * reporters passed to Initialize.
 */
using System;
using System.Threading.Tasks;

namespace ralsaLio.Services.Restore
{
    public interface IRestoreService
    {
        void Initialize(IProgress<string> busyMessageProgress, IProgress<string> progressMessageProgress);

        Task<RestoreResult> Restore();
    }
}
