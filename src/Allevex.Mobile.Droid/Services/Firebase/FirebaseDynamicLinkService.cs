/*
 * Builds short Firebase Dynamic Links for sharing and resolves incoming links back to the deep
 * link they wrap. Build fills one builder with the target URI, the configured domain prefix and
 * the store details for both platforms. It adds an optional social preview and, when a UTM
 * campaign is given, Google Analytics and iTunes Connect tracking, then awaits the short link.
 * GetDeeplink asks Firebase to resolve a received link and collects UTM values into a
 * UserAttributionModel, taking them from the received link first and from the deep link if none
 * were found there.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Gms.Extensions;
using Allevex.Mobile.Config;
using Allevex.Mobile.Services.Firebase;
using Firebase.DynamicLinks;
using Java.Interop;

namespace Allevex.Mobile.Droid.Services.Firebase {
    public class FirebaseDynamicLinkService : IFirebaseDynamicLinkReceiver, IFirebaseDynamicLinkBuilder
    {
        public async Task<string> Build(string uri, DynamicLinkMetaParameters meta, DynamicLinkUtmParameters utm = null)
        {
            var builder = FirebaseDynamicLinks.Instance.CreateDynamicLink();

            builder.SetLink(global::Android.Net.Uri.Parse(uri));
            builder.SetDomainUriPrefix(ConfigContainer.Instance.DynamicLinkUrl);

            // Both platforms are always set from config, so every link carries the package name,
            // the bundle id and the App Store id.
            builder.SetAndroidParameters(new DynamicLink.AndroidParameters.Builder(ConfigContainer.Instance.PackageName).Build());
            builder.SetIosParameters(new DynamicLink.IosParameters.Builder(ConfigContainer.Instance.BundleId)
                .SetAppStoreId(ConfigContainer.Instance.AppStoreId)
                .Build());

            // With no meta the preview tags are left out entirely. When meta is given, each
            // missing field falls back to the FirebaseHelper default; for example, a meta with
            // only a Title still gets the default description and image.
            if (meta != null) {
                builder.SetSocialMetaTagParameters(new DynamicLink.SocialMetaTagParameters.Builder()
                    .SetTitle(meta?.Title ?? FirebaseHelper.SocialMetaTagDefaultTitle)
                    .SetDescription(meta?.Description ?? FirebaseHelper.SocialMetaTagDefaultDescription)
                    .SetImageUrl(global::Android.Net.Uri.Parse(meta?.ImageUrl ?? FirebaseHelper.SocialMetaTagDefaultImageUrl))
                    .Build());
            }

            // All UTM tracking hinges on Campaign: without it, Medium, Source, Content, Term and
            // the iTunes tokens are all ignored.
            if(!string.IsNullOrWhiteSpace(utm?.Campaign)) {
                var analytics = new DynamicLink.GoogleAnalyticsParameters.Builder()
                    .SetCampaign(utm.Campaign)
                    .SetMedium(utm.Medium)
                    .SetSource(utm.Source);
                    
                if (!string.IsNullOrWhiteSpace(utm?.Content)) {
                    analytics.SetContent(utm.Content);
                }
                    
                if (!string.IsNullOrWhiteSpace(utm?.Term)) {
                    analytics.SetTerm(utm.Term);
                }
                
                builder.SetGoogleAnalyticsParameters(analytics.Build());

                // The iTunes block is attached whenever a campaign exists, even when none of its
                // tokens are set.
                var itunesAnalytics = new DynamicLink.ItunesConnectAnalyticsParameters.Builder();
                if (!string.IsNullOrWhiteSpace(utm?.ITunesAffiliateToken)) {
                    itunesAnalytics.SetAffiliateToken(utm.ITunesAffiliateToken);
                }

                if (!string.IsNullOrWhiteSpace(utm?.ITunesCampaignToken)) {
                    itunesAnalytics.SetCampaignToken(utm.ITunesCampaignToken);
                }

                if (!string.IsNullOrWhiteSpace(utm?.ITunesProviderToken)) {
                    itunesAnalytics.SetProviderToken(utm.ITunesProviderToken);
                }
                builder.SetItunesConnectAnalyticsParameters(itunesAnalytics.Build());
            }
            
            builder.BuildDynamicLink();
            // If the awaited result cannot be cast to IShortDynamicLink, the caller gets an empty
            // string instead of a URL.
            var shortLinkResult = await builder.BuildShortDynamicLink();
            var shortDynamicLink = shortLinkResult.JavaCast<IShortDynamicLink>();
            return shortDynamicLink != null ? shortDynamicLink.ShortLink.ToString() : "";
        }

        public async Task<UserAttributionModel> GetDeeplink(Uri sourceLink) {
            var searchString = sourceLink.AbsoluteUri;
            // IsSuccess stays false unless Firebase returns link data, so a link that is not a
            // dynamic link still comes back with any UTM values found in it.
            var result = new UserAttributionModel {
                SourceUri = sourceLink,
                IsSuccess = false
            };

            try {

                var fba = global::Firebase.Analytics.FirebaseAnalytics.GetInstance(global::Android.App.Application.Context);
                
                var utmFound = FirebaseHelper.GetUtmParams(sourceLink, result);

                var dynamicLinkData =
                    await FirebaseDynamicLinks.Instance.GetDynamicLink(global::Android.Net.Uri.Parse(searchString));
            
                var pendingDynamicLink = dynamicLinkData.JavaCast<PendingDynamicLinkData>();
                if (pendingDynamicLink != null) {
                    result.DeepLink = new Uri(pendingDynamicLink.Link.ToString());
                    result.IsSuccess = true;
                }

                if (result.IsSuccess && !utmFound) {
                    FirebaseHelper.GetUtmParams(result.DeepLink, result);
                }

                return result;
            }
            catch (Exception e) {
                var properties = new Dictionary<string, string>();
                properties.Add("Link",searchString);
                properties.Add("Where", "GetDeeplink");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, properties);
                throw;
            }
        }
    }
}
