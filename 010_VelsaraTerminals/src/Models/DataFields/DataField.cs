/*
 * Models one data field of a terminal message and turns raw bytes into typed field objects.
 * ParseDataField and ParseDataSubfield take the first byte as the ID and look it up in the
 * top-level or subfield table. They create the mapped subtype by reflection and pass it the
 * remaining bytes through SetResponseData, while unknown IDs become UndefinedDataField. Each field
 * holds its data both as raw bytes and as an ASCII string, and SetFieldData and SetRawFieldData
 * keep the two in step. ToAsciiBytes writes a field back out as begin byte, ID and data.
 */
namespace Velsara.Terminals.Models.DataFields
{
    using Constants;
    using Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Velsara.Common.Extensions;
    using Subfields;
    using Utils;

    internal abstract class DataField
    {
        internal abstract string FieldId { get; }

        protected abstract byte[] GetRawFieldId();

        /// <summary>
        /// Written only through SetFieldData or SetRawFieldData. One of them must run before
        /// ToAsciiBytes, because List.AddRange throws on a null collection.
        /// </summary>
        private byte[] RawFieldData { get; set; }

        internal string FieldData { get; private set; }

        /// <summary>
        /// Example: a ResponseCodeField holding "00" gives 0x1C, 'R', '0', '0'.
        /// </summary>
        internal byte[] ToAsciiBytes()
        {
            var allBytes = new List<byte> { TerminalConstants.DataFieldBegin };
            allBytes.AddRange(GetRawFieldId());
            allBytes.AddRange(RawFieldData);
            return allBytes.ToArray();
        }

        /// <summary>
        /// A null argument leaves FieldData null but RawFieldData empty, because ToAsciiBytes maps
        /// null to an empty array.
        /// </summary>
        protected void SetFieldData(string fieldData)
        {
            FieldData = fieldData;
            RawFieldData = FieldData.ToAsciiBytes();
        }

        protected void SetRawFieldData(byte[] rawFieldData)
        {
            RawFieldData = rawFieldData;
            FieldData = RawFieldData.ToAsciiString();
        }

        /// <summary>
        /// The ID is the first byte only. Callers skip fieldId.Length bytes to reach the data.
        /// </summary>
        internal static byte[] ParseDataFieldId(byte[] rawData)
        {
            return rawData.SubArray(0, 1);
        }

        internal static string ParseDataFieldIdAsString(byte[] rawData)
        {
            return ParseDataFieldId(rawData).ToAsciiString();
        }

        internal static DataField ParseDataField(byte[] rawData)
        {
            return ParseField(rawData, DefinedDataFields);
        }

        internal static DataField ParseDataSubfield(byte[] rawData)
        {
            return ParseField(rawData, DefinedDataSubfields);
        }

        /// <summary>
        /// Example: bytes "R00" with the top-level table give ID "R", which maps to
        /// ResponseCodeField, and that field receives "00".
        /// </summary>
        internal static DataField ParseField(byte[] rawData, Dictionary<string, Type> definedFields)
        {
            var fieldId = ParseDataFieldIdAsString(rawData);
            if (definedFields.ContainsKey(fieldId))
            {
                var dataField = Activator.CreateInstance(definedFields[fieldId]) as DefinedDataField;
                dataField?.SetResponseData(rawData.SubArray(fieldId.Length, rawData.Length - fieldId.Length));
                return dataField;
            }
            // Unknown IDs keep their raw ID byte, so ToAsciiBytes can write the field back out
            // unchanged.
            return new UndefinedDataField(rawData);
        }

        /// <summary>
        /// The property is expression-bodied, so every parse builds a new dictionary.
        /// </summary>
        private static Dictionary<string, Type> DefinedDataFields => new Dictionary<string, Type>
        {
            { FieldIds.TransactionTypeFid, typeof(TransactionTypeField) },
            { FieldIds.Amount1Fid, typeof(Amount1Field) },
            { FieldIds.InvoiceNumber1Fid, typeof(InvoiceNumber1Field) },
            { FieldIds.ResponseCodeFid, typeof(ResponseCodeField) },
            { FieldIds.ServerMessageFid, typeof(ServerMessageField) },
            { FieldIds.PrimaryAccountNumberFid, typeof(PrimaryAccountNumberField) },
            { FieldIds.CardBrandFid, typeof(CardBrandField) },
            { FieldIds.CustomerDataFid, typeof(CustomerDataField) },
            { FieldIds.ApprovalCodeFid, typeof(ApprovalCodeField) },
            { FieldIds.SequenceIdFid, typeof(SequenceIdField) }
        };

        private static Dictionary<string, Type> DefinedDataSubfields => new Dictionary<string, Type>
        {
            { SubfieldIds.PartialApprovementFid, typeof(PartialApprovementField) },
            { SubfieldIds.PreauthorizationDataFid, typeof(PreauthorizationDataField) }
        };
    }

    /// <summary>
    /// The ID comes from the FieldIdAttribute on the concrete subclass, read by reflection once and
    /// cached in fieldIdAttribute. A class without the attribute gets an empty ID and writes no ID
    /// byte.
    /// </summary>
    internal class DefinedDataField : DataField
    {
        private FieldIdAttribute fieldIdAttribute;
        private FieldIdAttribute FieldIdAttribute => fieldIdAttribute ?? (fieldIdAttribute = GetType().GetTypeInfo().GetCustomAttribute<FieldIdAttribute>());

        internal override string FieldId => FieldIdAttribute?.FieldId ?? string.Empty;

        protected override byte[] GetRawFieldId() => FieldIdAttribute == null ? new byte[0] : FieldIdAttribute.RawFieldId;

        /// <summary>
        /// Overrides call this base first, so FieldData is already decoded before they read it.
        /// </summary>
        internal virtual void SetResponseData(byte[] data)
        {
            SetRawFieldData(data);
        }
    }

    internal class UndefinedDataField : DataField
    {
        private byte[] RawFieldId { get; }

        internal override string FieldId => RawFieldId.ToAsciiString();

        /// <summary>
        /// Example: bytes "Xabc" give ID "X" and data "abc".
        /// </summary>
        internal UndefinedDataField(byte[] data)
        {
            var fieldId = ParseDataFieldId(data);
            RawFieldId = fieldId;
            SetRawFieldData(data.SubArray(fieldId.Length, data.Length - fieldId.Length));
        }

        protected override byte[] GetRawFieldId()
        {
            return RawFieldId;
        }
    }
}
