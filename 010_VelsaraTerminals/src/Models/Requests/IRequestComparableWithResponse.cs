/*
 * Lets a request decide whether a terminal response belongs to it for a transaction type.
 */
using Velsara.Terminals.Constants;
using Velsara.Terminals.Models.Responses;

namespace Velsara.Terminals.Models.Requests
{
    internal interface IRequestComparableWithResponse
    {
        bool MatchWithResponse(TerminalResponse response, TransactionTypeEnum transactionType);
    }
}
