/*
 * Card number field "P".
 */
namespace Velsara.Terminals.Models.DataFields
{
    using Constants;
    using Utils;

    [FieldId(FieldIds.PrimaryAccountNumberFid)]
    internal class PrimaryAccountNumberField : DefinedDataField
    {
        internal string PrimaryAccountNumber { get; private set; }

        /// <summary>
        /// Sets only FieldData. PrimaryAccountNumber is filled only when a response is parsed.
        /// </summary>
        internal void SetRequestValue(string primaryAccountNumber)
        {
            SetFieldData(primaryAccountNumber);
        }

        internal override void SetResponseData(byte[] data)
        {
            base.SetResponseData(data);
            PrimaryAccountNumber = FieldData;
        }
    }
}
