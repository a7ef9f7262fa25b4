/*
 * Keeps the current server user in a static property and saves each new value, null included,
 * through IMphUserService; the returned task is that save.
 */
using System.Threading.Tasks;
using ralsaLio.Api.Models;
using ralsaLio.Providers;
using ralsaLio.Services;

namespace ralsaLio.Api.Services
{
	public class MphUserProvider
	{
		public static UserInfoDto CurrentUser { get; private set; } = null;

		public static Task SetCurrentUser(UserInfoDto userInfo)
		{
			CurrentUser = userInfo;
			return ContainerProvider.Resolve<IMphUserService>().InsertOrUpdate(userInfo);
		}
	}
}
