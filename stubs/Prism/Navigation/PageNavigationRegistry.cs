// Stand-in for Prism's PageNavigationRegistry: the page types known by their navigation names.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Navigation
{
    public static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, Type> pageTypes = new Dictionary<string, Type>();

        internal static void Register(string name, Type pageType)
        {
            lock (pageTypes)
            {
                pageTypes[name] = pageType;
            }
        }

        /// <summary>
        /// Null for a name that was never registered.
        /// </summary>
        public static Type GetPageType(string name)
        {
            lock (pageTypes)
            {
                return pageTypes.TryGetValue(name, out Type pageType) ? pageType : null;
            }
        }

        /// <summary>
        /// The name the type was registered under, else its class name.
        /// </summary>
        internal static string GetPageNavigationName(Type pageType)
        {
            lock (pageTypes)
            {
                return pageTypes.FirstOrDefault(p => p.Value == pageType).Key ?? pageType.Name;
            }
        }
    }
}
