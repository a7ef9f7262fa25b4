namespace ralsaLio.Api.Models
{
    using System;

    /// <summary>
    /// A cost centre of the company.
    /// </summary>
    public class CentreDto : IEntityDto
    {
        public Guid Guid { get; set; }

        public int PohodaId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }
    }
}
