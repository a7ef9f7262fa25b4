/*
 * Response-only field "R" that exposes its ASCII data as ResponseCode. It has no request setter.
 */
namespace Velsara.Terminals.Models.DataFields
{
    using Constants;
    using Utils;

    [FieldId(FieldIds.ResponseCodeFid)]
    internal class ResponseCodeField : DefinedDataField
    {
        internal string ResponseCode { get; private set; }

        internal override void SetResponseData(byte[] data)
        {
            base.SetResponseData(data);
            ResponseCode = FieldData;
        }
    }
}
