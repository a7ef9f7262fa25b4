using System;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Extensions
{
    public static class PrinterExtensions
    {
        /// <summary>
        /// Vrati tiskarny serazene podle Alias
        /// </summary>
        /// <param name="printers"></param>
        /// <returns></returns>
        public static IOrderedEnumerable<Printer> GetPrintersOrderedByAlias(this IEnumerable<Printer> printers)
        {
            // Sorting uses the current UI culture, so the order of aliases can differ between
            // languages.
            return printers.OrderBy(x => x.Alias, StringComparer.CurrentCulture);
        }
    }
}
