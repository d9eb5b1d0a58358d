// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity (the activity that hosts a Forms app).
using Android.App;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application _application;
        bool _resumed;

        protected void LoadApplication(Application application)
        {
            _application = application;
            // Nothing is drawn: the app is handed to FormsHost instead of being given a content
            // view, as on a phone.
            FormsHost.Load(application, this);
            CheckForAppLink(Intent);
        }

        // The resume right after the launch is no return to the app.
        protected override void OnResume()
        {
            base.OnResume();
            if (_resumed)
                _application?.SendResume();
            _resumed = true;
        }

        protected override void OnPause()
        {
            _application?.SendSleep();
            base.OnPause();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CheckForAppLink(intent);
        }

        void CheckForAppLink(Intent intent)
        {
            if (intent?.Action == Intent.ActionView && intent.Data != null)
                _application.SendOnAppLinkRequestReceived(new System.Uri(intent.Data.ToString()));
        }
    }
}
