// Stand-in for Android.App.Application: the app's process-wide context, installed by the host.
namespace Android.App
{
    public partial class Application : Android.Content.ContextWrapper
    {
        /// <summary>The installed Application (set by AndroidHost.Host.Install).</summary>
        public static Android.Content.Context Context { get; internal set; }

        public Application()
        {
        }

        public virtual void OnCreate()
        {
        }

        public override Android.Content.Context ApplicationContext => this;
    }
}
