/*
 * Opens a URL through the browser service, both as a bindable command and as an awaitable method.
 * The command calls the method from an async void handler, so its caller cannot await the result.
 */
namespace ralsaLio.ViewModels.Helpers
{
    using System.Threading.Tasks;
    using ralsaLio.Providers;
    using ralsaLio.Services.Browser;
    using ralsaLio.Utils;
    using ralsaLio.Utils.Attributes;
    using Prism.Commands;

    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class LinkCommandProvider : ILinkCommandProvider
    {
        private DelegateCommand<string> linkCommand;

        public DelegateCommand<string> LinkCommand =>
            linkCommand ??= new DelegateCommand<string>(
                ExecuteLinkCommand,
                CanExecuteLinkCommand);

        public Task ExecuteLinkCommandAsync(string url)
        {
            // The raw string is turned into a WebLink before the browser service gets it.
            var webLink = WebLink.Get(url);
            return ContainerProvider.Resolve<IBrowserService>().TryOpenBrowser(webLink);
        }

        private async void ExecuteLinkCommand(string url)
        {
            await ExecuteLinkCommandAsync(url);
        }

        private bool CanExecuteLinkCommand(string arg)
        {
            // The command can always run, whatever the argument.
            return true;
        }
    }
}
