/*
 * Sends Firebase Analytics events, screen views, the user id and user properties for the current
 * activity. Every event name passes through FirebaseHelper.FormatEventId, and SetCurrentScreen is
 * a ScreenView event whose two parameters carry the screen name and class.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Allevex.Mobile.Services.Firebase;
using Xamarin.Essentials;

namespace Allevex.Mobile.Droid.Services.Firebase {
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService {
        public void SendEvent(string eventId)
        {
            SendEvent(eventId, null);
        }

        public void SendEvent(string eventId, IDictionary<string, string> parameters)
        {
            var firebaseAnalytics = global::Firebase.Analytics.FirebaseAnalytics.GetInstance(Platform.CurrentActivity);
            eventId = FirebaseHelper.FormatEventId(eventId);

            // With no parameters the event is logged with no bundle. Otherwise every pair is put
            // in as a string, so values that look numeric reach Firebase as text.
            if (parameters == null) {
                firebaseAnalytics.LogEvent(eventId, null);
                return;
            }
            
            var bundle = new Bundle();
            foreach (var data in parameters) {
                bundle.PutString(data.Key, data.Value);
            }
            
            firebaseAnalytics.LogEvent(eventId, bundle);
        }

        public void SetCurrentScreen(string screenName, string className) {
            SendEvent(global::Firebase.Analytics.FirebaseAnalytics.Event.ScreenView, new Dictionary<string, string> {
                {global::Firebase.Analytics.FirebaseAnalytics.Param.ScreenName, screenName},
                {global::Firebase.Analytics.FirebaseAnalytics.Param.ScreenClass, className},
            });
        }

        public void SetUserId(Guid userId) {
            var firebaseAnalytics = global::Firebase.Analytics.FirebaseAnalytics.GetInstance(Platform.CurrentActivity);
            // The Guid is sent in its default hyphenated string form.
            firebaseAnalytics.SetUserId(userId.ToString());
        }

        public void SetUserProperty(string name, string value) {
            var firebaseAnalytics = global::Firebase.Analytics.FirebaseAnalytics.GetInstance(Platform.CurrentActivity);
            firebaseAnalytics.SetUserProperty(name, value);
        }
    }
}
