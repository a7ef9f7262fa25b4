/*
 * Reads enum descriptions from DescriptionAttribute, including the localized subclass, and
 * converts a value of one enum type to another by its number.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Velsara.Common.Extensions
{
    public static class EnumExtensions
    {
        public static string GetDescription<TEnum>(this TEnum enumValue)
            where TEnum : struct
        {
            // The member field is found by the value's name. An attribute derived from
            // DescriptionAttribute also matches, and its overridden Description is what gets
            // returned.
            var attr = enumValue.GetType()
                .GetField(enumValue.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .SingleOrDefault() as DescriptionAttribute;

            // With no attribute, the member name itself is returned.
            return (attr != null) ? attr.Description : enumValue.ToString();
        }
        
        public static bool TryConvertToEnum<TSourceEnum, TTargetEnum>(this TSourceEnum sourceValue, out TTargetEnum resultValue)
            where TSourceEnum : Enum
            where TTargetEnum : Enum
        {
            bool tryResult = false;
            resultValue = default(TTargetEnum);

            TypeCode typeCode = sourceValue.GetTypeCode();
            // The value is changed to its underlying integral type so that the check below
            // compares numbers, not enum types. For example, a source value of 3 succeeds only if
            // the target enum defines a member equal to 3.
            object sourceValueChanged = Convert.ChangeType(sourceValue, typeCode);

            if (Enum.IsDefined(typeof(TTargetEnum), sourceValueChanged))
            {
                resultValue = (TTargetEnum)Enum.ToObject(typeof(TTargetEnum), sourceValueChanged);

                tryResult = true;
            }

            return tryResult;
        }

        public static bool TryConvertToEnum<TSourceEnum, TTargetEnum>(this TSourceEnum sourceValue, TTargetEnum defaultValue, out TTargetEnum resultValue)
            where TSourceEnum : Enum 
            where TTargetEnum : Enum
        {
            // On failure resultValue is default(TTargetEnum), which is replaced here by the
            // caller's default while false is still returned.
            bool tryResult = TryConvertToEnum(sourceValue, out resultValue);

            if (!tryResult)
            {
                resultValue = defaultValue;
            } 

            return tryResult;
        }
    }
}
