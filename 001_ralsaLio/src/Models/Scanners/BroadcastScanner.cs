/*
 * Scanner settings made of two strings, ScannerBroadcast and ScannerDataField. Type is fixed to
 * Broadcast and marked JsonIgnore, so Newtonsoft.Json output holds only the settings. Equality
 * compares both strings ordinally, with null matching null.
 */
using ralsaLio.Constants;
using Newtonsoft.Json;

namespace ralsaLio.Models.Scanners
{
    public class BroadcastScanner : ScannerBase<BroadcastScanner>
    {
        public string ScannerBroadcast { get; set; }

        public string ScannerDataField { get; set; }

        [JsonIgnore]
        public override ScannerTypeEnum Type => ScannerTypeEnum.Broadcast;
        
        protected override bool ScannerEquals(BroadcastScanner other)
        {
            return string.Equals(ScannerBroadcast, other.ScannerBroadcast) && string.Equals(ScannerDataField, other.ScannerDataField);
        }
    }
}
