/*
 * Writes user information into the global database through a repository that is resolved lazily.
 * The write runs through the base service's ExecuteAsync with the caller's cancellation token.
 */
using ralsaLio.Api.Models;
using ralsaLio.Database;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Providers;
using ralsaLio.Repositories.GlobalDatabase;
using ralsaLio.Utils.Attributes;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class MphUserService : ServiceBase<MphUser, IGlobalDatabase>, IMphUserService
    {
        private MphUserRepository mphUserRepository;

        public MphUserRepository MphUserRepository
        {
            get
            {
                // Resolved from the container on first access and then reused for the life of this
                // service instance.
                return mphUserRepository ?? (mphUserRepository = ContainerProvider.Resolve<MphUserRepository>());
            }
        }

        public Task InsertOrUpdate(UserInfoDto userInfo, CancellationToken cancellationToken = default)
        {
            return this.ExecuteAsync(() =>
            {
                MphUserRepository.InsertOrUpdate(userInfo);
                // The delegate returns a dummy null object so it fits ExecuteAsync's
                // value-returning shape. Callers receive it only as a plain Task.
                return null as object;
            }, cancellationToken);
        }
    }
}
