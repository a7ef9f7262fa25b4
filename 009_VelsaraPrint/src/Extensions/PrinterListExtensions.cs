/*
 * Numbers printers that share a FullName as 1, 2, 3 in enumeration order and leaves printers with
 * a unique name at null. For example, two printers with the same name get 1 and 2, while a printer
 * whose name is unique stays null.
 */
using Velsara.Print.Models;
using System.Collections.Generic;
using System.Linq;

namespace Velsara.Print.Extensions
{
   public static class PrinterListExtensions
   {
      public static void FillPrinterOrders(this IEnumerable<PrinterInfo> printerInfos)
      {
         // The sequence is materialised once, so the reset and the numbering act on the same
         // objects.
         List<PrinterInfo> toList = printerInfos.ToList();
         toList.ForEach(p => p.OrderNumber = null);

         foreach (IGrouping<string, PrinterInfo> group in toList.GroupBy(p => p.FullName))
         {
            if (group.Count() != 1)
            {
               var order = 1;
               foreach (PrinterInfo printerInfo in group)
               {
                  printerInfo.OrderNumber = order;
                  order++;
               }
            }
         }
      }
   }
}
