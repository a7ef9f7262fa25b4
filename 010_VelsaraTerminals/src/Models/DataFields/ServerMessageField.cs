/*
 * Server message field "g", decoded twice from the same bytes. ServerMessage uses ASCII and
 * ServerMessageLatin2 uses ISO-8859-2, which keeps Central European accented letters.
 */
namespace Velsara.Terminals.Models.DataFields
{
    using Constants;
    using Utils;
    using System.Text;
    using System;

    [FieldId(FieldIds.ServerMessageFid)]
    internal class ServerMessageField : DefinedDataField
    {
        internal string ServerMessage { get; private set; }

        internal string ServerMessageLatin2 { get; private set; }

        internal override void SetResponseData(byte[] data)
        {
            base.SetResponseData(data);
            ServerMessage = FieldData;

            // GetEncoding throws when that code page is not available. The error is only logged,
            // ServerMessageLatin2 stays null, and parsing continues.
            try
            {
                ServerMessageLatin2 = Encoding.GetEncoding("ISO-8859-2").GetString(data);
            }
            catch (Exception ex)
            {
                SilentExceptionHandler.LogException(ex);
            }
        }
    }
}
