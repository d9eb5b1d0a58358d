// Stands in for Android.OS.Bundle (a map of string keys to values).
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void PutString(string key, string value)
        {
            // A null key throws here. Android's Bundle accepts it.
            _values[key] = value;
        }

        public string GetString(string key)
        {
            return _values.TryGetValue(key, out var value) ? value as string : null;
        }

        public ICollection<string> KeySet()
        {
            return _values.Keys;
        }
    }
}
