/*
 * Navigates absolutely under the root navigation menu, to "/RootPage/NavigationMenu/" followed by
 * the agenda name.
 */
using ralsaLio.Navigation;

namespace ralsaLio.Services.OpenAgendaService
{
	class StartPageOpenAgendaService : OpenAgendaServiceBase, IStartPageOpenAgendaService
	{
		protected override string NavigationPathPrefix => "/RootPage/NavigationMenu";
	}
}
