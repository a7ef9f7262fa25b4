using System;

namespace ralsaLio.Models.Attributtes
{
    /// <summary>
    /// Marks a table property whose index (named Type_Property) stays in place while the
    /// connection provider drops the other indexes for a bulk write.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RetainIndexAttributte : Attribute
    {
    }
}
