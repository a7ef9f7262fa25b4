/*
 * Cost center row in the company database: a code of up to 10 characters and a name of up to 32,
 * with a sync id and a deleted flag.
 */
using ralsaLio.Database.Attributes;
using Newtonsoft.Json;
using SQLite;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(nameof(CostCenter))]
    public class CostCenter : EntityBase, IPhSync
    {
        public int PhId { get; set; }

        [MaxLength(10)]
        public string Code { get; set; }

        [MaxLength(32)]
        public string Name { get; set; }

        public bool IsDeleted { get; set; }
    }
}
