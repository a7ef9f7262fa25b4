/*
 * Field "i" holding a sequence ID. A response of exactly nine bytes is split into three
 * three-digit numbers for shift, batch and sequence.
 */
namespace Velsara.Terminals.Models.DataFields
{
    using Constants;
    using Utils;

    [FieldId(FieldIds.SequenceIdFid)]
    internal class SequenceIdField : DefinedDataField
    {
        internal int ShiftNumber { get; private set; }

        internal int BatchNumber { get; private set; }

        internal int SequenceNumber { get; private set; }

        internal void SetRequestValue(string sequenceId)
        {
            SetFieldData(sequenceId);
        }

        internal override void SetResponseData(byte[] data)
        {
            base.SetResponseData(data);
            // Any other length keeps FieldData but leaves all three numbers at 0.
            if(data.Length != 9)
            {
                return;
            }
            // Example: "012345007" gives shift 12, batch 345 and sequence 7. "000" trims to an
            // empty string, so TryParse fails and the value is 0.
            int.TryParse(FieldData.Substring(0, 3).TrimStart('0'), out var shiftNumber);
            ShiftNumber = shiftNumber;
            int.TryParse(FieldData.Substring(3, 3).TrimStart('0'), out var batchNumber);
            BatchNumber = batchNumber;
            int.TryParse(FieldData.Substring(6, 3).TrimStart('0'), out var sequenceNumber);
            SequenceNumber = sequenceNumber;
        }
    }
}
