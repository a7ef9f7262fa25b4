/*
 * Account operations against the API: login, logout, authentication checks, current user, company
 * list, and two-factor type, sending and verification. All are asynchronous, and most accept an
 * optional cancellation token; ResolveAuthentication and SaveLoggedUserToApplicationProperty take
 * none. Login and the two-factor calls return response wrappers rather than bare values.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Api.Models;

namespace ralsaLio.Api.Services.ApiServices.Interfaces
{
	public interface IApiAuthenticationService
	{
		Task<List<CompanyGridRowDto>> GetAccountCompanyList(CancellationToken cancellationToken = default);

		Task<UserInfoDto> GetCurrentUser(CancellationToken cancellationToken = default);

		Task<bool> GetIsAuthenticated(CancellationToken cancellationToken = default);

		Task<MphResponse<TwoFactorType>> GetTwoFactorTypeLogin(CancellationToken cancellationToken = default);

		Task<LoginMphResponse> Login(string userName, string password, CancellationToken cancellationToken = default);

		Task Logout(CancellationToken cancellationToken = default);

		Task<bool> ResolveAuthentication(ralsaLio.Models.SynchronizationInfo synchronizationInfo);

		Task<MphResponse<string>> SendTwoFactorCode(string provider, CancellationToken cancellationToken = default);

		Task<MphResponse<string>> VerifyTwoFactorCode(string code, string provider, bool rememberMe,
			CancellationToken cancellationToken = default);
		
		Task SaveLoggedUserToApplicationProperty();
	}
}
