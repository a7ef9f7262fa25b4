namespace ralsaLio.Api.Models
{
    /// <summary>
    /// How many records one agenda holds and how many it may hold.
    /// </summary>
    public class AgendaRecordCountDto
    {
        public int CurrentCount { get; set; }

        public int MaxCount { get; set; }
    }
}
