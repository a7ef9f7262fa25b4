/*
 * Builds a filter toolbar button whose icon shows whether the current filter differs from the
 * default, and whose command navigates to a page whose name each subclass supplies. Initialize
 * must be called before the command runs, because navigation reads NavigationService without a
 * null check. SetCurrentFilter stores the filter and recomputes FilterIcon, and FilterIcon
 * publishes ToolbarChangedEvent only when the icon value really changes. IsViewModelBusy controls
 * whether the command can execute. Setting it to a new value re-evaluates every command through
 * the virtual RaiseCommandsCanExecuteChanged, which subclasses extend.
 */
using System.Collections.Generic;
using Prism.Commands;
using Prism.Navigation;
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Navigation;
using ralsaLio.Resources;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;

namespace ralsaLio.Services.ActionToolbars
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class ActionToolbarWithFilterProviderBase<TFilter> : IActionToolbarWithFilterProvider<TFilter>
        where TFilter : DocumentFilterBase
    {
        #region Props
        public abstract string FilterNavigationPageName { get; }

        #region CommandFlags

        DelegateCommand openFilterCommand;

        bool isViewModelBusy;

        #endregion

        #region Toolbar

        string filterIcon;

        #endregion

        #endregion

        #region Methods

        public abstract IList<ToolbarItem> GetSupportedToolbarItems();

        protected INavigationService NavigationService { get; set; }

        public void Initialize(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        string GetFilterIcon(TFilter filter)
        {
            // A null filter and a default filter both get the plain icon; only a non-default
            // filter gets the "on" icon.
            return filter is null || filter.IsDefault
                                   ? ImageConstants.Filter
                                   : ImageConstants.FilterOn;
        }

        #region Commands

        async void NavigateToFilterPage()
        {
            await NavigationService.NavigateToAsync(FilterNavigationPageName);
        }

        /// <summary>
        /// The command is created once and cached, so every toolbar item built later shares this
        /// instance and RaiseCanExecuteChanged reaches all of them. The command is disabled while
        /// the view model is busy.
        /// </summary>
        DelegateCommand OpenFilterCommand => openFilterCommand ?? (openFilterCommand = new DelegateCommand(NavigateToFilterPage, () => !IsViewModelBusy));

        #endregion

        #region Toolbar

        protected TFilter CurrentFilter { get; set; }

        public void SetCurrentFilter(TFilter currentFilter)
        {
            CurrentFilter = currentFilter;

            FilterIcon = GetFilterIcon(CurrentFilter);
        }

        protected ToolbarItem GetFilterToolbarItem(ToolbarItemOrder order, int priority)
        {
            // The icon is copied into the item when the item is built, so an item built earlier
            // keeps its old icon; that is why FilterIcon publishes an event when it changes.
            return new ToolbarItem
            {
                Order = order,
                Priority = priority,
                IconImageSource = FilterIcon,
                Command = OpenFilterCommand,
            };
        }

        #endregion

        #endregion

        #region HelperMethods

        public bool IsViewModelBusy
        {
            get => isViewModelBusy;
            set
            {
                // The equality check keeps repeated assignments of the same value from raising
                // can-execute changes again.
                if (isViewModelBusy == value)
                {
                    return;
                }
                else
                {
                    isViewModelBusy = value;
                    RaiseCommandsCanExecuteChanged();
                }
            }
        }

        public string FilterIcon
        {
            get => filterIcon;
            set
            {
                // Comparing first means SetCurrentFilter publishes nothing when a new filter
                // leaves the icon unchanged, for example when one default filter replaces another.
                if (filterIcon == value)
                {
                    return;
                }
                else
                {
                    filterIcon = value;

                    EventSystem.Publish<ToolbarChangedEvent>();
                }
            }
        }

        public virtual void RaiseCommandsCanExecuteChanged()
        {
            OpenFilterCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
