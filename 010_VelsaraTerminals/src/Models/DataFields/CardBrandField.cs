/*
 * Response-only field J: the base class parses the bytes into text, and that text is exposed as
 * CardBrand; no request value is built.
 */
using Velsara.Terminals.Constants;
using Velsara.Terminals.Extensions;
using Velsara.Terminals.Utils;

namespace Velsara.Terminals.Models.DataFields
{
  [FieldId("J")]
  internal class CardBrandField : DefinedDataField
  {
    #region Internal properties

    internal string CardBrand { get; private set; }

    #endregion

    #region Internal methods

    internal override void SetResponseData(byte[] data)
    {
      base.SetResponseData(data);
      CardBrand = FieldData;
    }

    #endregion
  }
}
