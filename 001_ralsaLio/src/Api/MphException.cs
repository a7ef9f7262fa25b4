using System.Collections.Generic;

namespace ralsaLio.Api
{
    /// <summary>
    /// Error payload carried by a failed MphResponse.
    /// </summary>
    public class MphException
    {
        /// <summary>
        /// Error message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Exception type on server.
        /// </summary>
        public ErrorCode? ExceptionType { get; set; }

        /// <summary>
        /// Validation errors read from ServiceStackError
        /// </summary>
        public Dictionary<string, List<string>> ModelState { get; set; }
    }
}
