/*
 * Holds an ordered list of data fields and builds a message by joining each field's ASCII bytes in
 * list order; an empty list gives an empty array.
 */
using Velsara.Terminals.Enums;
using Velsara.Terminals.Models.DataFields;
using System.Collections.Generic;
using System.Linq;

namespace Velsara.Terminals.Models.Datas
{
  internal abstract class MessageData
  {
    internal List<DataField> DataFields { get; }

    internal MessageData()
    {
      DataFields = new List<DataField>();
    }

    internal byte[] ToAsciiBytes()
    {
      var result = new List<byte>();
      foreach (var dataField in DataFields)
      {
        result.AddRange(dataField.ToAsciiBytes());
      }

      return result.ToArray();
    }
  }
}
