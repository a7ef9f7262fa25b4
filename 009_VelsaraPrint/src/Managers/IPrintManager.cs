/*
 * Declares a manager that turns a data container into printable bytes through a settable
 * BasePrinter, with Init supplying the culture and application locale.
 */
using Velsara.Common.Constants.Enums;
using Velsara.Common.Interfaces;
using Velsara.Print.Printers;
using System.Collections.Generic;
using System.Globalization;

namespace Velsara.Print.Managers
{
   public interface IPrintManager<TDataContainer> where TDataContainer : IPrintDataContainer
   {
      BasePrinter Printer { get; set; }
      IEnumerable<byte> GetPrintableData(TDataContainer document);
      void Init(CultureInfo cultureInfo, AlredorApplicationLocaleEnum alredorApplicationLocaleEnum);
   }
}
