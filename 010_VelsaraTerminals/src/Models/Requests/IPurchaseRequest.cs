/*
 * Purchase request contract: Initialize takes header settings and the purchase data, the request
 * exposes its built request data, and it inherits raw bytes, header and logging members plus
 * matching against a response.
 */
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Interfaces.Log;
using Velsara.Terminals.Models.Datas;
using Velsara.Terminals.Models.Headers;

namespace Velsara.Terminals.Models.Requests
{
    internal interface IPurchaseRequest : IBProtocolTerminalRequest, IRequestComparableWithResponse
    {
        void Initialize(TransactionHeaderSettings transactionHeaderSettings, IPurchaseTerminalData purchaseTerminalData);
        RequestData RequestData { get; }
    }
}
