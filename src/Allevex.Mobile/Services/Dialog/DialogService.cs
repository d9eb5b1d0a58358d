/*
 * Forwards alerts, confirmations and action sheets to the IPage resolved once from the
 * DependencyService when this service is constructed, passing arguments through unchanged; the
 * defaults supply "OK" and "Cancel" as button labels.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Allevex.Mobile.Services.Dialog
{
    public class DialogService : IDialogService
    {
        private readonly IPage _page = DependencyService.Get<IPage>();

        public Task Alert(string title, string message, string dismiss = "OK")
            => _page.Alert(title, message, dismiss);
        public async Task<bool> Query(string title, string message, string accept = "OK", string cancel = "Cancel")
            => await _page.Query(title, message, accept, cancel);
        public async Task<string> ActionSheet(string title, string cancel, string destruction, params string[] buttons)
            => await _page.ActionSheet(title, cancel, destruction, buttons);
    }
}
