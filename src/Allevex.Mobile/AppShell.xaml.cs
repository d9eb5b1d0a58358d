/*
 * Creates the app's Shell and applies the same configured theme choice as App, with a matching
 * background colour for each theme.
 */
using Allevex.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();

            // This string comparison must stay in step with the one in App so that both use the
            // same theme.
            if (Config.ConfigContainer.Instance.Theme == "NinjaLocator")
            {
                Resources = new Styles.NinjaTheme();
                BackgroundColor = Color.FromHex("#04a8e7");
            }
            else
            {
                Resources = new Styles.AllevexTheme();
                BackgroundColor = Color.FromHex("#394367");
            }
        }
    }
}
