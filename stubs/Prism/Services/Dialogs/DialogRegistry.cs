// Part of the Prism stand-in: the dialog view types known by name.
using System;
using System.Collections.Generic;

namespace Prism.Services.Dialogs
{
    internal static class DialogRegistry
    {
        private static readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>();

        public static void Register(string name, Type viewType)
        {
            lock (viewTypes)
            {
                viewTypes[name] = viewType;
            }
        }

        public static Type GetViewType(string name)
        {
            lock (viewTypes)
            {
                return viewTypes.TryGetValue(name, out Type viewType)
                    ? viewType
                    : throw new KeyNotFoundException($"No dialog is registered under the name '{name}'.");
            }
        }
    }
}
