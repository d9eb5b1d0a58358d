// Stands in for Firebase.DynamicLinks: builds dynamic links under the domain prefix and resolves them locally to the deep link in their "link" parameter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Tasks;

namespace Firebase.DynamicLinks
{
    public class FirebaseDynamicLinks : Java.Lang.Object
    {
        public static FirebaseDynamicLinks Instance { get; } = new FirebaseDynamicLinks();

        public DynamicLink.Builder CreateDynamicLink()
        {
            return new DynamicLink.Builder();
        }

        // The result is a PendingDynamicLinkData, or null when the link carries no deep link.
        public Task GetDynamicLink(Android.Net.Uri dynamicLink)
        {
            var link = dynamicLink.GetQueryParameter("link");
            return new Task(link == null ? null : new PendingDynamicLinkData(Android.Net.Uri.Parse(link)));
        }
    }

    public class PendingDynamicLinkData : Java.Lang.Object
    {
        internal PendingDynamicLinkData(Android.Net.Uri link)
        {
            Link = link;
        }

        public Android.Net.Uri Link { get; }
    }

    public interface IShortDynamicLink
    {
        Android.Net.Uri ShortLink { get; }
    }

    class ShortDynamicLink : Java.Lang.Object, IShortDynamicLink
    {
        public ShortDynamicLink(Android.Net.Uri shortLink)
        {
            ShortLink = shortLink;
        }

        public Android.Net.Uri ShortLink { get; }
    }

    public class DynamicLink : Java.Lang.Object
    {
        DynamicLink(Android.Net.Uri uri)
        {
            Uri = uri;
        }

        public Android.Net.Uri Uri { get; }

        // The query parameters a group of settings adds to the long link.
        public abstract class Parameters : Java.Lang.Object
        {
            internal List<KeyValuePair<string, string>> Query { get; } = new List<KeyValuePair<string, string>>();

            internal void Add(string key, string value)
            {
                if (value != null)
                {
                    Query.Add(new KeyValuePair<string, string>(key, value));
                }
            }
        }

        public class AndroidParameters : Parameters
        {
            public class Builder : Java.Lang.Object
            {
                readonly AndroidParameters _parameters = new AndroidParameters();

                public Builder(string packageName)
                {
                    _parameters.Add("apn", packageName);
                }

                public AndroidParameters Build() => _parameters;
            }
        }

        public class IosParameters : Parameters
        {
            public class Builder : Java.Lang.Object
            {
                readonly IosParameters _parameters = new IosParameters();

                public Builder(string bundleId)
                {
                    _parameters.Add("ibi", bundleId);
                }

                public Builder SetAppStoreId(string appStoreId)
                {
                    _parameters.Add("isi", appStoreId);
                    return this;
                }

                public IosParameters Build() => _parameters;
            }
        }

        public class SocialMetaTagParameters : Parameters
        {
            public class Builder : Java.Lang.Object
            {
                readonly SocialMetaTagParameters _parameters = new SocialMetaTagParameters();

                public Builder SetTitle(string title)
                {
                    _parameters.Add("st", title);
                    return this;
                }

                public Builder SetDescription(string description)
                {
                    _parameters.Add("sd", description);
                    return this;
                }

                public Builder SetImageUrl(Android.Net.Uri imageUrl)
                {
                    _parameters.Add("si", imageUrl?.ToString());
                    return this;
                }

                public SocialMetaTagParameters Build() => _parameters;
            }
        }

        public class GoogleAnalyticsParameters : Parameters
        {
            public class Builder : Java.Lang.Object
            {
                readonly GoogleAnalyticsParameters _parameters = new GoogleAnalyticsParameters();

                public Builder SetCampaign(string campaign)
                {
                    _parameters.Add("utm_campaign", campaign);
                    return this;
                }

                public Builder SetMedium(string medium)
                {
                    _parameters.Add("utm_medium", medium);
                    return this;
                }

                public Builder SetSource(string source)
                {
                    _parameters.Add("utm_source", source);
                    return this;
                }

                public Builder SetContent(string content)
                {
                    _parameters.Add("utm_content", content);
                    return this;
                }

                public Builder SetTerm(string term)
                {
                    _parameters.Add("utm_term", term);
                    return this;
                }

                public GoogleAnalyticsParameters Build() => _parameters;
            }
        }

        public class ItunesConnectAnalyticsParameters : Parameters
        {
            public class Builder : Java.Lang.Object
            {
                readonly ItunesConnectAnalyticsParameters _parameters = new ItunesConnectAnalyticsParameters();

                public Builder SetAffiliateToken(string affiliateToken)
                {
                    _parameters.Add("at", affiliateToken);
                    return this;
                }

                public Builder SetCampaignToken(string campaignToken)
                {
                    _parameters.Add("ct", campaignToken);
                    return this;
                }

                public Builder SetProviderToken(string providerToken)
                {
                    _parameters.Add("pt", providerToken);
                    return this;
                }

                public ItunesConnectAnalyticsParameters Build() => _parameters;
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Dictionary<Type, Parameters> _parameters = new Dictionary<Type, Parameters>();
            Android.Net.Uri _link;
            string _domainUriPrefix;

            public Builder SetLink(Android.Net.Uri link)
            {
                _link = link;
                return this;
            }

            public Builder SetDomainUriPrefix(string domainUriPrefix)
            {
                _domainUriPrefix = domainUriPrefix;
                return this;
            }

            public Builder SetAndroidParameters(AndroidParameters parameters) => Set(parameters);

            public Builder SetIosParameters(IosParameters parameters) => Set(parameters);

            public Builder SetSocialMetaTagParameters(SocialMetaTagParameters parameters) => Set(parameters);

            public Builder SetGoogleAnalyticsParameters(GoogleAnalyticsParameters parameters) => Set(parameters);

            public Builder SetItunesConnectAnalyticsParameters(ItunesConnectAnalyticsParameters parameters) => Set(parameters);

            Builder Set(Parameters parameters)
            {
                _parameters[parameters.GetType()] = parameters;
                return this;
            }

            // The long link: the deep link and every parameter set.
            public DynamicLink BuildDynamicLink()
            {
                return new DynamicLink(LinkWith(_parameters.Values.SelectMany(p => p.Query)));
            }

            // The result is an IShortDynamicLink: made here (no Firebase service), under the prefix, carrying the deep link.
            public Task BuildShortDynamicLink()
            {
                // Unlike the Firebase service, which returns a short path under the prefix, this
                // result is the prefix with only the link parameter, so the Android, iOS, social
                // and analytics parameters set on the builder are left out of it.
                return new Task(new ShortDynamicLink(LinkWith(Enumerable.Empty<KeyValuePair<string, string>>())));
            }

            Android.Net.Uri LinkWith(IEnumerable<KeyValuePair<string, string>> query)
            {
                var all = new[] { new KeyValuePair<string, string>("link", _link.ToString()) }.Concat(query);
                return Android.Net.Uri.Parse(_domainUriPrefix.TrimEnd('/') + "/?"
                    + string.Join("&", all.Select(q => q.Key + "=" + System.Uri.EscapeDataString(q.Value))));
            }
        }
    }
}
