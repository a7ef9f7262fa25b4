/*
 * Field "S" carrying a transaction identifier. The request setter and the response parser both
 * keep TransactionUniqueIdentifier equal to FieldData.
 */
namespace Velsara.Terminals.Models.DataFields
{
    using Constants;
    using Utils;

    [FieldId(FieldIds.InvoiceNumber1Fid)]
    internal class InvoiceNumber1Field : DefinedDataField
    {
        /// <summary>
        /// The setter is public, and assigning it directly does not update FieldData or the bytes
        /// written.
        /// </summary>
        internal string TransactionUniqueIdentifier { get; set; }

        internal void SetRequestValue(string transactionUniqueIdentifier)
        {
            TransactionUniqueIdentifier = transactionUniqueIdentifier;
            SetFieldData(transactionUniqueIdentifier);
        }

        internal override void SetResponseData(byte[] data)
        {
            base.SetResponseData(data);
            TransactionUniqueIdentifier = FieldData;
        }
    }
}
