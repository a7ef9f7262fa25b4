/*
 * A composite field whose data is a run of subfields, each introduced by the group separator byte.
 */
namespace Velsara.Terminals.Models.DataFields
{
    using Constants;
    using Extensions;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Utils;

    [FieldId(FieldIds.CustomerDataFid)]
    internal class CustomerDataField : DefinedDataField
    {
        internal List<DataField> Subfields { get; private set; }

        /// <summary>
        /// Builds the data as separator, ID and data for each subfield. For example, one
        /// PartialApprovementField set to "1" gives the separator byte followed by "P1". Subfields
        /// keeps the passed fields.
        /// </summary>
        internal void SetRequestValue(params DataField[] dataFields)
        {
            Subfields = dataFields.ToList();
            var dataFieldsResult = new StringBuilder();
            foreach (var df in Subfields)
            {
                dataFieldsResult.Append(new[] { TerminalConstants.GroupSeparator }.ToAsciiString());
                dataFieldsResult.Append(df.FieldId);
                dataFieldsResult.Append(df.FieldData);
            }
            SetFieldData(dataFieldsResult.ToString());
        }

        /// <summary>
        /// Stores the whole payload first, then rebuilds Subfields by splitting on the group
        /// separator. Each piece is parsed with the subfield table, not the top-level table.
        /// </summary>
        internal override void SetResponseData(byte[] data)
        {
            base.SetResponseData(data);
            Subfields = new List<DataField>();
            TerminalUtils.ParseDataFields(data, TerminalConstants.GroupSeparator, Subfields, ParseDataSubfield);
        }
    }
}
