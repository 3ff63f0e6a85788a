// Framework replacement: small stand-in of the framework's collections, LINQ helpers, logging attribute and empty namespaces (not the real framework).
using System;

namespace NeonPlay.Collections.Generic
{
    public interface IEnumerable<T> : System.Collections.Generic.IEnumerable<T>
    {
    }

    public class List<T> : System.Collections.Generic.List<T>, IEnumerable<T>
    {
        public List()
        {
        }

        public List(System.Collections.Generic.IEnumerable<T> items) : base(items)
        {
        }
    }

    public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>
    {
    }
}

namespace NeonPlay.Linq
{
    public static class LinqExtensions
    {
        public static System.Collections.Generic.IEnumerable<TResult> Cast<TResult>(this System.Collections.IEnumerable source)
        {
            return System.Linq.Enumerable.Cast<TResult>(source);
        }

        public static NeonPlay.Collections.Generic.List<T> ToList<T>(this System.Collections.Generic.IEnumerable<T> source)
        {
            return new NeonPlay.Collections.Generic.List<T>(source);
        }
    }
}

namespace NeonPlay.DebugLogging
{
    // Marks a field naming a log category.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CategoryAttribute : Attribute
    {
    }
}

namespace NeonPlay.Common
{
}

namespace NeonPlay.Pooling
{
}

namespace NeonPlay.SceneManager
{
}
