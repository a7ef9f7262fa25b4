/*
 * Loads the per-agenda record counts once, when the view model is initialized. From them it
 * derives one overall limits state and a localized text for that state. The counts come from
 * AgendaRecordCountService through the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Helpers;
using ralsaLio.ViewModels.Interfaces;
using Prism.Navigation;

namespace ralsaLio.ViewModels
{
    public class LimitsPageViewModel : ViewModelBase, IViewModelWithNavigationService
    {
        #region Properties

        public INavigationService NavigationService { get; }

        private ILinkCommandProvider linkCommandProvider;
        public ILinkCommandProvider LinkCommandProvider => linkCommandProvider ?? (linkCommandProvider = ContainerProvider.Resolve<ILinkCommandProvider>());

        public List<AgendaRecordCount> AgendaRecordCounts { get; set; }

        /// <summary>
        /// Max over the states, so the worst agenda decides the overall state; this relies on the
        /// enum ordering NotExceeded &lt; AlmostExceeded &lt; Exceeded. Null when no counts are
        /// loaded or the list is empty.
        /// </summary>
        public RecordCountAgendaStateEnum? OverallLimitsState => AgendaRecordCounts?.Select(c => (RecordCountAgendaStateEnum?)c.RecordCountAgendaState).Max();

        /// <summary>
        /// A null state, meaning no counts are loaded or the list is empty, gives null text. Any
        /// enum value without a case here throws.
        /// </summary>
        public string OverallLimitsStateText
        {
            get
            {
                switch (OverallLimitsState)
                {
                    case null:
                        return null;
                    case RecordCountAgendaStateEnum.Exceeded:
                        return Strings.LimitsExceeded;
                    case RecordCountAgendaStateEnum.AlmostExceeded:
                        return Strings.LimitsAlmostExceeded;
                    case RecordCountAgendaStateEnum.NotExceeded:
                        return Strings.LimitsNotExceeded;
                    default:
                        throw new EnumValueNotImplementedException<RecordCountAgendaStateEnum>(OverallLimitsState.Value);
                }
            }
        }

        #endregion Properties

        public LimitsPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        /// <summary>
        /// Loading runs only while the list is null. An empty list from the service counts as
        /// loaded and is not fetched again.
        /// </summary>
        protected override async Task ExecuteInitializeViewModel()
        {
            if (AgendaRecordCounts == null)
            {
                // CancellationToken.None means this fetch cannot be cancelled from here.
                AgendaRecordCounts = await ContainerProvider.Resolve<AgendaRecordCountService>().GetAllSupportedAsync(CancellationToken.None);
                RaisePropertyChanged(nameof(AgendaRecordCounts));
                // OverallLimitsState and its text are getters computed from the list and raise no
                // notifications of their own. Without these calls the bound view would keep
                // showing the unloaded state.
                RaisePropertyChanged(nameof(OverallLimitsState));
                RaisePropertyChanged(nameof(OverallLimitsStateText));
            }
        }
    }
}
