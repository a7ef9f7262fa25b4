/*
 * Base for outgoing data: Initialize builds the transaction type field from the subclass's
 * TransactionType, keeps it and adds it to DataFields. Derived Initialize overloads call it before
 * adding their own fields.
 */
using Velsara.Terminals.Constants;
using Velsara.Terminals.Models.DataFields;

namespace Velsara.Terminals.Models.Datas
{
  internal abstract class RequestData : MessageData
  {
    internal abstract TransactionTypeEnum TransactionType { get; }

    #region Internal properties

    internal TransactionTypeField TransactionTypeField { get; private set; }

    #endregion

    #region Initialization

    internal void Initialize()
    {
      TransactionTypeField = new TransactionTypeField();
      TransactionTypeField.SetRequestValue(TransactionType);
      DataFields.Add(TransactionTypeField);
    }

    #endregion
  }
}
