/*
 * Reports a read-only user only when the company's sync type is MPohoda and the current user's
 * company rights have IsReadOnly set; missing settings, a missing user or missing rights all give
 * false.
 */
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Api.Services
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class ReadOnlyUserService : IReadOnlyUserService
    {
        public bool IsReadOnlyUser
        {
            get
            {
                if (CompanyCacheProvider.Settings?.SyncType != ralsaLio.Constants.SyncTypeEnum.MPohoda)
                    return false;

                var currentUser = MphUserProvider.CurrentUser;

                return currentUser != null && currentUser.UserCompanyRights?.IsReadOnly == true;
            }
        }
    }
}
