/*
 * Common outcome of a terminal operation. Response joins the message, the code in parentheses when
 * present, and a final period: message M with code 05 gives "M (05).", and M with no code gives
 * "M.".
 */
using Velsara.Common.Extensions;

namespace Velsara.Terminals.Models.Results
{
    public class TerminalResult
    {
        public bool Timeouted { get; internal set; }
        public bool Success { get; internal set; }
        internal string ResponseCode { get; set; }
        internal string ResponseMessage { get; set; }
        public string Response => ResponseMessage + GetResponseCode() + ".";

        private string GetResponseCode()
        {
            if (ResponseCode.IsNullOrEmpty()) { return string.Empty; }
            return " (" + ResponseCode + ")";
        }
    }
}
