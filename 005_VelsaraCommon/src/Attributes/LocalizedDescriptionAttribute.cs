/*
 * Supplies a Description looked up by key in a resource table on each read; when the lookup gives
 * null or empty text, the key is shown wrapped in double brackets so a missing entry stays
 * visible.
 */
using System.ComponentModel;
using System.Resources;

namespace Velsara.Common.Attributes
{
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string resourceKey;
        private readonly ResourceManager resourceManager;

        public LocalizedDescriptionAttribute(string resourceKey, System.Type resourceType)
        {
            resourceManager = new ResourceManager(resourceType);
            this.resourceKey = resourceKey;
        }


        public override string Description
        {
            get
            {
                // GetString with no culture argument uses the current UI culture, so the text
                // follows culture changes made after the attribute was created.
                string description = resourceManager.GetString(resourceKey);
                return string.IsNullOrEmpty(description)
                    ? $"[[{resourceKey}]]"
                    : description;
            }
        }
    }
}
