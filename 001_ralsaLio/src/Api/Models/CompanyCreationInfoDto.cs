namespace ralsaLio.Api.Models
{
    /// <summary>
    /// The three company answers (settings, invoicing, record counts) joined into the one record
    /// that the company import works with; the server never sends it as one.
    /// </summary>
    public class CompanyCreationInfoDto : IEntityDto
    {
        public CompanySettingsDto CompanySettings { get; set; }

        public CompanyInvoicingDto CompanyInvoicing { get; set; }

        public RecordCountsByAgendaDto RecordCountsByAgenda { get; set; }
    }
}
