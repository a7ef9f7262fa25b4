/*
 * Code-behind for the cash box page that adapts its layout to the page size and handles scrolling,
 * selection and focus in the item list. SizeChanged feeds PageWidth and PageHeight, whose setters
 * derive several layout flags and push them through bindings to the view model. The view model
 * calls back through ScrollToAction to scroll to an item and briefly highlight it, and an event
 * subscription moves focus to the search entry. ClearInstance undoes the constructor's
 * subscriptions and handlers and clears child instances, so it is meant to be called once the page
 * is discarded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.ViewModels;
using ralsaLio.Providers;
using ralsaLio.Services;
using Prism.Navigation;
using Prism.Events;
using ralsaLio.Events;
using ralsaLio.Controls;
using System.Threading;
using ralsaLio.Models.Documents.SaleVoucher;
using System.Threading.Tasks;
using ralsaLio.Utils.Attributes;
using System.Collections.Generic;
using ralsaLio.Utils;
using Velsara.Common.Extensions;

namespace ralsaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class CashBoxPage : ContentPage, IClearInstance
    {
        // Breakpoint for showing all warehouse RadioButtons in ToolbarItem only if page height is bigger than the breakpoint
        const int HeightBreakpoint = 400;

        // Toolbar has "width" for about 595px, this variable is width of all stuff in right part of toolbar 
        // where is no space for radiobutton in ToolbarItem
        const int ToolbarWidthWhereIsNoSpaceForRadiobutton = 595;

        /// <summary>
        /// Both start at 0; the setters below ignore assignments that do not change the value, so
        /// the layout is only recalculated on a real size change.
        /// </summary>
        double pageWidth;
        double pageHeight;

        /// <summary>
        /// Belongs to the most recent temporary selection; each new selection cancels the previous
        /// source and replaces it.
        /// </summary>
        CancellationTokenSource scrollCancellationTokenSource;

        #region BindableProperty for change page orientation

        private bool IsPageHigher
        {
            get => (bool)GetValue(IsPageHigherProperty);
            set => SetValue(IsPageHigherProperty, value);
        }
        private bool IsPageWider
        {
            get => (bool)GetValue(IsPageWiderProperty);
            set => SetValue(IsPageWiderProperty, value);
        }
        private bool IsInToolbarSpaceForWarehouseRadiobuttons
        {
            get => (bool)GetValue(IsInToolbarSpaceForWarehouseRadiobuttonsProperty);
            set => SetValue(IsInToolbarSpaceForWarehouseRadiobuttonsProperty, value);
        }

        private KeyboardOrientation KeyboardOrientation
        {
            get => (KeyboardOrientation)GetValue(KeyboardOrientationProperty);
            set => SetValue(KeyboardOrientationProperty, value);
        }

        #endregion
        /// <summary>
        /// Example: width 800 is wider than 700, so the threshold becomes 595 + 350 = 945 and the
        /// radio buttons do not fit; width 650 keeps the threshold at 595 and they fit.
        /// </summary>
        double PageWidth
        {
            get => pageWidth;
            set
            {
                if (pageWidth != value)
                {
                    pageWidth = value;

                    IsPageWider = pageWidth > 700;
                    double widthOfRestToolbarItems = ToolbarWidthWhereIsNoSpaceForRadiobutton;
                    if (IsPageWider)
                    {
                        // Width for all "non-warehouse-radiobutton" in ToolbarItem, 350 - "random" number
                        widthOfRestToolbarItems += 350;
                    }

                    IsInToolbarSpaceForWarehouseRadiobuttons = PageWidth >= widthOfRestToolbarItems;

                    // PageSizeChanged sets the width before the height, so this uses the previous
                    // height; the PageHeight setter recomputes the orientation once the new height
                    // is known.
                    KeyboardOrientation = pageWidth > PageHeight ? KeyboardOrientation.Horizontal : KeyboardOrientation.Vertical;
                    // Button layout depends only on IsPageWider, so it is refreshed only on width
                    // changes.
                    SetButtonsAtDocumentItems();
                }
            }
        }

        double PageHeight
        {
            get => pageHeight;
            set
            {
                if (pageHeight != value)
                {
                    pageHeight = value;

                    IsPageHigher = pageHeight > HeightBreakpoint;

                    KeyboardOrientation = PageWidth > pageHeight ? KeyboardOrientation.Horizontal : KeyboardOrientation.Vertical;
                }
            }
        }

        CashBoxPageViewModel ViewModel { get; }

        public CashBoxPage()
        {
            // The title is resolved before InitializeComponent, and the event subscription after
            // it, so SetFocusToSearchEntry can reach StockItemsSearchEntry.
            Title = ContainerProvider.Resolve<IPageTitleService>().GetPageTitle(nameof(CashBoxPage));
            InitializeComponent();
            focusedToSearchEntryToken = EventSystem.Subscribe<FocusedToSearchEntryEvent>(SetFocusToSearchEntry);
            #region Binding
            // These bindings target same-named properties on the binding context; the orientation
            // only flows from page to view model, while the other flags are two-way.
            SetBinding(KeyboardOrientationProperty, new Binding(nameof(KeyboardOrientation), BindingMode.OneWayToSource));
            SetBinding(IsPageWiderProperty, new Binding(nameof(IsPageWider), BindingMode.TwoWay));
            SetBinding(IsPageHigherProperty, new Binding(nameof(IsPageHigher), BindingMode.TwoWay));
            SetBinding(IsInToolbarSpaceForWarehouseRadiobuttonsProperty, new Binding(nameof(IsInToolbarSpaceForWarehouseRadiobuttons), BindingMode.TwoWay));
            SizeChanged += PageSizeChanged;
            KeyboardOutputLabel.PropertyChanged += OnKeyboardOutputLabelPropertyChanged;
            #endregion

            ChildClearInstances = new List<IClearInstance>();

            // The binding context is checked here, right after InitializeComponent, so a context
            // assigned later is neither registered for cleanup nor stored as ViewModel.
            if (BindingContext is IClearInstance vm)
            {
                ChildClearInstances.Add(vm);
            }

            if (BindingContext is CashBoxPageViewModel cashBoxPageViewModel)
            {
                ViewModel = cashBoxPageViewModel;
                ViewModel.ScrollToAction = ScrollToAction;
            }
        }

        /// <summary>
        /// Every item is scrolled to the top, but only items with no parent (null or empty
        /// ParentItemId) are also highlighted.
        /// </summary>
        void ScrollToAction(DocumentItem item)
        {
            DocumentItemsListView.ScrollTo(item, position: ScrollToPosition.Start);

            if ((item.ParentItemId ?? System.Guid.Empty).IsEmpty())
            {
                SetItemTemporarilySelected(item);
            }
        }

        private async void OnKeyboardOutputLabelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Label.Text))
            {
                // The short delay lets the label re-measure its width after the text changes
                // before the scroll offset is computed.
                await Task.Delay(50);
                if (IsKeyboardOutputScrollable())
                {
                    // Scrolls to the right end so the newest characters stay visible; for example,
                    // a 500 wide label in a 300 wide view gives offset 200.
                    double offset = KeyboardOutputLabel.Width - KeyboardOutputScrollView.Width;
                    await KeyboardOutputScrollView.ScrollToAsync(offset, 0, false);
                }
            }
        }

        private void PageSizeChanged(object sender, System.EventArgs e)
        {
            PageWidth = Width;
            PageHeight = Height;
        }

        /// <summary>
        /// The selection is cleared on the main thread roughly 900 ms later (500 ms, then 400 ms),
        /// unless the view model's item state is SelectedForChange at that moment.
        /// </summary>
        private void SetItemTemporarilySelected(DocumentItem documentItem)
        {
            scrollCancellationTokenSource?.Cancel();
            scrollCancellationTokenSource = new CancellationTokenSource();

            // Task for unselect DocumentItem
            Task.Run(() => Task.Delay(500, scrollCancellationTokenSource.Token)
                .ContinueWith(async task =>
                {
                    await Task.Delay(400);
                    if (ViewModel != null && ViewModel.DocumentItemState != DocumentItemState.SelectedForChange)
                    {
                        Device.BeginInvokeOnMainThread(() => DocumentItemsListView.SelectedItem = null);
                    }
                }), scrollCancellationTokenSource.Token).ContinueWith(async task =>
                {
                    if (scrollCancellationTokenSource.IsCancellationRequested == false)
                    {
                        scrollCancellationTokenSource?.Cancel();
                    }
                    return true;
                });
        }    

        /// <summary>
        /// On wide pages the return button is hidden and the delete button spans both columns; on
        /// narrow pages each gets one column.
        /// </summary>
        private void SetButtonsAtDocumentItems()
        {
            ReturnToCashBoxBtn.IsVisible = !IsPageWider;
            DeletBtnAtDocumentItems.SetValue(Grid.ColumnSpanProperty, IsPageWider ? 2 : 1);
        }

        /// <summary>
        /// Set focus to searchEntry after push page into stack
        /// Focus is (500ms after PopAsync,PushAsync action is complete) 
        /// set only if action in finished (Task.ContinueWith(OnlyOnRanToCompletion))
        /// </summary>
        public void SetFocusToSearchEntry()
        {
            // The continuation is scheduled on the caller's synchronization context, so Focus runs
            // on the thread that raised the event.
            Task.Delay(500).ContinueWith(a =>
            {
                StockItemsSearchEntry.Focus();
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Switches the soft input mode back to resize when the page is left.
            DependencyService.Get<IApplicationService>().SetSoftInputModeResize();
        }

        /// <summary>
        /// Check, if keyboard output label have/haven't  a horizontal scrollbar width
        /// </summary>
        private bool IsKeyboardOutputScrollable()
        {
            // Counts the scroll view's left and right padding together with the label width.
            return KeyboardOutputScrollView.Width < KeyboardOutputLabel.Width +
                KeyboardOutputScrollView.Padding.Left + KeyboardOutputScrollView.Padding.Right;
        }

        protected override void OnBindingContextChanged()
        {
            if (this.BindingContext is null)
            {
                // On UWP the method returns early, so a null binding context keeps the toolbar
                // items and base.OnBindingContextChanged is not called.
                if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.UWP)
                {
                    return;
                }

                ToolbarItems.Clear();
            }

            base.OnBindingContextChanged();
        }


        /// <summary>
        /// Child instances are cleared first; the list is then set to null, and the event token,
        /// size handler, label handler and view model callback are released.
        /// </summary>
        public void ClearInstance()
        {
            foreach (var child in ChildClearInstances)
            {
                child.ClearInstance();
            }
            ChildClearInstances = null;
            EventSystem.Unsubscribe<FocusedToSearchEntryEvent>(focusedToSearchEntryToken);
            SizeChanged -= PageSizeChanged;
            KeyboardOutputLabel.PropertyChanged -= OnKeyboardOutputLabelPropertyChanged;
            ViewModel.ScrollToAction = null;
        }

        /// <summary>
        /// Assigned once in the constructor and kept only so ClearInstance can unsubscribe.
        /// </summary>
        readonly SubscriptionToken focusedToSearchEntryToken;

        /// <summary>
        /// Holds the binding context when it implements IClearInstance, so clearing the page also
        /// clears its view model.
        /// </summary>
        public List<IClearInstance> ChildClearInstances { get; set; }
    }
}
