/*
 * Attaches a record count agenda type to a class or property; the constructor value is exposed
 * read-only.
 */
using System;

namespace ralsaLio.Api.Attributes
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
	public class RecordCountAgendaTypeAttribute : Attribute
	{
		public RecordCountAgendaType RecordCountAgendaType { get; }

		public RecordCountAgendaTypeAttribute(RecordCountAgendaType recordCountAgendaType)
		{
			RecordCountAgendaType = recordCountAgendaType;
		}
	}
}
