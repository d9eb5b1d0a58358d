/*
 * Prepares values for Firebase analytics and link attribution: event-name constants, a normaliser
 * that turns arbitrary text into an event id within the length limit, and helpers that read
 * utm_source, utm_medium and utm_campaign from a link's query string. The UTM values land either
 * in a new UtmParameters or in a caller's UserAttributionModel, and both report success when at
 * least one of the three is non-blank. The remaining classes are plain property bags for link
 * metadata and attribution.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;

namespace Allevex.Mobile.Services.Firebase
{
    public static class FirebaseHelper
    {
        /// <summary>
        /// Used by FormatEventId as the cut-off length after characters have been replaced.
        /// </summary>
        public const int MaxEventLength = 40;
        public const string SocialMetaTagDefaultTitle = "Join Numerous";
        public const string SocialMetaTagDefaultDescription = "Unlock the power of your data.";
        public const string SocialMetaTagDefaultImageUrl = @"https://cdn.app.example/mobile-assets/GraphicWelcome.png";

        /// <summary>
        /// Every name here is already lower case with underscores and under 40 characters, so
        /// FormatEventId returns it unchanged.
        /// </summary>
        public static class Events
        {
            public const string ScreenView = "screen_view";
            public const string ScreenName = "screen_name";
            public const string ScreenClass = "screen_class";
            public const string SignUp = "sign_up";
            public const string Login = "login";
            public const string InAppPurchase = "in_app_purchase";
            public const string InAppPurchaseFailed = "in_app_purchase_failed";
        }

        /// <summary>
        /// From documentation:
        /// Max value length: 100
        /// Max supported parameters: 25
        /// Max length of parameter name: 40
        /// These limits are not adjustable.
        /// Event names are validated to the following constraints, enforced first at client libraries, then in the Google Analytics for Firebase Android and iOS SDKs:
        /// Only alphanumeric characters or underscores are allowed. 
        /// First character must be a letter.
        /// Maximum length 40.
        /// "_" is reserved to signify an action built into the SDK, so event names must not start with "_".
        /// </summary>
        public static string FormatEventId(string eventId)
        {
            // Null, empty or whitespace-only input gives the fixed id "unknown" rather than an
            // empty event name.
            if (string.IsNullOrWhiteSpace(eventId))
                return "unknown";

            // Each run of characters outside ASCII letters, digits and underscore becomes one
            // underscore, e.g. "Sign In!" becomes "Sign_In_" and then "sign_in_" after
            // lowercasing.
            eventId = Regex.Replace(eventId, @"[^a-zA-Z0-9_]+", "_", RegexOptions.Compiled);
            eventId = eventId.ToLower();
            // Truncating after the replacement bounds the final length: a 50-character result
            // keeps its first 40 characters, and a shorter one is kept whole.
            eventId = eventId.Substring(0, Math.Min(MaxEventLength, eventId.Length));

            return eventId;
        }

        public static UtmParameters GetUtmParams(string url)
        {
            var utm = new UtmParameters();

            if (!string.IsNullOrEmpty(url))
            {
                // Only empty input is screened, so a relative or malformed string makes this
                // constructor throw UriFormatException.
                var uri = new Uri(url);
                // Get returns null for a parameter that is absent, so ParamsFound is false when
                // none of the three is in the query.
                var queryParams = HttpUtility.ParseQueryString(uri.Query);

                utm.Source = queryParams.Get("utm_source");
                utm.Medium = queryParams.Get("utm_medium");
                utm.Campaign = queryParams.Get("utm_campaign");
            }

            return utm;
        }

        /// <summary>
        /// Writes into the caller's model and returns whether any of the three UTM fields is
        /// non-blank; with a null uri the model is left untouched, so the result reflects whatever
        /// values it already held.
        /// </summary>
        public static bool GetUtmParams(Uri uri, UserAttributionModel model)
        {
            if (uri != null)
            {
                var queryParams = HttpUtility.ParseQueryString(uri?.Query);

                model.UtmSource = queryParams.Get("utm_source");
                model.UtmMedium = queryParams.Get("utm_medium");
                model.UtmCampaign = queryParams.Get("utm_campaign");
            }

            return !string.IsNullOrWhiteSpace(model.UtmSource)
                || !string.IsNullOrWhiteSpace(model.UtmMedium)
                || !string.IsNullOrWhiteSpace(model.UtmCampaign);
        }

        /// <summary>
        /// Returns every decoded query parameter of the uri, not just the UTM ones.
        /// </summary>
        public static NameValueCollection GetQueryParams(Uri uri)
        {
            return HttpUtility.ParseQueryString(uri.Query);
        }

        /// <summary>
        /// Like the names in Events, each is lower case with underscores and well under the
        /// 40-character limit, so FormatEventId leaves it as it is.
        /// </summary>
        public static class CustomEvents
        {
            public const string LandingPage = "landing_page";
            public const string Home = "home";
            public const string JoinFamily = "join_family";
            public const string JoinNow = "join_now";
            public const string LocationHistory = "location_history";
            public const string NameDevice = "name_device";
            public const string Packages = "packages";
            public const string PermissionRequest = "permission_request";
            public const string ShareFamilyCode = "share_family_code";
            public const string SignIn = "sign_in";
            public const string Settings = "settings";
            public const string SharedCode = "shared_code";
            public const string FamilyCreated = "family_created";
        }
    }

    public class UtmParameters
    {
        public string Source { get; set; }
        public string Medium { get; set; }
        public string Campaign { get; set; }
        /// <summary>
        /// True when at least one of the three values contains non-whitespace text.
        /// </summary>
        public bool ParamsFound =>
            !string.IsNullOrWhiteSpace(Source) ||
            !string.IsNullOrWhiteSpace(Medium) ||
            !string.IsNullOrWhiteSpace(Campaign);
    }

    public class DynamicLinkMetaParameters
    {
        public string Title { get; set; }
        public string ImageUrl { get; set; }
        public string Description { get; set; }
    }
    public class DynamicLinkUtmParameters
    {
        public string Source { get; set; }
        public string Medium { get; set; }
        public string Campaign { get; set; }
        public string Content { get; set; }
        public string Term { get; set; }
        public string ITunesAffiliateToken { get; set; }
        public string ITunesCampaignToken { get; set; }
        public string ITunesProviderToken { get; set; }
    }

    public class UserAttributionModel
    {
        public Uri SourceUri { get; set; }
        public string UtmSource { get; set; }
        public string UtmMedium { get; set; }
        public string UtmCampaign { get; set; }
        public Uri DeepLink { get; set; }
        public bool IsSuccess { get; set; }
    }
}
