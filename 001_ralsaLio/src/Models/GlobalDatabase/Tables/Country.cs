/*
 * Global database row for a country: a numeric code, a two-character code limited by MaxLength,
 * and a name.
 */
using ralsaLio.Database.Attributes;
using SQLite;

namespace ralsaLio.Models.GlobalDatabase.Tables
{
    [Table("Country")]
    [GlobalDatabase]
    public class Country : EntityBase
    {
        public int NumericCode { get; set; }

        [MaxLength(2)]
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
