// Stand-in for Prism's NavigationParameters.
using Prism.Common;

namespace Prism.Navigation
{
    public class NavigationParameters : ParametersBase, INavigationParameters
    {
    }
}
