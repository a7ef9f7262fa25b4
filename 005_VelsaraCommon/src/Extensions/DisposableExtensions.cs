/*
 * Disposes every property value and then every field value of an object whose declared type is
 * IDisposable, found by reflection on its runtime type, and clears each member it can set. Members
 * already disposed or whose accessors throw are skipped so the loop goes on. Any other exception
 * from Dispose stops the loop.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Velsara.Common.Extensions
{
    public static class DisposableExtensions
    {
        public static void DisposeAllDisposableMembers(this IDisposable disposable)
        {
            var type = disposable.GetType();

            foreach (var pi in type.GetRuntimeProperties().Where(x => typeof(IDisposable).IsAssignableFrom(x.PropertyType)))
            {
                try
                {
                    // A null member value fails the pattern match and is left alone.
                    if (pi.GetValue(disposable) is IDisposable d)
                    {
                        d.Dispose();
                        // Read-only properties are not set to null; a TargetInvocationException
                        // from a setter is swallowed so the loop continues.
                        if (pi.CanWrite)
                            pi.SetValue(disposable, null);
                    }
                }
                catch (ObjectDisposedException)
                {
                }
                catch (TargetInvocationException)
                {
                }
            }

            // A field can hold the same object a property already disposed. That second Dispose
            // call then runs again or throws ObjectDisposedException, which is swallowed.
            foreach (var fi in type.GetRuntimeFields().Where(x => typeof(IDisposable).IsAssignableFrom(x.FieldType)))
            {
                try
                {
                    if (fi.GetValue(disposable) is IDisposable d)
                    {
                        d.Dispose();
                        fi.SetValue(disposable, null);
                    }
                }
                catch (ObjectDisposedException)
                {
                }
                catch (TargetInvocationException)
                {
                }
            }
        }
    }
}
