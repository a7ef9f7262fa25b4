// Stands in for 002's DroidWrapperHandlersProvider: no extra wrapper handlers for weak events.
using System;
using System.Collections.Generic;
using ralsaLio.Events.WeakEvents;

namespace Host.Droid
{
    public class HostWrapperHandlersProvider : IWrapperHandlersProvider
    {
        public Dictionary<Type, Func<WeakReference, object>> GetWrapperHandlers()
        {
            return new Dictionary<Type, Func<WeakReference, object>>();
        }
    }
}
