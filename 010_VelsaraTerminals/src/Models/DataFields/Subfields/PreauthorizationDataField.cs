/*
 * Subfield "p" carrying a preauthorization code, set in requests and read back from responses.
 */
namespace Velsara.Terminals.Models.DataFields.Subfields
{
    using Constants;
    using Utils;

    [FieldId(SubfieldIds.PreauthorizationDataFid)]
    internal class PreauthorizationDataField : DefinedDataField
    {
        internal void SetRequestValue(string preauthorizationCode)
        {
            SetFieldData(preauthorizationCode);
        }
    }
}
