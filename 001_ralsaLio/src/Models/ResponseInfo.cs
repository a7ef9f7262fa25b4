/*
 * Holds only a PhId and a deleted flag, and carries no Table or CompanyDatabase attribute.
 */
using ralsaLio.Database.Attributes;
using SQLite;

namespace ralsaLio.Models
{
    public class ResponseInfo : EntityBase, IPhSync
    {
        public int PhId { get; set; }

        public bool IsDeleted { get; set; }
    }
}
