/*
 * Internal contract that exposes and updates the last known version value.
 */
namespace ralsaLio.Xml
{
    internal interface IPohodaVersionProvider
    {
        PohodaVersion LastKnownPohodaVersion { get; }

        void SetLastKnowPohodaVersion(PohodaVersion pohodaVersion);
    }
}
