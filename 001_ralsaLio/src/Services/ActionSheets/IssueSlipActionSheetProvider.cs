/*
 * Options menu for issue slips: detail and conditional delete, then the print-family actions, then
 * XML export, each group applying its own rights and settings checks.
 */
using System.Collections.Generic;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Utils;
using Velsara.Common.Util;

namespace ralsaLio.Services.ActionSheets
{
    public class IssueSlipActionSheetProvider
        : DocumentActionSheetProviderBase<
            IssueSlip, IssueSlipItem, IssueSlipGridRow>
    {
        protected override string DetailPageNavigationName => "IssueSlipDetailPage";

        protected override IEnumerable<ActionSheetButtonFactory> GetSupportedActions(
            IssueSlipGridRow document)
        {
            return Enumerables.ConcatEnumerables(
                GetDetailAndDeleteAction(document),
                GetPrintActions(document),
                GetXmlAction(document)
            );
        }
    }
}
