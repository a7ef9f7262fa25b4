/*
 * Marks a field class with its identifier, which is available as text and as ASCII bytes; the
 * bytes are recomputed on each read.
 */
using System;
using Velsara.Terminals.Extensions;

namespace Velsara.Terminals.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    internal class FieldIdAttribute : Attribute
    {
        internal string FieldId { get; }
        internal byte[] RawFieldId => FieldId.ToAsciiBytes();

        public FieldIdAttribute(string fieldId)
        {
            FieldId = fieldId;
        }
    }
}
