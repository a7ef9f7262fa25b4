/*
 * Formats payment terminal log messages as text, one line per message, with columns joined by a
 * pipe separator. Each of the three enum columns is padded to the longest name that occurs among
 * the given messages. The formatter looks those widths up in name lengths computed once per
 * instance for every enum value.
 */
using ralsaLio.Models;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Models.Log;
using Velsara.Common.Util;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.PaymentTerminals.Log
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class PaymentTerminalLogFormatter : IPaymentTerminalLogFormatter
    {
        #region Private Fields

        /// <summary>
        /// Maps each enum value to the length of its general-format name; a value whose name has
        /// seven letters maps to 7.
        /// </summary>
        private readonly Dictionary<CommunicationDirectionEnum, int> communicationDirectionLengths =
            EnumHelper.GetEnumValues<CommunicationDirectionEnum>().ToDictionary(
                i => i, i => i.ToString(EnumFormat).Length);

        private readonly Dictionary<CommunicationTypeEnum, int> communicationTypeLengths =
            EnumHelper.GetEnumValues<CommunicationTypeEnum>().ToDictionary(
                i => i, i => i.ToString(EnumFormat).Length);

        private readonly Dictionary<PaymentTerminalTypeEnum, int> paymentTerminalTypeLengths =
            EnumHelper.GetEnumValues<PaymentTerminalTypeEnum>().ToDictionary(
                i => i, i => i.ToString(EnumFormat).Length);

        #endregion


        #region Private Constants

        private const string ColumnSeparator = " | ";
        private const string TimestampFormat = "yyyy-MM-dd HH:mm:ss";
        private const string EnumFormat = "G";

        #endregion


        #region Public Methods

        public string CreateLogFileContent(List<PaymentTerminalLogMessage> logMessages)
        {
            StringBuilder fileContent = new StringBuilder();
            // GetFileHeader returns an empty builder, so the text starts directly with the first
            // message line.
            fileContent.Append(GetFileHeader());

            // Max throws on an empty list, so at least one message must be passed. Each enum value
            // in a message must be one returned by GetEnumValues, or the dictionary lookup throws.
            int communicationDirectionLength = logMessages.Max(i => communicationDirectionLengths[i.CommunicationDirection]);
            int communicationTypeLength = logMessages.Max(i => communicationTypeLengths[i.CommunicationType]);
            int paymentTerminalTypeLength = logMessages.Max(i => paymentTerminalTypeLengths[i.PaymentTerminalType]);

            foreach (PaymentTerminalLogMessage message in logMessages)
            {
                fileContent.Append(message.AppTimestamp.ToString(TimestampFormat));
                fileContent.Append(ColumnSeparator);
                // A missing terminal timestamp becomes spaces as long as the format string, 19
                // characters, which equals the formatted width. This keeps the later columns
                // aligned.
                fileContent.Append(message.TerminalTimestamp?.ToString(TimestampFormat) ?? string.Empty.PadRight(TimestampFormat.Length));
                fileContent.Append(ColumnSeparator);
                // If the direction names in use are 2 and 7 characters long, a 2-character name
                // gets five trailing spaces.
                fileContent.Append(message.CommunicationDirection.ToString(EnumFormat).PadRight(communicationDirectionLength));
                fileContent.Append(ColumnSeparator);
                fileContent.Append(message.CommunicationType.ToString(EnumFormat).PadRight(communicationTypeLength));
                fileContent.Append(ColumnSeparator);
                fileContent.Append(message.PaymentTerminalType.ToString(EnumFormat).PadRight(paymentTerminalTypeLength));
                fileContent.Append(ColumnSeparator);
                // The message is the last column and is not padded, so its length never affects
                // alignment.
                fileContent.Append(message.Message);
                fileContent.AppendLine();
            }

            return fileContent.ToString();
        }

        #endregion


        #region Private Methods

        private StringBuilder GetFileHeader()
        {
            StringBuilder fileHeader = new StringBuilder();
            return fileHeader;
        }

        #endregion
    }
}
