/*
 * Describes one registration number tied to an item template by ItemTemplateGuid, with its
 * quantity, complaint and serviced quantities and an optional expiration date.
 */
namespace ralsaLio.Api.Models
{
    using System;

    public class RegistrationNumberDto : IEntityDto
    {
        public Guid Guid { get; set; }

        public int PohodaId { get; set; }

        public Guid ItemTemplateGuid { get; set; }

        public string Name { get; set; }

        public decimal Quantity { get; set; }

        public decimal ComplaintQuantity { get; set; }

        public decimal ServicedQuantity { get; set; }

        public DateTime? ExpirationDate { get; set; }
    }
}
