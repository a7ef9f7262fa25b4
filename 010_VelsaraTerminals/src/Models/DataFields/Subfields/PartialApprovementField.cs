/*
 * Subfield "P" inside customer data. A request sets its data to "1".
 */
namespace Velsara.Terminals.Models.DataFields.Subfields
{
    using Constants;
    using Utils;

    [FieldId(SubfieldIds.PartialApprovementFid)]
    internal class PartialApprovementField : DefinedDataField
    {
        internal void SetRequestValue()
        {
            SetFieldData("1");
        }
    }
}
