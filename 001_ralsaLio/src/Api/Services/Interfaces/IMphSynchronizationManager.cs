/*
 * Base contract of the sync managers; each one receives a SynchronizationInfo through Initialize.
 */
using ralsaLio.Models;

namespace ralsaLio.Api.Services.Interfaces
{
    public interface IMphSynchronizationManager
    {
        void Initialize(SynchronizationInfo info);
    }
}
