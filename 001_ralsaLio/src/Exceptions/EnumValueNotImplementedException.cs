/*
 * Generic exception naming an enum type and value: for example, MyEnum.B yields "MyEnum.B is not
 * implemented."; an undefined value prints as its number.
 */
using System;

namespace ralsaLio.Exceptions
{
    public class EnumValueNotImplementedException<TEnum> : Exception where TEnum : Enum
    {
        public EnumValueNotImplementedException(TEnum enumValue) : base(string.Format("{0}.{1:G} is not implemented.", typeof(TEnum).Name, enumValue))
        {
        }
    }
}
