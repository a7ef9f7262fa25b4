// Part of the Prism stand-in: a page popped from a NavigationPage by the system back button (not
// by the navigation service) is left, the page below it reached, and the popped one destroyed.
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    internal class NavigationPageSystemGoBackBehavior : Behavior<NavigationPage>
    {
        protected override void OnAttachedTo(NavigationPage bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Popped += OnPopped;
        }

        protected override void OnDetachingFrom(NavigationPage bindable)
        {
            bindable.Popped -= OnPopped;
            base.OnDetachingFrom(bindable);
        }

        private void OnPopped(object sender, NavigationEventArgs e)
        {
            if (PageUtilities.TakePoppedByNavigationServiceMark(e.Page))
            {
                return;
            }

            var parameters = new NavigationParameters();
            PageUtilities.OnNavigatedFrom(e.Page, parameters);
            PageUtilities.OnNavigatedTo(((NavigationPage)sender).CurrentPage, parameters);
            PageUtilities.DestroyPage(e.Page);
        }
    }
}
