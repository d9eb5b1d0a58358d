// Stands in for Rg.Plugins.Popup's navigation (IPopupNavigation, PopupNavigation.Instance): the stack of shown popups.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        class PopupNavigationImpl : IPopupNavigation
        {
            readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => _stack;

            /// <summary>
            /// animate is ignored and nothing is drawn: a push only adds the page and sends
            /// Appearing, and a pop sends Disappearing to the top page.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                _stack.Add(page);
                ((IPageController)page).SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                var page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
                ((IPageController)page).SendDisappearing();
                return Task.CompletedTask;
            }
        }
    }
}
