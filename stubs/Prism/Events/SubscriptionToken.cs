// Stand-in for Prism.Core's SubscriptionToken: identifies one subscription for Unsubscribe and
// Contains.
namespace Prism.Events
{
    public sealed class SubscriptionToken
    {
        internal SubscriptionToken()
        {
        }
    }
}
