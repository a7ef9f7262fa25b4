/*
 * Company-database row for an operation, with a code of at most 10 characters, a name of at most
 * 32, a PhId and a deleted flag.
 */
using ralsaLio.Database.Attributes;
using SQLite;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(Database.Tables.Operation)]
    public class Operation : EntityBase, IPhSync
    {
        public int PhId { get; set; }

        [MaxLength(10)]
        public string Code { get; set; }

        [MaxLength(32)]
        public string Name { get; set; }

        public bool IsDeleted { get; set; }
    }
}
