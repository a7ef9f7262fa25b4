/*
 * Logs out by clearing the current user; unless SkipFullLogout is set, it also discards the HTTP
 * client and its auth cookie.
 */
using System.Threading.Tasks;
using ralsaLio.Providers;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Api.Services
{
	[IocRegisterIncludingInterfacesAsSingleton]
	class MphLogoutService : IMphLogoutService
	{
		public bool SkipFullLogout { get; set; }

		public async Task Logout()
		{
			await MphUserProvider.SetCurrentUser(null);
			if (!SkipFullLogout)
			{
				ContainerProvider.Resolve<IMphHttpClientProvider>().ClearClient();
			}			
		}
	}
}
