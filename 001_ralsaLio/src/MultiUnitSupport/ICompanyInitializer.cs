/*
 * Initialize receives a navigation service, an agenda-opening service and two string progress
 * reporters; OpenCompany is asynchronous and yields an OpenCompanyResult.
 */
using ralsaLio.MultiUnitSupport.Results;
using ralsaLio.Services.OpenAgendaService;
using Prism.Navigation;
using System;
using System.Threading.Tasks;

namespace ralsaLio.MultiUnitSupport
{
    public interface ICompanyInitializer
    {
        void Initialize(
            INavigationService navigationService, 
            IOpenAgendaService openAgendaService,
            IProgress<string> busyMessage,
            IProgress<string> progressMessage
            );

        Task<OpenCompanyResult> OpenCompany();
    }
}
