/*
 * Application release kinds: Dev, Beta and Store, numbered 0 to 2.
 */
namespace ralsaLio.Constants
{
    public enum ApplicationVersionEnum
    {
        Dev,
        Beta,
        Store,
    }
}
