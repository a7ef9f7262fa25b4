/*
 * Exposes the sync repository base for RegistrationNumber without adding members.
 */
using ralsaLio.Models;

namespace ralsaLio.Repositories
{
    public class RegistrationNumberRepository : PhSyncRepositoryBase<RegistrationNumber>
    {
        public RegistrationNumberRepository()
        {
        }
    }
}
