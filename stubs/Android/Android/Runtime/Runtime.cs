// Stand-in for Android.Runtime of Mono.Android: binding attributes and the Java collection wrappers the app uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>java.util.HashSet as a .NET collection.</summary>
    public class JavaSet<T> : Java.Lang.Object, ICollection<T>
    {
        /// <summary>
        /// Elements live in a managed HashSet compared by .NET equality; Mono.Android's JavaSet
        /// keeps them in a Java set reached through JNI.
        /// </summary>
        readonly HashSet<T> items = new HashSet<T>();

        public JavaSet() { }
        public JavaSet(IEnumerable<T> items) { foreach (var i in items) this.items.Add(i); }

        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => items.Add(item);
        public void Clear() => items.Clear();
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public bool Remove(T item) => items.Remove(item);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>java.util.ArrayList as a .NET list.</summary>
    public class JavaList<T> : Java.Lang.Object, IList<T>
    {
        readonly List<T> items = new List<T>();

        public JavaList() { }

        public T this[int index] { get => items[index]; set => items[index] = value; }
        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => items.Add(item);
        public void Clear() => items.Clear();
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public int IndexOf(T item) => items.IndexOf(item);
        public void Insert(int index, T item) => items.Insert(index, item);
        public bool Remove(T item) => items.Remove(item);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        /// <summary>
        /// Only this member exists here; Mono.Android also has TransferLocalRef and
        /// TransferGlobalRef.
        /// </summary>
        DoNotTransfer = 0,
    }
}
