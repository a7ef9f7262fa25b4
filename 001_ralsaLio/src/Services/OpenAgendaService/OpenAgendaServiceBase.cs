/*
 * Opens an agenda page: it reports a busy message with the page's title, then navigates to
 * NavigationPathPrefix joined to the agenda name by a slash. Initialize must be called first,
 * because NavigationService is null until then; a null progress reporter is tolerated.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Utils.Attributes;
using Prism.Navigation;

namespace ralsaLio.Services.OpenAgendaService
{
	[IocRegisterIncludingInterfacesAsMultiInstance]
	internal abstract class OpenAgendaServiceBase : IOpenAgendaService
	{
		protected abstract string NavigationPathPrefix { get; }
		protected INavigationService NavigationService { get; set; } = null!;
		IProgress<string> BusyMessage { get; set; } = null!;

		public void Initialize(
			INavigationService navigationService,
			IProgress<string> busyMessage)
		{
			NavigationService = navigationService;
			BusyMessage = busyMessage;
		}

		public async Task OpenAgenda(string agendaName, NavigationParameters? navigationParameters = null)
		{
			BusyMessage?.Report(
				string.Format(
					Strings.AgendaOpening,
					ContainerProvider.Resolve<IPageTitleService>().GetPageTitle(agendaName)));

			await NavigationService.NavigateToAsync(
				NavigationPathPrefix + @"/" + agendaName,
				navigationParameters);
		}
	}
}
