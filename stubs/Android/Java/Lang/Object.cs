// Stand-in for Java.Lang.Object of Mono.Android: the base class of every Java-backed type.
using System;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
