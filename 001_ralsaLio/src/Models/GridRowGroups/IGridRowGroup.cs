/*
 * Grid row group contract with only a settable Title string.
 */
namespace ralsaLio.Models.GridRowGroups
{
    public interface IGridRowGroup
    {
        string Title { get; set; }
    }
}
