namespace ralsaLio.Api.Models
{
    using System;
    using Constants;

    /// <summary>
    /// A numerical series of documents as the numerical-series routes send it. The server does not
    /// fill DocumentType; the caller sets it from the type it asked for.
    /// </summary>
    public class NumericalSeriesDto : IEntityDto
    {
        public Guid NsDocumentGuid { get; set; }

        public string DocumentNumberOrderFormat { get; set; }

        public int DocumentNumberOrderLength { get; set; }

        public int UserOrder { get; set; }

        public int DeviceOrder { get; set; }

        public int DocumentNumberOrder { get; set; }

        public int MinimalDocumentNumber { get; set; }

        public string DocumentNumber { get; set; }

        public string PrefixNumber { get; set; }

        public string SuffixNumber { get; set; }

        public string SuffixNumberWithoutDocumentNumberOrder { get; set; }

        public DateTimeOffset ValidFrom { get; set; }

        public DateTimeOffset ValidTo { get; set; }

        public bool IsOnline { get; set; }

        public bool IsFixed { get; set; }

        public NumericalSeriesDocumentType DocumentType { get; set; }

        /// <summary>
        /// Builds the number the same way as the stored series: prefix, suffix without order, then
        /// the order (never below MinimalDocumentNumber) formatted with DocumentNumberOrderFormat.
        /// </summary>
        public string GetNextDocumentNumber()
        {
            var documentNumberOrder = DocumentNumberOrder;
            if (documentNumberOrder < MinimalDocumentNumber)
            {
                documentNumberOrder = MinimalDocumentNumber;
            }

            return PrefixNumber +
                   SuffixNumberWithoutDocumentNumberOrder +
                   documentNumberOrder.ToString(DocumentNumberOrderFormat);
        }
    }
}
