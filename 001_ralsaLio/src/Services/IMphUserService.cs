/*
 * Inserts or updates a user from an API user info DTO, with an optional cancellation token.
 */
using ralsaLio.Api.Models;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public interface IMphUserService
    {
        Task InsertOrUpdate(UserInfoDto userInfo, CancellationToken cancellationToken = default);
    }
}
