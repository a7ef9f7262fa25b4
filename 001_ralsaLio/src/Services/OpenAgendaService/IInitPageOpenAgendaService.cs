namespace ralsaLio.Services.OpenAgendaService
{
    /// <summary>
    /// Opens agendas from the init page, relative to the current page.
    /// </summary>
    public interface IInitPageOpenAgendaService : IOpenAgendaService
    {
    }
}
