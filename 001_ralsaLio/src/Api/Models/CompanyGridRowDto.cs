namespace ralsaLio.Api.Models
{
    using System;

    /// <summary>
    /// One company that the signed-in account may open. A company with DeletedDate set is deleted.
    /// </summary>
    public class CompanyGridRowDto
    {
        public Guid Guid { get; set; }

        public string CompanyName { get; set; }

        public DateTimeOffset? DeletedDate { get; set; }
    }
}
