/*
 * Field I, which in every request carries the fixed value 203 and takes no input.
 */
using Newtonsoft.Json;
using Velsara.Terminals.Constants;
using Velsara.Terminals.Models.Datas;
using Velsara.Terminals.Utils;

namespace Velsara.Terminals.Models.DataFields
{
  [FieldId("I")]
  internal class CurrencyCodeField : DefinedDataField
  {
    internal void SetRequestValue()
    {
      SetFieldData("203");
    }
  }
}
