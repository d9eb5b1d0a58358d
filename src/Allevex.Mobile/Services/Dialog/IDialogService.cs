/*
 * Offers the same three calls as IPage, with default button labels of "OK" and "Cancel".
 * LocationHistoryViewModel treats false from Query as a refusal.
 */
using System.Threading.Tasks;

namespace Allevex.Mobile.Services.Dialog
{
    public interface IDialogService
    {
        Task Alert(string title, string message, string dismiss = "OK");
        Task<bool> Query(string title, string message, string accept = "OK", string cancel = "Cancel");
        Task<string> ActionSheet(string title, string cancel, string destruction, params string[] buttons);
    }
}
