/*
 * Exposes three Entry controls declared in the page's compiled XAML as read-only properties, which
 * are set once in the constructor so other code can read the page's inputs.
 */
namespace ralsaLio.Views.Hardware.Tabs
{
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class HardwareTerminalTabPage : global::Xamarin.Forms.ContentPage
	{
        public global::Xamarin.Forms.Entry TerminalIpEntry { get; }
        public global::Xamarin.Forms.Entry TerminalPortEntry { get; }
        public global::Xamarin.Forms.Entry TerminalErcIdEntry { get; }

        public HardwareTerminalTabPage()
		{
			// This must run first: it builds the XAML and assigns the named fields, so copying
			// them any earlier would store null.
			InitializeComponent();
			TerminalIpEntry = TerminalIpEntryName;
            TerminalPortEntry = TerminalPortEntryName;
            TerminalErcIdEntry = TerminalErcIdEntryName;
        }
    }
}
