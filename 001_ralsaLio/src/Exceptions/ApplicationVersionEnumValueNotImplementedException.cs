/*
 * Reports an unsupported application version by passing the value of ApplicationVersion.GetVersion
 * to the generic enum base, which builds the message.
 */
using ralsaLio.Constants;

namespace ralsaLio.Exceptions
{
    public class ApplicationVersionEnumValueNotImplementedException : EnumValueNotImplementedException<ApplicationVersionEnum>
    {
        public ApplicationVersionEnumValueNotImplementedException() : base(ApplicationVersion.GetVersion())
        {
        }
    }
}
