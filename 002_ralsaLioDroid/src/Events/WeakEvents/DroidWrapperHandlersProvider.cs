/*
 * Supplies the Android table of wrapper factories, mapping a type to a function that takes a
 * WeakReference. The table is empty, so no wrappers are registered, and each call builds a new
 * dictionary.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;

using ralsaLio.Events.WeakEvents;

namespace ralsaLio.Droid.Events.WeakEvents
{
    public class DroidWrapperHandlersProvider : IWrapperHandlersProvider
    {
        public Dictionary<Type, Func<WeakReference, object>> GetWrapperHandlers()
        {
            return new Dictionary<Type, Func<WeakReference, object>>()
            {

            };
        }
    }
}
