/*
 * Document numbering series with a read-only type, next-number text, and increment and decrement
 * operations.
 */
using ralsaLio.Constants;

namespace ralsaLio.Models
{
    public interface INumericalSeries
    {
        NumericalSeriesDocumentType DocumentType { get; }

        string GetNextDocumentNumber();
        void IncreaseNextNumber();
        void DecreaseNextNumber();
    }
}
