/*
 * Result of generating a table: Data holds the plain-text layout and RawData the matching printer
 * byte stream, with the same padding.
 */
namespace Velsara.Print.TextFormatting.Tables.DataModels
{
    public class PrintableTablePrintData
    {
        public string Data { get; set; }

        public System.Collections.Generic.IEnumerable<byte> RawData { get; set; }

        public PrintableTablePrintData(string data, System.Collections.Generic.IEnumerable<byte> rawData)
        {
            Data = data;
            RawData = rawData;
        }
    }
}
