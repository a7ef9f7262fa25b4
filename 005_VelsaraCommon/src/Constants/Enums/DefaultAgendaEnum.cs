/*
 * Lists the default agenda kinds with fixed numeric values, each tagged with a description read
 * from the AgendaType resources. EnumExtensions.GetDescription finds these attributes because they
 * derive from DescriptionAttribute.
 */
namespace Velsara.Common.Constants.Enums;

using Velsara.Common.Attributes;
using Velsara.Common.Resources;

// ReSharper disable IdentifierTypo
// ReSharper disable InconsistentNaming
public enum DefaultAgendaEnum
{
    /// <summary>
    /// Each resource key is the member's own name via nameof, so renaming a member changes the key
    /// looked up. Without a matching AgendaType entry the description shows as "[[Name]]". Unknown
    /// is 0, so default(DefaultAgendaEnum) is Unknown.
    /// </summary>
    [LocalizedDescription(nameof(DefaultAgendaEnum.Unknown), typeof(AgendaType))]
    Unknown = 0,
    
    [LocalizedDescription(nameof(DefaultAgendaEnum.IssuedInvoice), typeof(AgendaType))]
    IssuedInvoice = 1,

    [LocalizedDescription(nameof(DefaultAgendaEnum.AdvanceInvoice), typeof(AgendaType))]
    AdvanceInvoice = 2,

    [LocalizedDescription(nameof(DefaultAgendaEnum.CashTransaction), typeof(AgendaType))]
    CashTransaction = 3,

    [LocalizedDescription(nameof(DefaultAgendaEnum.SaleVoucher), typeof(AgendaType))]
    SaleVoucher = 4,

    [LocalizedDescription(nameof(DefaultAgendaEnum.ReceivedOrder), typeof(AgendaType))]
    ReceivedOrder = 5,

    [LocalizedDescription(nameof(DefaultAgendaEnum.BusinessPartner), typeof(AgendaType))]
    BusinessPartner = 6,

    [LocalizedDescription(nameof(DefaultAgendaEnum.ItemTemplate), typeof(AgendaType))]
    ItemTemplate = 7,

    [LocalizedDescription(nameof(DefaultAgendaEnum.IssueSlip), typeof(AgendaType))]
    IssueSlip = 8,
}
