/*
 * Code-behind for a popup view whose close handler dismisses the topmost popup page.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkSuccess
    {
        public LinkSuccess()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Declared async void so it can serve as an event handler for the close action.
        /// </summary>
        public async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
