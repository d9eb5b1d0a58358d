// Stands in for Rg.Plugins.Popup.Pages.PopupPage (a page shown over the current one).
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        // Whether a tap outside the popup closes it.
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }
    }
}
