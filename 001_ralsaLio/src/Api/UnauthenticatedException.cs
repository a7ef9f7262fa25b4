/*
 * An ApiException subtype whose constructor only passes the message to the base class.
 */
namespace ralsaLio.Api
{
    public class UnauthenticatedException : ApiException
    {
        public UnauthenticatedException(string message) : base(message)
        {
        }
    }
}
