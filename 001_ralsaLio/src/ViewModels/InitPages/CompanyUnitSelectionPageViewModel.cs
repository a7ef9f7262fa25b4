/*
 * Lets the user pick a company unit from a list loaded through ICompanyUnitService, then either go
 * to the init page or open the chosen unit. OnNavigatedTo fills the list on the first visit. If a
 * CompanyUnit arrives in the "SelectCompanyUnit" parameter, it is selected and opened at once;
 * otherwise the first unit is preselected. Both commands are disabled while IsBusy is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Velsara.Common.Constants.Enums;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils;

namespace ralsaLio.ViewModels.InitPages
{
    public class CompanyUnitSelectionPageViewModel : InitPageViewModelBase
    {
        /// <summary>
        /// Returns null, so this page supplies no header sync image.
        /// </summary>
        public override string HeaderSyncImageSource => null;

        private List<CompanyUnit> companyUnits;

        public List<CompanyUnit> CompanyUnits
        {
            get => companyUnits;
            set
            {
                companyUnits = value;
                RaisePropertyChanged();
            }
        }

        private Guid? selectedCompanyUnitId;

        public Guid? SelectedCompanyUnitId
        {
            get => selectedCompanyUnitId;
            set
            {
                // An equal value returns early, so setting the same id again raises no change
                // notification.
                if (selectedCompanyUnitId == value)
                    return;

                selectedCompanyUnitId = value;
                RaisePropertyChanged();
            }
        }

        public CompanyUnitSelectionPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }

        #region OpenInitPageCommand

        private DelegateCommand openInitPageCommand;

        /// <summary>
        /// Created on first read; ObservesProperty makes the command re-query CanExecute each time
        /// IsBusy changes.
        /// </summary>
        public DelegateCommand OpenInitPageCommand
            => openInitPageCommand ??= new DelegateCommand(ExecuteOpenInitPageCommand, CanExecuteOpenInitPageCommand)
                                       .ObservesProperty(() => IsBusy);

        private async void ExecuteOpenInitPageCommand()
        {
            await ExecuteOpenInitPage();
        }

        private async Task ExecuteOpenInitPage()
        {
            using (DoWithBusyAction())
            {
                await NavigationService.NavigateToAsync("InitPage");
            }
        }

        private bool CanExecuteOpenInitPageCommand() => !IsBusy;

        #endregion

        #region OpenCompanyCommand

        private DelegateCommand openCompanyCommand;

        public DelegateCommand OpenCompanyCommand
            => openCompanyCommand ??= new DelegateCommand(ExecuteOpenCompanyCommand, CanExecuteOpenCompanyCommand)
                                      .ObservesProperty(() => IsBusy);

        private async void ExecuteOpenCompanyCommand()
        {
            var companyUnit = GetSelectedCompanyUnit();

            // A null from GetSelectedCompanyUnit is passed on unchanged.
            await ExecuteOpenCompany(companyUnit);
        }

        private bool CanExecuteOpenCompanyCommand() => !IsBusy;

        /// <summary>
        /// Yields null when no id is selected, when the list is null or when no unit has that id.
        /// SingleOrDefault throws InvalidOperationException if two units share the selected id.
        /// </summary>
        private CompanyUnit GetSelectedCompanyUnit()
            => SelectedCompanyUnitId is { } selectedCompanyId
               && CompanyUnits is { } @this
               && @this.SingleOrDefault(cu => cu.Id == selectedCompanyId) is { } selectedCompanyUnit
                    ? selectedCompanyUnit
                    : default;
        #endregion

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // ??= loads the units only while the list is null, so later visits reuse the list
            // loaded first.
            CompanyUnits ??=
                await ContainerProvider.Resolve<ICompanyUnitService>().GetAllOrderedWithDistinctPickerSelector();
            
            // A key whose value is not a CompanyUnit is ignored.
            if (parameters.ContainsKey("SelectCompanyUnit"))
            {
                if (parameters["SelectCompanyUnit"] is CompanyUnit companyUnit)
                {
                    SelectedCompanyUnitId = companyUnit.Id;
                    await ExecuteOpenCompany(companyUnit);
                }
            }

            // Runs after the parameter check, so a unit selected from the parameter is kept; with
            // an empty list the selection stays null.
            SelectedCompanyUnitId ??= CompanyUnits.FirstOrDefault()?.Id;
        }
    }
}
