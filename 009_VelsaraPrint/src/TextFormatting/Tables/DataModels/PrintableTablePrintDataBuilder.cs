/*
 * Two accumulators filled in parallel while a table is generated, text in StringDataBuilder and
 * printer bytes in RawDataBuilder, later wrapped into PrintableTablePrintData.
 */
using System.Collections.Generic;
using System.Text;

namespace Velsara.Print.TextFormatting.Tables.DataModels
{
    public class PrintableTablePrintDataBuilder
    {
        public StringBuilder StringDataBuilder { get; set; }

        public List<byte> RawDataBuilder { get; set; }

        public PrintableTablePrintDataBuilder()
        {
            StringDataBuilder = new StringBuilder();
            RawDataBuilder = new List<byte>();
        }
    }
}
