namespace ralsaLio.Api.Models
{
    /// <summary>
    /// Marks a DTO that the server sends or takes as one record of an agenda; the generic request,
    /// factory and import bases accept only such types.
    /// </summary>
    public interface IEntityDto
    {
    }
}
