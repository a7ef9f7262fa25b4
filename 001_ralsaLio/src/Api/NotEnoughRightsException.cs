/*
 * An ApiException subtype whose constructor only forwards the message to the base class.
 */
namespace ralsaLio.Api
{
    public class NotEnoughRightsException : ApiException
    {
        public NotEnoughRightsException(string message) : base(message)
        {
        }
    }
}
