// Stand-in for Prism.Forms' IPlatformInitializer: the platform head's registrations, run by
// PrismApplication between RegisterRequiredTypes and RegisterTypes.
using Prism.Ioc;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
