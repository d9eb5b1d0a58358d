// Stands in for Android.Net.Uri (an unchecked URI string).
using System;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        // The decoded value of the first parameter of that name in the query, or null.
        public string GetQueryParameter(string key)
        {
            // Opaque URIs such as mailto: are searched too. Android's GetQueryParameter throws for
            // them.
            var query = _text.IndexOf('?');
            if (query < 0)
            {
                return null;
            }
            var end = _text.IndexOf('#', query);
            var parts = _text.Substring(query + 1, (end < 0 ? _text.Length : end) - query - 1).Split('&');
            foreach (var part in parts)
            {
                var pair = part.Split(new[] { '=' }, 2);
                if (Unescape(pair[0]) == key)
                {
                    return pair.Length > 1 ? Unescape(pair[1]) : "";
                }
            }
            return null;
        }

        static string Unescape(string value)
        {
            return System.Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
