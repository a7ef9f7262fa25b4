/*
 * Parent-child entry with a PhId, a deletion flag and a read-only TileName.
 */
namespace ralsaLio.Models
{
    public interface IWarehouse : IParentChildRelation
    {
        int PhId { get; set; }
        bool IsDeleted { get; set; }
        string TileName { get; }
    }
}
