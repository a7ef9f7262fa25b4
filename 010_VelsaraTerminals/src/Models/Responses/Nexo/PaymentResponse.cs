/*
 * Nexo payment reply, holding its POI data, its sale data and its Response status block.
 */
namespace Velsara.Terminals.Models.Responses.Nexo
{
    public class PaymentResponse
    {
        public POIData POIData { get; set; }
        public SaleData SaleData { get; set; }
        public Response Response { get; set; }
    }
}
