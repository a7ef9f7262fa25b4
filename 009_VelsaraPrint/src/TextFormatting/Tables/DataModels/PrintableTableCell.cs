/*
 * Holds one cell's text and optional printer bytes; when RawData is set, it is emitted instead of
 * the encoded Data.
 */
using System.Collections.Generic;

namespace Velsara.Print.TextFormatting.Tables.DataModels
{
    public class PrintableTableCell
    {
        public string Data { get; set; }

        public IEnumerable<byte> RawData { get; set; }
    }
}
