/*
 * Holds an error code and its message text as two public fields.
 */
namespace ralsaLio.Ares
{
    internal class AresError
    {
        public string ErrorCode;

        public string ErrorString;
    }
}
