/*
 * Popup that shows its XAML content and offers a close handler that pops the popup stack.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnpaidMessageView : PopupPage
    {
        public UnpaidMessageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes the topmost popup from the popup navigation stack.
        /// </summary>
        public async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
