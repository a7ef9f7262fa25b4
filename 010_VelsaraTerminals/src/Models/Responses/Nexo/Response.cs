/*
 * Status block of a Nexo reply: the result, the error condition and additional text, all kept as
 * strings.
 */
namespace Velsara.Terminals.Models.Responses.Nexo
{
    public class Response
    {
        public string Result { get; set; }
        public string ErrorCondition { get; set; }
        public string AdditionalResponse { get; set; }
    }
}
