using System;
using System.Linq;
using System.Reflection;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.ViewModels.BaseViewModels;
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    /// <summary>
    /// This custom TabbedPage considers the fact there is a Page per tab in the app and each page is associated with a particular ViewModel of the Tab.
    /// The Association between the Pages and ViewModels is done via "BindViewModelToViewAttribute". Each ViewModel must have this attribute.
    /// </summary>
    public class TabbedPageWithAutoTabAssociation : ExtendedTabbedPage
    {
        /// <summary>
        /// Setup binding property to indicate the TabPageCollection source collection content (as list of ViewModels)
        /// has been initialized and the Tab Pages can be associated with the ViewModels.
        /// </summary>
        public static readonly BindableProperty IsTabPageCollectionInitializedProperty =
            BindableProperty.Create(nameof(IsTabPageCollectionInitialized), typeof(bool), typeof(TabbedPageWithAutoTabAssociation), false, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnIsTabPageCollectionInitializedPropertyChanged));

        /// <summary>
        /// Setting this to false does nothing; only a change to true triggers association.
        /// </summary>
        public bool IsTabPageCollectionInitialized
        {
            get => (bool)GetValue(IsTabPageCollectionInitializedProperty);
            set => SetValue(IsTabPageCollectionInitializedProperty, value);
        }

        public TabbedPageWithAutoTabAssociation()
        {
            // Initial CurrentPage setting to at least some value to avoid multiple algo defaulting tricks during page display.
            // The right tab will be selected upon ActiveTabViewModel property value when changed from VM.

            CurrentPage = new Page();

            // The bindable property is bound to a same-named property on the binding context, so
            // the view model drives when pages are built.
            this.SetBinding(IsTabPageCollectionInitializedProperty, nameof(IsTabPageCollectionInitialized));

            BindingContextChanged += OnBindingContextChanged;
        }

        /// <summary>
        /// Handler to execute the Pages to ViewModels association once the Page property gets populated.
        /// </summary>
        /// <param name="bindable">The tabbed page whose property changed.</param>
        /// <param name="oldvalue">Value before the event. Not used.</param>
        /// <param name="newvalue">The value after the event.</param>
        private static void OnIsTabPageCollectionInitializedPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Ready also to accept more Tab Pages being added while the Tabbed Page is active.
            if ((bool)newvalue) ((TabbedPageWithAutoTabAssociation)bindable).AssociateViewModels();
        }

        // BindableProperty for ActiveTabViewModel to reflect the ActiveTabViewModel from VM
        public static readonly BindableProperty ActiveTabViewModelProperty =
            BindableProperty.Create(nameof(ActiveTabViewModel), typeof(ViewModelBase), typeof(ExtendedTabbedPage), null, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnActiveTabViewModelPropertyChanged));

        /// <summary>
        /// Pages must already be built for a change here to select a tab; a value set earlier is
        /// not reapplied after association.
        /// </summary>
        public ViewModelBase ActiveTabViewModel
        {
            get => (ViewModelBase)GetValue(ActiveTabViewModelProperty);
            set => SetValue(ActiveTabViewModelProperty, value);
        }

        /// <summary>
        /// Handler to respond for ActiveTabViewModel property changes and select the proper tab.
        /// </summary>
        /// <param name="bindable">The tabbed page whose property changed.</param>
        /// <param name="oldvalue">The value before the event. Not used.</param>
        /// <param name="newvalue">The value after the event with the new ViewModel value.</param>
        private static void OnActiveTabViewModelPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // The cast uses the base type, matching the owner type the property was registered
            // with.
            var tabbedPage = (ExtendedTabbedPage)bindable;
            // A null active view model leaves the current tab unchanged.
            if (newvalue == null) return;
            foreach (Page page in tabbedPage.Children)
            {
                // Matching is by reference, so the active view model must be the same instance
                // held in TabPageCollection; an equal copy selects nothing.
                if (ReferenceEquals(page.BindingContext, newvalue) && !ReferenceEquals(tabbedPage.CurrentPage, page))
                {
                    tabbedPage.CurrentPage = page;
                    return;
                }
            }
        }

        /// <summary>
        /// Handles the BindingContextChanged event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            // This will re-associate ViewModel-View pages every time Real ViewModel gets changed by holding Parent ViewModel constant. The case is potentially possible if BindingContext enforced.
            // The common case is when the VM is changed from null to existing instance of Parent VM and the association needs to happen.

            if (IsTabPageCollectionInitialized) AssociateViewModels();
        }

        /// <summary>
        /// Associates the ViewModels of the Tabs with pages.
        /// </summary>
        protected virtual void AssociateViewModels()
        {
            // Without a parent view model nothing is rebuilt and the existing tabs stay as they
            // are.
            if (!(BindingContext is IParentViewModel<ViewModelBase> parentViewModel)) return;

            // Old pages are dropped first so a repeated association, from either the flag or a
            // context change, never leaves duplicate tabs.
            Children.Clear();

            foreach (ViewModelBase childViewModel in parentViewModel.TabPageCollection)
            {
                var attr = childViewModel.GetType().GetCustomAttribute<BindViewModelToViewAttribute>(false);

                // A tab view model without the attribute stops the whole rebuild, leaving only the
                // pages added so far.
                if (attr == null)
                    throw new ArgumentException("Class " + childViewModel.GetType().FullName + " must have BindViewModelToViewAttribute declared.");

                // Each tab gets a fresh page from the attribute's view type, which needs a public
                // parameterless constructor and must derive from Page, or the cast fails.
                var page = (Page)Activator.CreateInstance(attr.ViewType);
                page.BindingContext = childViewModel;

                // The parent link is set only when both sides support it; otherwise the tab page
                // keeps no parent reference.
                if (childViewModel is ViewModels.Interfaces.ITabPageViewModel tabPageViewModel && parentViewModel is ViewModelWithBusyFlagSupportBase viewModelWithBusyFlagSupportBase)
                {
                    tabPageViewModel.ParentViewModel = viewModelWithBusyFlagSupportBase;
                }

                Children.Add(page);
            }
        }
    }
}
