/*
 * Builds CDN image URIs as base URL, container and image name joined by single slashes; both
 * public builders route through BuildCdnUri, which returns null when the configured base URL or
 * the image name is null.
 */
using Allevex.Mobile.Config;
using System;

namespace Allevex.Mobile.Helpers
{
    public static class CdnUrlHelper
    {
        public static Uri BuildProfileImageUri(Guid deviceId, int width = 100, int height = 100)
        {
            // For example, a 200 by 150 request gives "{deviceId}-200x150-resized".
            var imageName = $"{deviceId}-{width}x{height}-resized";
            return BuildCdnUri("profile-pictures", imageName);
        }

        public static Uri BuildAppImageUri(string imageName)
        {
            return BuildCdnUri("mobile-images", imageName);
        }

        public static Uri BuildCdnUri(string container, string imageName)
        {
            var url = ConfigContainer.Instance.CdnUrl;
            if (imageName == null || url == null) return null;
            // So "logo" and "logo.png" map to the same URI.
            if (!imageName.EndsWith(".png")) imageName += ".png";
            url = url.Trim('/');
            container = container.Trim('/');
            imageName = imageName.Trim('/');
            return new Uri($"{url}/{container}/{imageName}");
        }
    }
}
