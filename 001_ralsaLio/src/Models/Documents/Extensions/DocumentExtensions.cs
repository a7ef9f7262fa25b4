/*
 * Helpers that move business-partner data onto a document and give a document new identities.
 * SetBusinessPartner copies the partner's id, names, contact and address fields onto the document.
 * UnsetBusinessPartner clears exactly the same set of fields back to null. ChangeId is a plain
 * static method rather than an extension method. It gives the document and each of its items fresh
 * Guids, so the result can be stored as a separate record.
 */
using System;

namespace ralsaLio.Models.Documents.Extensions
{
    public static class DocumentExtensions
    {
        /// <summary>
        /// The partner must be non-null. This is a field-by-field snapshot, so later edits to the
        /// partner do not reach the document.
        /// </summary>
        public static void SetBusinessPartner(this IDocument document, BusinessPartner businessPartner)
        {
            document.BusinessPartnerId = businessPartner.Id;
            document.CompanyName = businessPartner.CompanyName;
            document.Name = businessPartner.Name;
            document.City = businessPartner.City;
            document.Country = businessPartner.Country;
            document.Division = businessPartner.Division;
            document.Email = businessPartner.Email;
            document.Fax = businessPartner.Fax;
            document.Phone = businessPartner.Phone;
            document.MobilePhone = businessPartner.MobilePhone;
            document.IdentificationNumber = businessPartner.IdentificationNumber;
            document.TaxIdentificationNumber = businessPartner.TaxIdentificationNumber;
            document.Street = businessPartner.Street;
            document.Zip = businessPartner.Zip;
        }

        /// <summary>
        /// Keep this list in step with SetBusinessPartner, so unsetting leaves no partner field
        /// behind.
        /// </summary>
        public static void UnsetBusinessPartner(this IDocument document)
        {
            document.BusinessPartnerId = null;
            document.CompanyName = null;
            document.Name = null;
            document.City = null;
            document.Country = null;
            document.Division = null;
            document.Email = null;
            document.Fax = null;
            document.Phone = null;
            document.MobilePhone = null;
            document.IdentificationNumber = null;
            document.TaxIdentificationNumber = null;
            document.Street = null;
            document.Zip = null;
        }

        public static void ChangeId(IDocument document)
        {
            // The document id is replaced first so that the loop below links every item to the new
            // id, not the old one.
            document.Id = Guid.NewGuid();

            // Items must be non-null, because a foreach over null throws a NullReferenceException.
            foreach(var item in document.Items)
            {
                item.Id = Guid.NewGuid();
                item.MasterId = document.Id;
            }
        }
    }
}
