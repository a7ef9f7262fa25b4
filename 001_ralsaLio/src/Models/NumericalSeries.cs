/*
 * Stores a document numbering series in the company database and turns its counter into document
 * numbers. GetNextDocumentNumber only reads NextNumber, so callers move the counter separately
 * with IncreaseNextNumber or DecreaseNextNumber.
 */
using ralsaLio.Constants;
using ralsaLio.Database.Attributes;
using SQLite;
using System;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(Database.Tables.NumericalSeries)]
    public class NumericalSeries : EntityBase, IPhSync, INumericalSeries
    {
        public int PhId { get; set; }

        [MaxLength(5)]
        public string Prefix { get; set; }

        public string Number { get; set; }

        public int NextNumber { get; set; }

        [MaxLength(50)]
        public string Name { get; set; }

        public NumericalSeriesDocumentType DocumentType { get; set; }

        public int? Year { get; set; }

        public int Period { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public int? CashAccountId { get; set; }

        [MaxLength(20)]
        public string CashAccountName { get; set; }

        public bool IsDeleted { get; set; }

        public string GetNextDocumentNumber()
        {
            // Only the length of Number is used, as the zero-padded width, and a blank or null
            // Number gives width 5. For example, Prefix "FV", Number "0001" and NextNumber 7 give
            // "FV0007", while 123456 at width 5 prints in full.
            var numberLength = string.IsNullOrWhiteSpace(Number) ? 5 : Number.Length;
            return Prefix + NextNumber.ToString("D" + numberLength);
        }

        public void IncreaseNextNumber()
        {
            NextNumber++;
        }

        public void DecreaseNextNumber()
        {
            NextNumber--;
        }
    }
}
