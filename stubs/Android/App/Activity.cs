// Stands in for Android.App.Activity and Application (a screen with its lifecycle; the application context).
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        // The system's calls (PhoneSystem).
        internal void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        internal void Start() => OnStart();
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void NewIntent(Intent intent) => OnNewIntent(intent);
    }

    public class Application : ContextWrapper
    {
        /// <summary>
        /// Null until something inside the stub sets it, unlike Xamarin.Android, where
        /// Application.Context always gives the running app's context.
        /// </summary>
        public static Context Context { get; internal set; }
    }
}
