/*
 * Reports a repetition interval together with its current repetition count and the maximum count
 * allowed.
 */
namespace ralsaLio.Api.Models
{
    public class RepetitionIntervalInfoDto : IEntityDto
    {
        public RepetitionIntervalEnum RepetitionInterval { get; set; }

        public int CurrentRepetitionCount { get; set; }

        public int MaxRepetitionLimit { get; set; }
    }
}
