/*
 * Agenda kinds, Document (0) through RegistrationNumber (15). None comes last at 16, so
 * default(AgendaType) is Document, not None.
 */
namespace ralsaLio.Constants.Xml
{
    public enum AgendaType
    {
        Document,
        Company,
        AddressBook,
        WarehouseDivision,
        WarehouseCategory,
        SellingPrice,
        StockItem,
        NumericalSeries,
        CostCenter,
        Operation,
        PaymentMethod,
        BankAccount,
        PaymentMethodAccounting,
        Accounting,
        IssueSlip,
        RegistrationNumber,
        None,
    }
}
