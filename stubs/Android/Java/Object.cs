// Stands in for Java.Lang.Object (the base of bound Java objects) and Java.Interop's JavaCast<T>().
namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}

namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        // A Java cast: null when the object is not of that type.
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class
        {
            return instance as T;
        }
    }
}
