/*
 * Parses received bytes into data fields with DataField.ParseDataField, passing 28 to
 * TerminalUtils.ParseDataFields.
 */
using Velsara.Terminals.Models.DataFields;
using Velsara.Terminals.Utils;

namespace Velsara.Terminals.Models.Datas
{
  internal class ResponseData : MessageData
  {
    internal ResponseData(byte[] data)
    {
      TerminalUtils.ParseDataFields(data, 28, DataFields, DataField.ParseDataField);
    }
  }
}
