/*
 * Empty placeholder type for the SaleData member of a Nexo payment reply.
 */
namespace Velsara.Terminals.Models.Responses.Nexo
{
    public class SaleData
    {
    }
}
