using ralsaLio.Database.Attributes;
using SQLite;

namespace ralsaLio.Models
{
    /// <summary>
    /// Table of the tied stock item stock repository, which uses only the base operations.
    /// </summary>
    [CompanyDatabase]
    [Table("TiedStockItemStock")]
    public class TiedStockItemStock : EntityBase
    {
    }
}
