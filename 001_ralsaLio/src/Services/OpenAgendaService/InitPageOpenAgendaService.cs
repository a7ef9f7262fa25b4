/*
 * Builds a relative prefix that walks back from the current page. It removes the root menu part of
 * the current path, then emits ".." plus one "/.." for each slash left, so
 * "/RootPage/NavigationMenu/A/B" gives "../..".
 */
using System.Linq;
using ralsaLio.Navigation;
using Prism.Navigation;

namespace ralsaLio.Services.OpenAgendaService
{
	class InitPageOpenAgendaService : OpenAgendaServiceBase, IInitPageOpenAgendaService
	{
		protected override string NavigationPathPrefix
		{
			get
			{
				var navigationPath = NavigationService
					.GetNavigationUriPath()
					.Replace("/RootPage/NavigationMenu/", string.Empty);
				var navigationPathSlashes = navigationPath.Where(ch => ch == '/');
				return @".." + string.Join(string.Empty, navigationPathSlashes.Select(slash => slash + ".."));
			}
		}
	}
}
