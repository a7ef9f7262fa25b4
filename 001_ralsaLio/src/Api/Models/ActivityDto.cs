namespace ralsaLio.Api.Models
{
    using System;

    /// <summary>
    /// A work activity of the company (an operation in the app).
    /// </summary>
    public class ActivityDto : IEntityDto
    {
        public Guid Guid { get; set; }

        public int PohodaId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }
    }
}
