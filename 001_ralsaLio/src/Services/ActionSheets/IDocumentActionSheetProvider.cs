/*
 * Declares how an action sheet is shown for one document grid row, generic over the row type,
 * after a navigation service is supplied.
 */
using ralsaLio.Models.Documents;
using Prism.Navigation;
using System.Threading.Tasks;

namespace ralsaLio.Services.ActionSheets
{
    public interface IDocumentActionSheetProvider<TDocumentGridRow>
        where TDocumentGridRow : DocumentGridRowBase
    {
        void Initialize(INavigationService navigationService);

        Task ShowActionSheet(TDocumentGridRow document);
    }
}
