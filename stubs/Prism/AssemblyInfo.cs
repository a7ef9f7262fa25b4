// Stand-in for Prism.Forms: maps the XAML namespace http://prismlibrary.com to the stand-in's
// XAML-facing namespaces.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]
