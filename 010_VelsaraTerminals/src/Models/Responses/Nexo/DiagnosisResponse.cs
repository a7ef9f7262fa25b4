/*
 * Holds the Response status block of a Nexo diagnosis reply.
 */
namespace Velsara.Terminals.Models.Responses.Nexo
{
    public class DiagnosisResponse
    {
        public Response Response { get; set; }
    }
}
