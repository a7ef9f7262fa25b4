/*
 * Opens an agenda by name with optional navigation parameters; Initialize supplies a navigation
 * service and a busy-message progress reporter.
 */
using Prism.Navigation;
using System;
using System.Threading.Tasks;

namespace ralsaLio.Services.OpenAgendaService
{
    public interface IOpenAgendaService
    {
        void Initialize(INavigationService navigationService, IProgress<string> busyMessage);

        Task OpenAgenda(string agendaName, NavigationParameters navigationParameters = null);
    }
}
