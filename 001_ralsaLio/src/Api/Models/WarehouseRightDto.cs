/*
 * One warehouse right, tied to a warehouse division by WarehouseDivisionGuid.
 */
using System;
using ralsaLio.Api.Models.Requests.Interfaces;

namespace ralsaLio.Api.Models
{
    public class WarehouseRightDto
    {
        public Guid Guid { get; set; }

        public Guid WarehouseDivisionGuid { get; set; }
    }
}
