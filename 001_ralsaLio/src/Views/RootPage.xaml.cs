/*
 * Publishes the page's current detail page to its binding context: whenever Detail changes, the
 * page copies it into a bindable NavigationMenu property, which a binding pushes into the
 * context's NavigationMenu member.
 */
using ralsaLio.Resources;
using ralsaLio.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    using System.ComponentModel;
    using ralsaLio.Controls;
    using ralsaLio.Utils.Attributes;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class RootPage : MasterDetailPage
    {
        public static readonly BindableProperty NavigationMenuProperty =
            BindableProperty.Create(nameof(NavigationMenu), typeof(NavigationMenu), typeof(RootPage), default(NavigationMenu), BindingMode.OneWay);

        public NavigationMenu NavigationMenu
        {
            get => (NavigationMenu)GetValue(NavigationMenuProperty);
            set => SetValue(NavigationMenuProperty, value);
        }

        public RootPage()
        {
            InitializeComponent();
            // OneWayToSource means the context receives this page's value and never feeds one
            // back.
            this.SetBinding(NavigationMenuProperty, nameof(NavigationMenu), BindingMode.OneWayToSource);
            this.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Detail))
            {
                // The "as" cast yields null when the new detail is not a NavigationMenu, so the
                // context's value is cleared.
                this.NavigationMenu = Detail as NavigationMenu;
            }
        }       
    }
}
