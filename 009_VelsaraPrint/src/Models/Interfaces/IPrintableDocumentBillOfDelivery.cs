namespace Velsara.Print.Models.Interfaces
{
   /// <summary>
   /// Documents printed as a bill of delivery.
   /// </summary>
   public interface IPrintableDocumentBillOfDelivery
   {
   }
}
