/*
 * Supplies the data part of a B-protocol request from a typed data object. The object is created
 * and initialized once, on first access, and then serialized to ASCII bytes for the base class to
 * frame.
 */
using Velsara.Terminals.Models.Datas;
using Velsara.Terminals.Models.Headers;

namespace Velsara.Terminals.Models.Requests
{
    internal abstract class BProtocolTerminalDataRequestBase<TData> : BProtocolTerminalRequestBase where TData : RequestData, new()
    {
        TData requestData;
        internal TData RequestData
        {
            get
            {
                if (requestData == null)
                {
                    requestData = new TData();
                    InitializeRequestData(requestData);
                }
                return requestData;
            }
        }

        /// <summary>
        /// An override can set request-specific values; if it skips the base call, data.Initialize
        /// does not run.
        /// </summary>
        protected virtual void InitializeRequestData(TData data)
        {
            data.Initialize();
        }

        protected override byte[] GetData()
        {
            return RequestData.ToAsciiBytes();
        }
    }
}
