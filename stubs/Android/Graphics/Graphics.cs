// Stands in for Android.Graphics: Color, Bitmap and BitmapFactory (a bitmap keeps the bytes or the resource id it came from).
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        Color(uint argb)
        {
            _argb = unchecked((int)argb);
        }

        public static Color Green => new Color(0xFF00FF00);

        public static explicit operator int(Color color) => color._argb;
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(byte[] bytes, int resourceId)
        {
            Bytes = bytes;
            ResourceId = resourceId;
        }

        // The encoded picture it was decoded from, or null for a resource.
        public byte[] Bytes { get; }

        // The drawable it was decoded from, or 0.
        public int ResourceId { get; }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeStream(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return new Bitmap(bytes.ToArray(), 0);
        }

        public static Bitmap DecodeResource(Resources res, int id)
        {
            return new Bitmap(null, id);
        }
    }
}
