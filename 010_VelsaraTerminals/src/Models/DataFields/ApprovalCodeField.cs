/*
 * Carries the approval code under field id F: requests store the given string as field data, and
 * responses copy the parsed field data into ApprovalCode.
 */
using Velsara.Terminals.Constants;
using Velsara.Terminals.Utils;

namespace Velsara.Terminals.Models.DataFields
{
  [FieldId("F")]
  internal class ApprovalCodeField : DefinedDataField
  {
    #region Internal properties

    internal string ApprovalCode { get; private set; }

    #endregion

    #region Internal methods

    internal void SetRequestValue(string approvalCode)
    {
      SetFieldData(approvalCode);
    }

    internal override void SetResponseData(byte[] data)
    {
      base.SetResponseData(data);
      ApprovalCode = FieldData;
    }

    #endregion
  }
}
