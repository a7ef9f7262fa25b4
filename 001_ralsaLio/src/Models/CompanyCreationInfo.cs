/*
 * Groups a company with its settings and per-agenda record counts, together with a sync id and a
 * deleted flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ralsaLio.Models
{
    public class CompanyCreationInfo : EntityBase, IPhSync
    {
        public int PhId { get; set; }
        public Company Company { get; set; }
        public Settings Settings { get; set; }
        public List<AgendaRecordCount> AgendaRecordCounts { get; set; }
        public bool IsDeleted { get; set; }
    }
}
