/*
 * The signatures follow DisplayAlert and DisplayActionSheet on the Xamarin.Forms Page, with every
 * button label given, so a page can forward to them.
 */
using System.Threading.Tasks;

namespace Allevex.Mobile.Services.Dialog
{
    public interface IPage
    {
        Task Alert(string title, string message, string cancel);
        Task<bool> Query(string title, string message, string accept, string cancel);
        Task<string> ActionSheet(string title, string cancel, string destruction, params string[] buttons);
    }
}
