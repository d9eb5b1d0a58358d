/*
 * Code-behind for a page that, each time it appears, asks its view model for location permissions,
 * warns if they are refused, then checks for a previous login.
 */
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile.Views
{
    [global::Xamarin.Forms.Xaml.XamlCompilation ( Xamarin.Forms.Xaml.XamlCompilationOptions.Compile ) ]
    public partial class JoinNow
        : global::Xamarin.Forms.ContentPage
    {
        private readonly ViewModels.JoinNowViewModel _context;
        public JoinNow ()
        {
            InitializeComponent ();

            // Must follow InitializeComponent, which loads the page's XAML; the cast throws if the
            // binding context is another type.
            _context = (ViewModels.JoinNowViewModel)BindingContext;
        }
        protected override async void OnAppearing ()
        {
            base.OnAppearing ();

            var hasLocationPermissions = await _context.CheckLocationsPermissions ();
            if ( !hasLocationPermissions )
            {
                // Awaited, so the login check below waits until the user dismisses this alert.
                await DisplayAlert ("Warning", "Because you did not accept locations permissions, this app will not work correctly." , "Ok" );
            }

            await _context.CheckIfPreviouslyLoggedIn ();
        }
    }
}
