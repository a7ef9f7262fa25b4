// Stand-in for Prism.Forms' IPageBehaviorFactory: adds the stand-in's behaviours to the pages
// navigation creates.
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public interface IPageBehaviorFactory
    {
        void ApplyPageBehaviors(Page page);
    }
}
