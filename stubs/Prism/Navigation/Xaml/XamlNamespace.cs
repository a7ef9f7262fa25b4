// Part of the Prism stand-in: keeps the namespace Prism.Navigation.Xaml, which 001 imports
// without using anything from it.
namespace Prism.Navigation.Xaml
{
    internal static class XamlNamespace
    {
    }
}
