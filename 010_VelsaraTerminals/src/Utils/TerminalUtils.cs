/*
 * Helpers for terminal setup and parsing: ERC identification checks and padding, default ports per
 * terminal type, and splitting raw data on a separator byte into parsed fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Models.DataFields;

namespace Velsara.Terminals.Utils
{
    public static class TerminalUtils
    {
        public static bool IsErcIdentificationValid(string ercId)
        {
            // Null counts as valid, as does any string of at most eight characters, the same width
            // that ErcIdentificationFormatter pads to.
            return ercId == null || ercId.Length < 9;
        }

        public static int GetPaymentTerminalDefaultPort(PaymentTerminalTypeEnum paymentTerminalType)
        {
            switch (paymentTerminalType)
            {
                case PaymentTerminalTypeEnum.IngenicoCsob: return 33333;
                case PaymentTerminalTypeEnum.YomaniKb: return 2050;
                case PaymentTerminalTypeEnum.SunmiNexo: return 7500;
                default: throw new NotImplementedException(string.Format("Payment terminal {0} is not implemented.", paymentTerminalType));
            }
        }

        internal static string ErcIdentificationFormatter(string ercId)
        {
            if (ercId == null) { ercId = string.Empty; }

            // Left-pads with zeros to eight characters, so "123" becomes "00000123"; longer input
            // is returned unchanged.
            while (ercId.Length < 8)
            {
                ercId = "0" + ercId;
            }

            return ercId;
        }

        internal static void ParseDataFields(byte[] data, byte fieldSeparator, List<DataField> targetList, Func<byte[], DataField> singleFieldParser)
        {
            var fieldBytes = new List<byte>();
            foreach (var dataByte in data)
            {
                // A leading separator or two separators in a row produce no empty field, because a
                // field is only emitted once bytes have been collected; with separator '|', "A||B"
                // yields A and B.
                if (dataByte == fieldSeparator)
                {
                    if (fieldBytes.Any())
                    {
                        targetList.Add(singleFieldParser(fieldBytes.ToArray()));
                        fieldBytes = new List<byte>();
                    }
                }
                else
                {
                    fieldBytes.Add(dataByte);
                }
            }

            // The last field needs no trailing separator and is flushed here.
            if (fieldBytes.Any())
            {
                targetList.Add(singleFieldParser(fieldBytes.ToArray()));
            }

        }
    }
}
