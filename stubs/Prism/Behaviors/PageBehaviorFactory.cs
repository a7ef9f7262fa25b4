// Stand-in for Prism.Forms' PageBehaviorFactory.
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class PageBehaviorFactory : IPageBehaviorFactory
    {
        /// <summary>
        /// A NavigationPage gets the behaviour that tells the pages when the system back button
        /// pops one.
        /// </summary>
        public void ApplyPageBehaviors(Page page)
        {
            if (page is NavigationPage)
            {
                page.Behaviors.Add(new NavigationPageSystemGoBackBehavior());
            }
        }
    }
}
