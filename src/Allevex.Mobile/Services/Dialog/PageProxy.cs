/*
 * Shows alerts, yes/no queries and action sheets on the application's current main page, which is
 * looked up on every call rather than cached, so dialogs follow whatever page is main at that
 * moment. Query returns true when the accept button is chosen, and Navigation exposes that same
 * page's navigation stack.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Allevex.Mobile.Services.Dialog
{
    public class PageProxy: IPage, IDialogService
    {
        public async Task Alert(string title, string message, string cancel)
        {
            await Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        public async Task<bool> Query(string title, string message, string accept, string cancel)
        {
            return await Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
        }

        public async Task<string> ActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return await Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        public INavigation Navigation => Xamarin.Forms.Application.Current.MainPage.Navigation;
    }
}
