/*
 * Sync fields: an int PhId and a settable deletion flag.
 */
namespace ralsaLio.Models
{
    public interface IPhSync
    {
        int PhId { get; set; }
        bool IsDeleted { get; set; }
    }
}
