/*
 * Reads a property value by name through reflection and throws when no property matches the given
 * binding flags.
 */
using System;
using System.Reflection;

namespace Velsara.Common.Extensions
{
    public static class TypeExtensions
    {
        #region Properties

        public static object GetPropertyWithValue(this Type type, string propertyName, 
            object instance, BindingFlags flags)
        {
            PropertyInfo statusPropInfo = type.GetProperty(propertyName, flags);
            if (statusPropInfo == null) { throw new NullReferenceException($"Property info of {type.Name}.{propertyName} is null"); }

            return statusPropInfo.GetValue(instance);
        }

        public static T GetPropertyWithValueAs<T>(this Type type, string propertyName, 
            object instance, BindingFlags flags) 
        {
            // A plain cast is used, so the stored value must already be a T and no conversion is
            // attempted.
            return (T)GetPropertyWithValue(type, propertyName, instance, flags);
        }

        #endregion

    }
}
