namespace ralsaLio.Services.OpenAgendaService
{
    /// <summary>
    /// Opens agendas from the start page, by an absolute path from the root menu.
    /// </summary>
    public interface IStartPageOpenAgendaService : IOpenAgendaService
    {
    }
}
