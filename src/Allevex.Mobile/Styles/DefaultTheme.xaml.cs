/*
 * Code-behind for a XAML resource dictionary that is compiled ahead of time.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultTheme : ResourceDictionary
    {
        /// <summary>
        /// Loads the resources declared in the XAML markup into this dictionary.
        /// </summary>
        public DefaultTheme() => InitializeComponent();
    }
}
