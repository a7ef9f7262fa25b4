/*
 * Repetition intervals from hour to year with explicit values 0 to 5, so stored numbers stay
 * stable. Each display name is a Strings resource, such as ThisDay for Daily.
 */
using System.ComponentModel.DataAnnotations;
using ralsaLio.Resources;

namespace ralsaLio.Api
{
	public enum RepetitionIntervalEnum
	{
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ThisHour))]
		Hour = 0,

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ThisDay))]
		Daily = 1,

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ThisWeek))]
		Weekly = 2,

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ThisMonth))]
		Monthly = 3,

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ThisQuarter))]
		Quarterly = 4,

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ThisYear))]
		Annual = 5
	}
}
