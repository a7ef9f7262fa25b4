/*
 * Adds a Set extension that replaces any existing values of a request header with a single value
 * instead of appending to them.
 */
using System.Net.Http.Headers;

namespace ralsaLio.Api
{
    public static class HttpRequestHeadersExtensions
    {
        public static void Set(this HttpRequestHeaders headers, string name, string value)
        {
            if (headers.Contains(name))
            {
                headers.Remove(name);
            }
            headers.Add(name, value);
        }
    }
}
