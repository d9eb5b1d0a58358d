// Stands in for Android.Views: View, ViewGroup and LayoutInflater (inflates the app's layout XML, embedded as layout/<name>.xml, into views).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Widget;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        /// <summary>
        /// Unset ids are 0 here. Android starts every view at NO_ID, which is -1.
        /// </summary>
        public int Id { get; set; }

        // This view or the first view inside it with that id.
        public T FindViewById<T>(int id) where T : View
        {
            if (Id == id)
            {
                return this as T;
            }
            return (this as ViewGroup)?.Children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
        }
    }

    public class ViewGroup : View
    {
        public List<View> Children { get; } = new List<View>();
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        // Attached to root (and root returned) when given. The layout is the app's Resource.Layout constant of that value; ids "@+id/X" are Resource.Id.X.
        public View Inflate(int resource, ViewGroup root)
        {
            var name = ResourceName("Layout", resource);
            using (var stream = PhoneSystem.AppAssembly.GetManifestResourceStream("layout/" + name + ".xml"))
            {
                var view = Create(XDocument.Load(stream).Root);
                if (root == null)
                {
                    return view;
                }
                root.Children.Add(view);
                return root;
            }
        }

        /// <summary>
        /// Only TextView keeps its type and text. Any other tag becomes a plain View, or a
        /// ViewGroup when it has child elements, whereas Android builds the named class.
        /// </summary>
        View Create(XElement element)
        {
            View view;
            if (element.Name.LocalName == "TextView")
            {
                view = new TextView { Text = (string)element.Attribute(AndroidNs + "text") };
            }
            else if (element.HasElements)
            {
                var group = new ViewGroup();
                group.Children.AddRange(element.Elements().Select(Create));
                view = group;
            }
            else
            {
                view = new View();
            }
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
            {
                view.Id = ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            }
            return view;
        }

        static System.Type ResourceClass(string kind)
        {
            return PhoneSystem.AppAssembly.GetTypes().First(t => t.Name == kind && t.DeclaringType?.Name == "Resource");
        }

        static string ResourceName(string kind, int value)
        {
            return ResourceClass(kind).GetFields().First(f => (int)f.GetValue(null) == value).Name;
        }

        static int ResourceId(string kind, string name)
        {
            return (int)ResourceClass(kind).GetField(name).GetValue(null);
        }
    }
}
