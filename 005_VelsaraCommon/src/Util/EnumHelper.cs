using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Velsara.Common.Extensions;

namespace Velsara.Common.Util
{
    /// <summary> Helper class for enums. </summary>
    public static class EnumHelper
    {
        /// <summary> Gets the enum values as list from the enum type. </summary>
        /// <typeparam name="TEnum"> The enum type. </typeparam>
        /// <returns> List with enum values. </returns>
        public static List<TEnum> GetEnumValuesAsList<TEnum>() where TEnum : Enum
        {
            // Values come back sorted by their underlying numeric value, not in declaration order.
            return Enum.GetValues(typeof(TEnum))
                .Cast<TEnum>()
                .AsList();
        }

        /// <summary> Gets the enum values from the enum type. </summary>
        /// <typeparam name="TEnum"> The enum type. </typeparam>
        /// <returns> Collection with enum values. </returns>
        public static IEnumerable<TEnum> GetEnumValues<TEnum>() where TEnum : Enum
        {
            return Enum.GetValues(typeof(TEnum))
                .Cast<TEnum>();
        }

        /// <summary> Gets the enum value by description. </summary>
        /// <typeparam name="TEnum"> The enum type. </typeparam>
        /// <param name="description"> The description of the enum value. </param>
        /// <returns> value by description. </returns>
        public static TEnum GetValueByDescription<TEnum>(string description)
            where TEnum : Enum
        {
            // Description attributes are searched first across all fields, so a description that
            // equals another member's name resolves to the member carrying that description.
            Type type = typeof(TEnum);
            foreach (FieldInfo field in type.GetFields())
            {
                DescriptionAttribute descriptionAttribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;

                if (descriptionAttribute != null && descriptionAttribute.Description == description)
                    return (TEnum)field.GetValue(null);
            }

            // Fallback: exact, case-sensitive match on the member name.
            foreach (FieldInfo field in type.GetFields())
            {
                if (field.Name == description)
                    return (TEnum)field.GetValue(null);
            }

            // Thrown only when neither a description nor a member name matches.
            throw new ArgumentException("GetValueByDescription Not found.", "description");
        }
    }
}
