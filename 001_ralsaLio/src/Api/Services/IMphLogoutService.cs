/*
 * An asynchronous logout with a settable SkipFullLogout flag.
 */
using System.Threading.Tasks;

namespace ralsaLio.Api.Services
{
	public interface IMphLogoutService
	{
		bool SkipFullLogout { get; set; }
		Task Logout();
	}
}
