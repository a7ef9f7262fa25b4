namespace Velsara.Common.Interfaces
{
    /// <summary>
    /// Company and cash box texts printed in a report header.
    /// </summary>
    public interface IReportHeaderData
    {
        string CompanyName { get; }

        string IdentificationNumber { get; }

        string BusinessPremises { get; }

        string StreetWithNumber { get; }

        string City { get; }

        string CashBoxName { get; }

        string CashBoxDescription { get; }
    }
}
