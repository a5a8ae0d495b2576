// Stand-in for Android.Views.LayoutInflater of Mono.Android: builds views from Resources/layout XML (Android widgets by
// name, the app's own views by class name, <include>, <merge>, <fragment>).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using AndroidHost;

namespace Android.Views
{
    public partial class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        /// <summary>Where &lt;fragment&gt; elements are added: the activity's or a parent fragment's child managers.</summary>
        internal FragmentHostManager SupportManager { get; set; }
        internal FragmentHostManager AppManager { get; set; }

        public static LayoutInflater From(Context context)
        {
            if (context is Android.App.Activity a) return a.LayoutInflater;
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var framework = FrameworkLayout(resource);
            if (framework != null)
            {
                framework.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                if (root != null && attachToRoot) { root.AddView(framework); return root; }
                return framework;
            }
            var doc = Resources.LoadXml(resource);
            var el = doc.Root;
            if (el.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(el, root);
                return root;
            }
            var view = CreateView(el, root);
            // With a null root, params still come from the view or a fresh ViewGroup and are set;
            // Android leaves them unset then.
            var lp = (root ?? view as ViewGroup ?? new ViewGroup(Context)).GenerateLayoutParams(new XmlAttributeSet(el));
            if (root != null && attachToRoot)
            {
                root.AddView(view, lp);
                return root;
            }
            view.LayoutParameters = lp;
            return view;
        }

        /// <summary>The framework's own row layouts (android.R.layout): a text view with id text1.</summary>
        View FrameworkLayout(int resource)
        {
            // Only these four framework layouts are built in code, as bare views without Android's
            // padding, text appearance or minimum height.
            if (resource == Android.Resource.Layout.SelectDialogSingleChoice || resource == Android.Resource.Layout.SelectDialogMultiChoice)
                return new Android.Widget.CheckedTextView(Context) { Id = Android.Resource.Id.Text1 };
            if (resource == Android.Resource.Layout.SimpleListItem1 || resource == Android.Resource.Layout.SelectDialogItem)
                return new Android.Widget.TextView(Context) { Id = Android.Resource.Id.Text1 };
            return null;
        }

        void InflateChildren(XElement parentElement, ViewGroup parent)
        {
            foreach (var e in parentElement.Elements())
            {
                var name = e.Name.LocalName;
                var attrs = new XmlAttributeSet(e);
                // Android focuses the parent for requestFocus and sets a keyed tag for tag; here
                // both elements are skipped.
                if (name == "requestFocus" || name == "tag")
                    continue;
                if (name == "include")
                {
                    var layout = Resources.IdOfReference(attrs.Get("layout"));
                    int before = parent.ChildCount;
                    Inflate(layout, parent, true);
                    // Id, size and visibility go to the last added child, even the last child of
                    // an included merge layout, which Android leaves untouched.
                    if (parent.ChildCount > before)
                    {
                        var included = parent.GetChildAt(parent.ChildCount - 1);
                        if (attrs.Get("id") != null) included.Id = Host.IdFromXml(attrs.Get("id"));
                        if (attrs.Get("layout_width") != null && attrs.Get("layout_height") != null)
                            included.LayoutParameters = parent.GenerateLayoutParams(attrs);
                        if (attrs.Get("visibility") != null) included.Visibility = View.ParseVisibility(attrs.Get("visibility"));
                    }
                    continue;
                }
                if (name == "fragment" || (name == "androidx.fragment.app.FragmentContainerView" && (attrs.Get("name") ?? attrs.Get("class")) != null))
                {
                    var fv = FragmentHostManager.InflateFragment(this, attrs, parent);
                    parent.AddView(fv, parent.GenerateLayoutParams(attrs));
                    continue;
                }
                var child = CreateView(e, parent);
                parent.AddView(child, parent.GenerateLayoutParams(attrs));
            }
        }

        View CreateView(XElement e, ViewGroup parent)
        {
            var name = e.Name.LocalName;
            if (name == "view")
                name = (string)e.Attribute("class");
            var type = ResolveViewType(name);
            if (type == null)
                throw new InflateException("Binary XML file: Error inflating class " + name);
            var attrs = new XmlAttributeSet(e);
            View view;
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            try
            {
                // Falls back to a (Context) constructor; Android requires the (Context,
                // AttributeSet) one and fails inflation otherwise.
                view = ctor != null
                    ? (View)ctor.Invoke(new object[] { Context, attrs })
                    : (View)Activator.CreateInstance(type, Context);
            }
            catch (TargetInvocationException ex)
            {
                throw new InflateException("Binary XML file: Error inflating class " + name + ": " + ex.InnerException?.Message);
            }
            view.Attributes = attrs;
            view.ApplyXmlAttributes(attrs);
            if (view is ViewGroup group)
                InflateChildren(e, group);
            view.OnFinishInflateInternal();
            return view;
        }

        static Dictionary<string, Type> viewTypes;
        static int viewTypesAssemblies;

        /// <summary>A view class by its layout name: "TextView" (android.widget/view/webkit), or a full Java or .NET class name.</summary>
        internal static Type ResolveViewType(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (viewTypes == null || viewTypesAssemblies != assemblies.Length)
            {
                var map = new Dictionary<string, Type>();
                foreach (var asm in assemblies.Where(a => !a.IsDynamic))
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types.Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && t.FullName != null))
                        map[t.FullName.Replace('+', '.').ToLowerInvariant()] = t;
                }
                viewTypes = map;
                viewTypesAssemblies = assemblies.Length;
            }
            var key = name.ToLowerInvariant();
            if (!name.Contains("."))
            {
                foreach (var ns in new[] { "android.widget.", "android.views.", "android.webkit." })
                    if (viewTypes.TryGetValue(ns + key, out var t)) return t;
                return null;
            }
            if (viewTypes.TryGetValue(key, out var found)) return found;
            if (key.StartsWith("com.google.android.material.") && viewTypes.TryGetValue(key.Substring(4), out found)) return found;
            var simple = key.Substring(key.LastIndexOf('.') + 1);
            // An unknown full name falls back to any view with that simple name, preferring other
            // assemblies over the one holding View; Android fails instead.
            var candidates = viewTypes.Where(kv => kv.Key.EndsWith("." + simple)).Select(kv => kv.Value).ToList();
            return candidates.Count >= 1 ? candidates.OrderBy(t => t.Assembly == typeof(View).Assembly ? 1 : 0).First() : null;
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }
}
