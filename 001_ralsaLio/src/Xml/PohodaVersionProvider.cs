/*
 * Holds the most recently supplied version object, null until one is set.
 */
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Xml
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public class PohodaVersionProvider : IPohodaVersionProvider
    {
        public PohodaVersion LastKnownPohodaVersion { get; private set; }

        /// <summary>
        /// Null arguments are ignored, so the previous value is kept.
        /// </summary>
        public void SetLastKnowPohodaVersion(PohodaVersion pohodaVersion)
        {
            if (pohodaVersion == null)
            {
                return;
            }

            LastKnownPohodaVersion = pohodaVersion;
        }
    }
}
