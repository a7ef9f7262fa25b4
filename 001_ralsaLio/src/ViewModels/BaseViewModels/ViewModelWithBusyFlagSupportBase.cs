/*
 * Adds busy-state handling to the base view model. Setting IsBusy raises its change, raises
 * IsFormBusyChanged, calls CustomIsBusySetter, and clears BusyMessage when it goes false.
 * BusyActionCancellationTokenSource is shared by SetIsBusyDelayed and DoWithBusyAction: cancelling
 * it stops a pending delayed busy state. Initialization subscribes once to the app-wide busy-state
 * event, which then sets IsBusy and BusyMessage.
 */
using Prism.Events;
using Prism.Navigation;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Events;
using ralsaLio.Events.Payloads;
using ralsaLio.ViewModels.Interfaces;
using ralsaLio.Utils;

namespace ralsaLio.ViewModels.BaseViewModels
{
    public abstract class ViewModelWithBusyFlagSupportBase : ViewModelBase, IBusyFlagSupport, IViewModelWithIsBusySupport
    {
        private SubscriptionToken viewModelBusyStateChangedSubscriptionToken;
        protected CancellationTokenSource BusyActionCancellationTokenSource;

        private bool isBusy;

        public virtual bool IsBusy
        {
            get => isBusy;

            set
            {
                if (isBusy == value)
                {
                    return;
                }

                isBusy = value;

                RaisePropertyChanged();

                RaiseIsFormBusyChanged();

                CustomIsBusySetter(value);

                if (!isBusy)
                {
                    // Turning busy off always empties the message, so a message set later stays
                    // only while busy.
                    BusyMessage = string.Empty;
                }
            }
        }

        private string busyMessage;
        public string BusyMessage
        {
            get => busyMessage;

            set
            {
                if (busyMessage == value)
                {
                    return;
                }

                busyMessage = value;

                RaisePropertyChanged();
            }
        }

        public virtual bool IsFormBusy => IsBusy;

        public event PropertyChangedEventHandler IsFormBusyChanged;
        public void RaiseIsFormBusyChanged() => IsFormBusyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFormBusy)));

        protected virtual void CustomIsBusySetter(bool value)
        {
        }

        protected bool IsCurrentlyBusy()
        {
            if (IsBusy)
            {
                return true;
            }

            // True when busy, or when a busy action's token is in the cancelled state.
            return BusyActionCancellationTokenSource?.IsCancellationRequested ?? false;
        }

        virtual protected void SetIsBusyDelayed()
        {
            Task.Run(async () =>
            {
                await Task.Delay(500);

                // A null source compares as not false, so no busy state is set; a source cancelled
                // within 500 ms also prevents it.
                if (BusyActionCancellationTokenSource?.IsCancellationRequested == false)
                {
                    IsBusy = true;
                }
                
            }).ContinueWith(_ => IsBusy = false, TaskContinuationOptions.OnlyOnFaulted);
        }

        protected UsingBlockExecutionHandler DoWithBusyAction()
        {
            // Sets busy at once and replaces any earlier token, cancelling a pending delayed busy
            // state.
            IsBusy = true;

            BusyActionCancellationTokenSource?.Cancel();
            BusyActionCancellationTokenSource = new CancellationTokenSource();

            // The handler is given the teardown step: cancel and drop the token source, then clear
            // IsBusy.
            return new UsingBlockExecutionHandler(() =>
            {
                BusyActionCancellationTokenSource?.Cancel();
                BusyActionCancellationTokenSource = null;

                IsBusy = false;
            });
        }

        protected override Task ExecuteInitializeViewModel()
        {
            // The subscription check keeps repeated initialization from adding a second handler.
            if (!EventSystem.IsSubscribed<ViewModelBusyStateChangedEvent, ViewModelBusyState>(OnViewModelBusyStateChanged))
            {
                viewModelBusyStateChangedSubscriptionToken = EventSystem.Subscribe<ViewModelBusyStateChangedEvent, ViewModelBusyState>(OnViewModelBusyStateChanged);
            }

            return Task.CompletedTask;
        }

        public virtual void OnViewModelBusyStateChanged(ViewModelBusyState viewModelBusyState)
        {
            IsBusy = viewModelBusyState.IsBusy;
            BusyMessage = viewModelBusyState.BusyMessage;
        }

        public virtual void OnParentPropertyChanged(string propertyName)
        {
        }

        public virtual void OnParentNavigatedTo(INavigationParameters parameters)
        {
        }
    }
}
