/*
 * Stores a numbering series of the second kind in the company database. Its next document number
 * is built from a prefix, a suffix and a formatted order counter, and IncreaseNextNumber and
 * DecreaseNextNumber move that counter.
 */
using ralsaLio.Constants;
using ralsaLio.Database.Attributes;
using SQLite;
using System;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(Database.Tables.NumericalSeriesMph)]
    public class NumericalSeriesMph : EntityBase, IPhSync, INumericalSeries
    {
        /// <summary>
        /// Marked Ignore, so no column is stored and the value lives only on the object in memory.
        /// </summary>
        [Ignore]
        public int PhId { get; set; }

        public bool IsDeleted { get; set; }

        public string DocumentNumberOrderFormat { get; set; }

        public int DocumentNumberOrderLength { get; set; }

        public int UserOrder { get; set; }

        public int DeviceOrder { get; set; }

        public int DocumentNumberOrder { get; set; }

        public int Number { get; set; }

        public int MinimalDocumentNumber { get; set; }

        public string DocumentNumber { get; set; }

        public string PrefixNumber { get; set; }

        public string SuffixNumber { get; set; }

        public string SuffixNumberWithoutDocumentNumberOrder { get; set; }

        public DateTime ValidFrom { get; set; }

        public DateTime ValidTo { get; set; }

        public bool IsOnline { get; set; }

        public bool IsFixed { get; set; }

        public NumericalSeriesDocumentType DocumentType { get; set; }

        public string GetNextDocumentNumber()
        {
            // Raises the counter to MinimalDocumentNumber for output only, without writing it back
            // to DocumentNumberOrder. For example, with PrefixNumber "P", suffix "24", order 3,
            // minimum 10 and format "0000", the result is "P240010". A null format gives the plain
            // digits "10".
            var documentNumberOrder = DocumentNumberOrder;
            if (documentNumberOrder < MinimalDocumentNumber)
            {
                documentNumberOrder = MinimalDocumentNumber;
            }

            return PrefixNumber +
                   SuffixNumberWithoutDocumentNumberOrder +
                   documentNumberOrder.ToString(DocumentNumberOrderFormat);
        }

        public void IncreaseNextNumber()
        {
            // Both counter methods change DocumentNumberOrder only; Number and DocumentNumber are
            // left as they are.
            DocumentNumberOrder++;
        }

        public void DecreaseNextNumber()
        {
            DocumentNumberOrder--;
        }
    }
}
