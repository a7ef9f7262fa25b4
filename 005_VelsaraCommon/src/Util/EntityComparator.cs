using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Velsara.Common.Util
{
    /// <summary> Comparation of two entities. </summary>
    public class EntityComparator<T>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="EntityComparator{T}"/>
        /// so that methods can be called in a chained manner.
        /// </summary>
        /// <returns>
        /// A new instance of the <see cref="EntityComparator{T}"/>
        /// so that methods can be called in a chained manner.
        /// </returns>
        public static EntityComparator<T> Create()
        {
            return new EntityComparator<T>();
        }

        /// <summary>
        /// Holds either the included or the excluded properties, depending on the mode. Adding the
        /// same property twice has no effect.
        /// </summary>
        private readonly HashSet<PropertyInfo> properties = new HashSet<PropertyInfo>();
        /// <summary>
        /// Null until the first Include or Exclude call. After that the mode is fixed, and the
        /// other call throws.
        /// </summary>
        private bool? isIncludingPropertiesMode;

        /// <summary> Specifies comparing property. </summary>
        /// <typeparam name="TValue"> The compared property type. </typeparam>
        /// <param name="selector"> The selector. </param>
        /// <returns>EntityComparator with property comparing method.</returns>
        public EntityComparator<T> IncludeProperty<TValue>(Expression<System.Func<T, TValue>> selector)
        {
            // Only exclude mode fails this check; a fresh comparator has a null mode and passes.
            if (isIncludingPropertiesMode == false)
                throw new System.ArgumentException("Cannot both include and exclude properties.");

            isIncludingPropertiesMode = true;
            // The selector must be a direct property access (see ReflectionHelper).
            PropertyInfo property = ReflectionHelper.GetProperty(selector);
            properties.Add(property);

            return this;
        }

        /// <summary> Excludes the property. </summary>
        /// <typeparam name="TValue"> The compared property type. </typeparam>
        /// <param name="selector"> The selector. </param>
        /// <returns>EntityComparator with property comparing method.</returns>
        /// <exception cref="System.ArgumentException">Cannot both include and exclude properties</exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EntityComparator<T> ExcludeProperty<TValue>(Expression<System.Func<T, TValue>> selector)
        {
            if (isIncludingPropertiesMode == true)
                throw new System.ArgumentException("Cannot both include and exclude properties.");

            isIncludingPropertiesMode = false;
            PropertyInfo property = ReflectionHelper.GetProperty(selector);
            properties.Add(property);

            return this;
        }

        /// <summary> Equalses the specified first entity. </summary>
        /// <param name="first">The first entity.</param>
        /// <param name="second">The second entity.</param>
        /// <returns>true if entities are equal</returns>
        public bool Equals(T first, T second)
        {
            // Values are boxed and compared with Equals, so value types compare by value. An empty
            // property set gives true.
            return GetComparedProperties().All(p => Equals(p.GetValue(first), p.GetValue(second)));
        }

        private IEnumerable<PropertyInfo> GetComparedProperties()
        {
            // Include mode compares only the listed properties. A null mode or exclude mode
            // compares every public instance property except the listed ones.
            if (isIncludingPropertiesMode.HasValue && isIncludingPropertiesMode.Value)
                return properties;

            // GetRuntimeProperties also returns non-public and static members; this filter keeps
            // public instance getters only.
            return
                typeof(T).GetRuntimeProperties()
                    .Where(p => !p.GetMethod.IsStatic && p.GetMethod.IsPublic)
                    .Where(p => !properties.Any(e => e.Module == p.Module && e.MetadataToken == p.MetadataToken));
        }
    }
}
