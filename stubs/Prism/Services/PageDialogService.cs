// Stand-in for Prism.Forms' PageDialogService: shows the action sheet with the main page's
// DisplayActionSheet and runs the action of the button chosen.
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;

namespace Prism.Services
{
    public class PageDialogService : IPageDialogService
    {
        private readonly IApplicationProvider applicationProvider;

        public PageDialogService(IApplicationProvider applicationProvider)
        {
            this.applicationProvider = applicationProvider;
        }

        /// <summary>
        /// The cancel button is shown as the sheet's cancel choice. A dismissed sheet runs the
        /// cancel button's action; with two buttons of one text the first is run.
        /// </summary>
        public async Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons)
        {
            IActionSheetButton cancelButton = buttons.FirstOrDefault(b => b.IsCancel);
            string[] otherTexts = buttons.Where(b => !b.IsCancel).Select(b => b.Text).ToArray();

            string chosen = await applicationProvider.MainPage.DisplayActionSheet(title, cancelButton?.Text, null, otherTexts);

            IActionSheetButton pressedButton = buttons.FirstOrDefault(b => !b.IsCancel && b.Text == chosen) ?? cancelButton;
            pressedButton?.PressButton();
        }
    }
}
