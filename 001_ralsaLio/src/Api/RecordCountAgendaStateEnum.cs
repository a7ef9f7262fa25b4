/*
 * Three record count states, numbered 0 to 2 in declaration order.
 */
namespace ralsaLio.Api
{
	public enum RecordCountAgendaStateEnum
	{
		NotExceeded,
		AlmostExceeded,
		Exceeded
	}
}
