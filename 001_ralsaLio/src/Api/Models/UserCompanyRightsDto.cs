/*
 * Holds a user's rights within a company, including warehouse rights, and compares those warehouse
 * rights with another list by warehouse division only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Api.Models
{
    public class UserCompanyRightsDto
    {
        public bool HasAccessToDashboard { get; set; }

        public bool HasAccessToDocumentsOfOtherUsers { get; set; }

        public List<WarehouseRightDto> WarehouseRights { get; set; }

        public DateTimeOffset? ModifiedDateOfRights { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Both lists are equal when they hold the same WarehouseDivisionGuid values in any order,
        /// and Guid fields are not compared. For example, [B, A] and [A, B] both sort to [A, B] and
        /// match, while [A, A] and [A, B] differ at the second position.
        /// </summary>
        public bool CompareWarehouseRights(List<WarehouseRightDto> warehouseRightsToCompare)
        {
            // Two null lists count as equal, but a null list never equals a non-null one.
            if (WarehouseRights == null)
            {
                return warehouseRightsToCompare == null;
            }

            if (warehouseRightsToCompare == null
                || WarehouseRights.Count != warehouseRightsToCompare.Count)
            {
                return false;
            }

            if (WarehouseRights.Any())
            {
                var sortedCollection1 = WarehouseRights.OrderBy(i => i.WarehouseDivisionGuid).ToList();
                var sortedCollection2 = warehouseRightsToCompare.OrderBy(i => i.WarehouseDivisionGuid).ToList();

                for (var i = 0; i < sortedCollection1.Count; i++)
                {
                    if (!sortedCollection1[i].WarehouseDivisionGuid.Equals(sortedCollection2[i].WarehouseDivisionGuid))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
