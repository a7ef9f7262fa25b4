/*
 * Turns one RecordCountsByAgendaDto into a flat list of AgendaRecordCount entries, one for each
 * property marked with RecordCountAgendaTypeAttribute. Those properties are found by reflection on
 * first use and kept in a cache for the lifetime of the instance. Because the class is registered
 * as a singleton, that cache is shared by all callers. Each conversion reads the cached properties
 * and copies their current and maximum counts.
 */
using ralsaLio.Api.Attributes;
using ralsaLio.Api.Models;
using ralsaLio.Models;
using ralsaLio.Utils.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ralsaLio.Api.Factories
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public class AgendaRecordCountCollectionFactory
  {
        private List<(RecordCountAgendaType RecordCountAgendaType, PropertyInfo Pi)> propertyInfoCache;

        /// <summary>
        /// Built on first access from the public properties that carry the attribute, each paired
        /// with the attribute's agenda type. Later reads return the same list without reflecting
        /// again.
        /// </summary>
        private List<(RecordCountAgendaType RecordCountAgendaType, PropertyInfo Pi)> AgendaRecordPropertyInfoCache => propertyInfoCache ??
        (
            propertyInfoCache = typeof(RecordCountsByAgendaDto)
            .GetProperties()
            .Where(p => p.IsDefined(typeof(RecordCountAgendaTypeAttribute)))
            .Select(p => (p.GetCustomAttribute<RecordCountAgendaTypeAttribute>().RecordCountAgendaType, p))
            .ToList()
        );

        public List<AgendaRecordCount> ConvertRecordCountsByAgendaDtoToAgendaRecordCounts(RecordCountsByAgendaDto recordCountsByAgendaDto)
        {
            List<AgendaRecordCount> result = new List<AgendaRecordCount>();

            foreach ((RecordCountAgendaType type, PropertyInfo pi) in AgendaRecordPropertyInfoCache)
            {
                // Each marked property must hold an AgendaRecordCountDto. Any other type makes the
                // cast throw, and a null value makes the following reads throw.
                var value = (AgendaRecordCountDto)pi.GetValue(recordCountsByAgendaDto);

                result.Add(new AgendaRecordCount()
                {
                    Id = Guid.NewGuid(),
                    AgendaType = type,
                    CurrentCount = value.CurrentCount,
                    MaxCount = value.MaxCount
                });
            }

            return result;
        }
    }
}
