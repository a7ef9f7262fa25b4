/*
 * Base for filter pages, which keep a saved user filter and a separate working copy bound to the
 * UI. Both setters store a JSON round-trip copy, so edits to the working copy never reach the
 * saved filter until save. The constructor takes amount bounds from the subclass's
 * GetMinTotalPrice and GetMaxTotalPrice, sets the slider range, and loads the persisted filter or
 * a new initialized one into both copies. Changes on the working copy update the date and amount
 * limits and move the slider thumbs, and the slider commands write amounts back. Save copies the
 * working filter over the user filter, persists it and returns it to the previous page; cancel
 * only navigates back.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.Helpers;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services.DocumentFilters;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using Velsara.Common.Extensions;

namespace ralsaLio.ViewModels.DocumentFilters
{
    public abstract class FilterPageViewModelBase<TFilter> : EditableViewModelBase, IUnfocusableViewModel,
        IViewModelWithNavigationService where TFilter : DocumentFilterBase, new()
    {
        /// <summary>
        /// Stored in a field so the same delegate is passed to WeakRefEventAggregator.AddHandler
        /// for each new working copy.
        /// </summary>
        private readonly Action<object, PropertyChangedEventArgs> filterPropertyChangedAction;
        private TFilter currentFilter;
        private TFilter userFilter;
        private DelegateCommand resetFilterCommand;

        public INavigationService NavigationService { get; }

        public string Title => Strings.Filter + " " + DocumentsTitleName;
        public override string ExistingChangesWarning => Strings.NonSavedFilterChanges;

        /// <summary>
        /// Created once and reused; it resets only the working copy, so the saved filter stays
        /// unchanged until save.
        /// </summary>
        public DelegateCommand ResetFilterCommand => resetFilterCommand ??
                                                     (resetFilterCommand = new DelegateCommand(() =>
                                                         (CurrentFilter as DocumentFilterBase)?.Reset()));

        protected abstract string DocumentsTitleName { get; }

        public DelegateCommand UnfocusCommand { get; set; }

        /// <summary>
        /// The page is dirty when the working copy differs from the saved filter by
        /// DocumentFilterBase.Equals, or when the base reports changes.
        /// </summary>
        public override bool IsFormDirty => !((DocumentFilterBase) CurrentFilter).Equals((DocumentFilterBase) UserFilter) || base.IsFormDirty;

        public TFilter CurrentFilter
        {
            get { return currentFilter; }
            set
            {
                // Leaves the current copy in place whenever DocumentFilterHelper.ExitSetter
                // returns true for the old and new value.
                if (DocumentFilterHelper.ExitSetter(currentFilter, value))
                    return;

                // The serialize and deserialize round trip yields a separate instance, so edits to
                // the working copy leave the passed filter, usually UserFilter, unchanged.
                currentFilter = JsonConvert.DeserializeObject<TFilter>(JsonConvert.SerializeObject(value));
                // A handler is attached to every new copy; the previous copy's handler is not
                // detached here.
                currentFilter.PropertyChanged += WeakRefEventAggregator.AddHandler<PropertyChangedEventHandler>(currentFilter, filterPropertyChangedAction);

                // Thumbs are moved to the new amounts, which is why the slider range must already
                // be set when this setter runs.
                SetSliderLowerValue(currentFilter.AmountFrom);
                SetSliderUpperValue(currentFilter.AmountTo);

                RaisePropertyChanged();
                // These limits are computed from the filter's own values, so they are re-raised
                // whenever the copy is replaced.
                RaisePropertyChanged(nameof(MaxDateFrom));
                RaisePropertyChanged(nameof(MinDateTo));
                RaisePropertyChanged(nameof(MaxAmountFrom));
                RaisePropertyChanged(nameof(MinAmountTo));
            }
        }

        private TFilter UserFilter
        {
            get { return userFilter; }
            set
            {
                if (DocumentFilterHelper.ExitSetter(userFilter, value))
                    return;

                userFilter = JsonConvert.DeserializeObject<TFilter>(JsonConvert.SerializeObject(value));
                // Every accepted assignment is persisted at once, including the one made in the
                // constructor.
                ContainerProvider.Resolve<IDocumentFilterProvider<TFilter>>().SaveFilterToAppProperty(userFilter);
            }
        }

        private DateTime minDateFrom;

        public DateTime MinDateFrom
        {
            get { return minDateFrom; }
            set
            {
                if (minDateFrom != value)
                {
                    minDateFrom = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Dates From cannot go past the chosen DateTo; with no filter the limit is open-ended.
        /// </summary>
        public DateTime MaxDateFrom => (CurrentFilter as DocumentFilterBase)?.DateTo ?? DateTime.MaxValue;

        public DateTime? MinDateTo => (CurrentFilter as DocumentFilterBase)?.DateFrom;

        private float minSliderLowerValue;

        public float MinSliderLowerValue
        {
            get { return minSliderLowerValue; }
            set
            {
                minSliderLowerValue = value;
                RaisePropertyChanged();
            }
        }

        private float maxSliderUpperValue;

        public float MaxSliderUpperValue
        {
            get { return maxSliderUpperValue; }
            set
            {
                maxSliderUpperValue = value;
                RaisePropertyChanged();
            }
        }

        private decimal minAmountFrom;

        public decimal MinAmountFrom
        {
            get { return minAmountFrom; }
            set
            {
                if (minAmountFrom != value)
                {
                    minAmountFrom = value;
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(MinSliderLowerValue));
                    RaisePropertyChanged(nameof(MinAmountTo));
                }
            }
        }

        /// <summary>
        /// Amount From is capped by the chosen AmountTo, falling back to the overall maximum when
        /// there is no filter.
        /// </summary>
        public decimal MaxAmountFrom => (CurrentFilter as DocumentFilterBase)?.AmountTo ?? MaxAmountTo;

        public decimal MinAmountTo => (CurrentFilter as DocumentFilterBase)?.AmountFrom ?? MinAmountFrom;

        private decimal maxAmountTo;

        public decimal MaxAmountTo
        {
            get { return maxAmountTo; }
            set
            {
                if (maxAmountTo != value)
                {
                    maxAmountTo = value;
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(MaxSliderUpperValue));
                    RaisePropertyChanged(nameof(MaxAmountFrom));
                }
            }
        }

        private float sliderLowerValue;

        public float SliderLowerValue
        {
            get { return sliderLowerValue; }
            set
            {
                sliderLowerValue = value;
                RaisePropertyChanged();
            }
        }

        private float sliderUpperValue;

        public float SliderUpperValue
        {
            get { return sliderUpperValue; }
            set
            {
                sliderUpperValue = value;
                RaisePropertyChanged();
            }
        }

        private bool isSliderEnabled;

        public bool IsSliderEnabled
        {
            get { return isSliderEnabled; }
            set
            {
                if (isSliderEnabled != value)
                {
                    isSliderEnabled = value;
                    RaisePropertyChanged();
                    // Enabling or disabling the slider recomputes its range from the current
                    // amount bounds.
                    SetSliderRange();
                }
            }
        }

        public bool IsAmountFromEnabled { get; set; }

        public bool IsAmountToEnabled { get; set; }

        protected FilterPageViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
            filterPropertyChangedAction = OnFilterPropertyChanged;

            // SetAmountRange may enable the slider before MinAmountFrom and MaxAmountTo are
            // assigned, so the setter's call sees both at 0 and picks the ±100000 fallback; the
            // explicit SetSliderRange call afterwards replaces that with the real bounds.
            SetAmountRange();
            SetSliderRange();

            // A persisted filter is preferred; when none is stored, a new TFilter is initialized
            // and becomes the saved filter.
            UserFilter = ContainerProvider.Resolve<IDocumentFilterProvider<TFilter>>().GetFilterFromAppProperty();
            if (UserFilter == null)
            {
                var filter = new TFilter();
                filter.Initialize();
                UserFilter = filter;
            }

            // Runs after the ranges are set so the setter can place the thumbs within them.
            CurrentFilter = UserFilter;

            MinDateFrom = DateTime.MinValue;
        }

        protected override Task ExecuteInitializeViewModel()
        {
            return Task.CompletedTask;
        }

        public override async Task ExecuteSaveViewModelState()
        {
            // Runs the view's unfocus command, if one was set, before the working copy is taken.
            UnfocusCommand?.Execute();

            // Goes through the UserFilter setter, which both copies the filter and persists it.
            UserFilter = CurrentFilter;

            // The previous page receives the saved copy under the "UserFilter" key.
            var parameters = new NavigationParameters {{"UserFilter", UserFilter}};
            await NavigationService.NavigateBackAsync(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            UnfocusCommand?.Execute();
        }

        protected override async Task ExecuteCancelEdit()
        {
            await base.ExecuteCancelEdit();
            await NavigationService.NavigateBackAsync();
        }

        /// <summary>
        /// Each bound is kept in step with its opposite field: DateFrom limits DateTo, DateTo
        /// limits DateFrom, and each amount also moves its slider thumb.
        /// </summary>
        private void OnFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DocumentFilterBase.DateFrom))
            {
                RaisePropertyChanged(nameof(MinDateTo));
                return;
            }

            if (e.PropertyName == nameof(DocumentFilterBase.DateTo))
            {
                RaisePropertyChanged(nameof(MaxDateFrom));
                return;
            }

            if (e.PropertyName == nameof(DocumentFilterBase.AmountFrom))
            {
                RaisePropertyChanged(nameof(MinAmountTo));
                SetSliderLowerValue(CurrentFilter.AmountFrom);
                return;
            }

            if (e.PropertyName == nameof(DocumentFilterBase.AmountTo))
            {
                RaisePropertyChanged(nameof(MaxAmountFrom));
                SetSliderUpperValue(CurrentFilter.AmountTo);
            }
        }

        public DelegateCommand SetAmountLowerValueCommand
        {
            get
            {
                // A new command is built on every read; when the slider is disabled it does
                // nothing, otherwise it writes the float thumb value into AmountFrom as a decimal.
                return new DelegateCommand(() =>
                {
                    if (!IsSliderEnabled)
                        return;

                    CurrentFilter.AmountFrom = Convert.ToDecimal(SliderLowerValue);
                });
            }
        }

        public DelegateCommand SetAmountUpperValueCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (!IsSliderEnabled)
                        return;

                    CurrentFilter.AmountTo = Convert.ToDecimal(SliderUpperValue);
                });
            }
        }

        /// <summary>
        /// When the slider is disabled or no amount is set, the lower thumb sits at the minimum.
        /// Otherwise the converted amount is clamped into MinSliderLowerValue..MaxSliderUpperValue;
        /// for example, with a range of 10..50 a converted value of 70 becomes 50.
        /// </summary>
        private void SetSliderLowerValue(decimal? amountFrom)
        {
            if (!IsSliderEnabled || amountFrom == null)
            {
                SliderLowerValue = MinSliderLowerValue;
                return;
            }

            SliderLowerValue = amountFrom.Value.ToSingleFloor();

            if (SliderLowerValue < MinSliderLowerValue)
                SliderLowerValue = MinSliderLowerValue;

            if (SliderLowerValue > MaxSliderUpperValue)
                SliderLowerValue = MaxSliderUpperValue;
        }

        /// <summary>
        /// Mirrors SetSliderLowerValue: the default is the maximum, and the value is clamped into
        /// the same range, so with 10..50 a converted value of 5 becomes 10.
        /// </summary>
        private void SetSliderUpperValue(decimal? amountTo)
        {
            if (!IsSliderEnabled || amountTo == null)
            {
                SliderUpperValue = MaxSliderUpperValue;
                return;
            }

            SliderUpperValue = amountTo.Value.ToSingleCeil();

            if (SliderUpperValue > MaxSliderUpperValue)
                SliderUpperValue = MaxSliderUpperValue;

            if (SliderUpperValue < MinSliderLowerValue)
                SliderUpperValue = MinSliderLowerValue;
        }

        private void SetAmountRange()
        {
            // The maximum is queried only when a minimum exists, and the slider is enabled only
            // when the two differ. Both null or both 5 leave it disabled, while 5 and 80 enable
            // it.
            var minTotalPrice = GetMinTotalPrice();

            decimal? maxTotalPrice = null;

            if (minTotalPrice != null)
                maxTotalPrice = GetMaxTotalPrice();

            IsSliderEnabled = minTotalPrice != maxTotalPrice;

            // With no maximum, both amount fields are disabled and the bounds fall back to
            // -100000..100000.
            if (maxTotalPrice == null)
            {
                minTotalPrice = -100000m;
                IsAmountFromEnabled = false;
            }
            else
                IsAmountFromEnabled = true;

            if (maxTotalPrice == null)
            {
                maxTotalPrice = 100000m;
                IsAmountToEnabled = false;
            }
            else
                IsAmountToEnabled = true;

            // The bounds are converted through float with ToSingleFloor and ToSingleCeil before
            // being stored as decimals.
            MinAmountFrom = Convert.ToDecimal(minTotalPrice.Value.ToSingleFloor());
            MaxAmountTo = Convert.ToDecimal(maxTotalPrice.Value.ToSingleCeil());
        }

        protected abstract decimal? GetMinTotalPrice();

        protected abstract decimal? GetMaxTotalPrice();

        private void SetSliderRange()
        {
            if (!IsSliderEnabled)
                return;

            // Equal bounds would give a zero-width slider, so the fixed ±100000 range is used
            // instead.
            if (MinAmountFrom != MaxAmountTo)
            {
                MinSliderLowerValue = Convert.ToSingle(MinAmountFrom);
                MaxSliderUpperValue = Convert.ToSingle(MaxAmountTo);
                return;
            }

            MinSliderLowerValue = -100000f;
            MaxSliderUpperValue = 100000f;
        }
    }
}
