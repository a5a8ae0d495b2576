// Stand-in for Android.Content.ContextWrapper: a context that hands its calls to a base context when it has one.
namespace Android.Content
{
    public partial class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        public ContextWrapper(Context baseContext)
        {
            BaseContext = baseContext;
        }

        public Context BaseContext { get; protected set; }
    }
}
