// Stands in for Xamarin.Forms' Android ResourcesProvider (ISystemResourcesProvider): the system
// styles that Device.Styles names, as label styles.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host.Platform
{
    /// <summary>
    /// Each call builds six label styles that set only a fixed font size, while the Android
    /// provider reads both size and text colour from the device theme.
    /// </summary>
    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            ResourceDictionary resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(24);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(16);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return resources;
        }

        private static Style LabelStyle(double fontSize)
        {
            Style style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            return style;
        }
    }
}
