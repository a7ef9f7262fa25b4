/*
 * Maps types to factories that build handler objects from a WeakReference.
 */
using System;
using System.Collections.Generic;

namespace ralsaLio.Events.WeakEvents
{
    public interface IWrapperHandlersProvider
    {
        Dictionary<Type, Func<WeakReference, object>> GetWrapperHandlers();
    }
}
