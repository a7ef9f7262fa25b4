/*
 * Class-only attribute, not inherited by subclasses, that names the view type a view model is
 * bound to.
 */
using System;

namespace ralsaLio.ViewModels.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class BindViewModelToViewAttribute : Attribute
    {
        public Type ViewType { get; set; }

        public BindViewModelToViewAttribute(Type viewType)
        {
            ViewType = viewType;
        }
    }
}
