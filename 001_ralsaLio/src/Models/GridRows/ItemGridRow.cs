/*
 * Display row for the item report; Amount is inherited, and Date is passed through
 * GetLocalTimeFromUtcDatabaseTime on every set.
 */
using ralsaLio.Utils.Extensions;
using System;

namespace ralsaLio.Models.GridRows
{
    public class ItemGridRow : GridRowBase
    {
        private DateTimeOffset date;

        public string Name { get; set; }

        public DateTimeOffset Date { get => date; set => date = GetLocalTimeFromUtcDatabaseTime(value); }

        public decimal Quantity { get; set; }

        public string UnitOfMeasurement { get; set; }

        public decimal Price { get; set; }
    }
}
