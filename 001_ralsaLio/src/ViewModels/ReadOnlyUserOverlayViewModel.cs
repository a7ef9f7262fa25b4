/*
 * Gives an overlay the current user's read-only status, looked up from the container service on
 * each read, and a fixed localized insufficient-rights text.
 */
using ralsaLio.Api.Services;
using ralsaLio.Providers;
using ralsaLio.Resources;

namespace ralsaLio.ViewModels
{
    public class ReadOnlyUserOverlayViewModel
    {
        public bool IsReadOnlyUser => ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;
        public string Text => Strings.InsufficientRights;

        public ReadOnlyUserOverlayViewModel()
        {

        }
    }

}
