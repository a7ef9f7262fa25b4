// Stand-in for Prism's registration helpers for pages and dialogs.
using System;
using Prism.Navigation;
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    public static class ContainerRegistryExtensions
    {
        /// <summary>
        /// Makes the page reachable under the name in navigation URIs. The container builds the
        /// page itself, so the page type needs no registration of its own.
        /// </summary>
        public static void RegisterForNavigation(this IContainerRegistry containerRegistry, Type pageType, string name)
        {
            PageNavigationRegistry.Register(name, pageType);
        }

        /// <summary>
        /// The dialog is shown under its type name.
        /// </summary>
        public static void RegisterDialog<TView>(this IContainerRegistry containerRegistry)
        {
            DialogRegistry.Register(typeof(TView).Name, typeof(TView));
        }
    }
}
