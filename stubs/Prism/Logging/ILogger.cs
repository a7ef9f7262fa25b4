// Stand-in for Prism's ILogger: App.xaml.cs names it in a using alias and uses nothing of it.
namespace Prism.Logging
{
    public interface ILogger
    {
    }
}
