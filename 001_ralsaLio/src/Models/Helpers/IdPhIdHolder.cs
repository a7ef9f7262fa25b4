/*
 * Pairs a record's Guid Id with its integer PhId.
 */
using System;

namespace ralsaLio.Models.Helpers
{
    public class IdPhIdHolder
    {
        public Guid Id { get; set; }

        public int PhId { get; set; }
    }
}
