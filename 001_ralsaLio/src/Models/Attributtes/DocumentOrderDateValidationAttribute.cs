using System;
using System.ComponentModel.DataAnnotations;
using ralsaLio.Models.Documents;

namespace ralsaLio.Models.Attributtes
{
    /// <summary>
    /// The order date of a document may not lie after the date of the document itself. An empty
    /// order date is valid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DocumentOrderDateValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value is DateTimeOffset dateOrder
                && validationContext.ObjectInstance is IDocument document
                && dateOrder.Date > document.Date.Date)
            {
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
            }

            return ValidationResult.Success;
        }
    }
}
