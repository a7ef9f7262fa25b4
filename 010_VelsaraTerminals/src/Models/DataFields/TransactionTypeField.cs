/*
 * Transaction type field "T". It turns TransactionTypeEnum values into two-character codes for
 * requests and parses the codes back in responses. Both directions use the same
 * TransactionTypeConstants, so the seven listed types map one-to-one.
 */
namespace Velsara.Terminals.Models.DataFields
{
    using Constants;
    using System;
    using Utils;

    [FieldId(FieldIds.TransactionTypeFid)]
    internal class TransactionTypeField : DefinedDataField
    {
        internal TransactionTypeEnum TransactionType { get; set; }

        /// <summary>
        /// Example: Reversal is written as "10". TransactionType is assigned before the switch, so
        /// an unmapped value still updates it. NotImplementedException is then thrown and FieldData
        /// is left unchanged.
        /// </summary>
        internal void SetRequestValue(TransactionTypeEnum transactionType)
        {
            TransactionType = transactionType;
            string transactionTypeSymbol;
            switch (transactionType)
            {
                case TransactionTypeEnum.NormalPurchase:
                    transactionTypeSymbol = TransactionTypeConstants.NormalPurchase;
                    break;
                case TransactionTypeEnum.Preauthorization:
                    transactionTypeSymbol = TransactionTypeConstants.Preauthorization;
                    break;
                case TransactionTypeEnum.CompletionOfPreauthorization:
                    transactionTypeSymbol = TransactionTypeConstants.CompletionOfPreauthorization;
                    break;
                case TransactionTypeEnum.Reversal:
                    transactionTypeSymbol = TransactionTypeConstants.Reversal;
                    break;
                case TransactionTypeEnum.GetAppInfo:
                    transactionTypeSymbol = TransactionTypeConstants.GetAppInfo;
                    break;
                case TransactionTypeEnum.Passivate:
                    transactionTypeSymbol = TransactionTypeConstants.Passivate;
                    break;
                case TransactionTypeEnum.GetLastTransaction:
                    transactionTypeSymbol = TransactionTypeConstants.GetLastTransaction;
                    break;
                default:
                    throw new NotImplementedException();
            }
            SetFieldData(transactionTypeSymbol);
        }

        /// <summary>
        /// Example: a payload of "82" sets TransactionType to GetLastTransaction. FieldData is
        /// already set by the base call, so an unknown code keeps it before NotImplementedException
        /// is thrown. DataField.ParseField does not catch that exception.
        /// </summary>
        internal override void SetResponseData(byte[] data)
        {
            base.SetResponseData(data);
            TransactionTypeEnum transactionType;
            switch (FieldData)
            {
                case TransactionTypeConstants.NormalPurchase:
                    transactionType = TransactionTypeEnum.NormalPurchase;
                    break;
                case TransactionTypeConstants.Preauthorization:
                    transactionType = TransactionTypeEnum.Preauthorization;
                    break;
                case TransactionTypeConstants.CompletionOfPreauthorization:
                    transactionType = TransactionTypeEnum.CompletionOfPreauthorization;
                    break;
                case TransactionTypeConstants.Reversal:
                    transactionType = TransactionTypeEnum.Reversal;
                    break;
                case TransactionTypeConstants.GetAppInfo:
                    transactionType = TransactionTypeEnum.GetAppInfo;
                    break;
                case TransactionTypeConstants.Passivate:
                    transactionType = TransactionTypeEnum.Passivate;
                    break;
                case TransactionTypeConstants.GetLastTransaction:
                    transactionType = TransactionTypeEnum.GetLastTransaction;
                    break;
                default:
                    throw new NotImplementedException();
            }
            TransactionType = transactionType;
        }
    }
}
