using System;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Builds compiled constructor calls, so instances of a type known only at run time are
    /// created without reflection each time.
    /// </summary>
    internal static class TypeSystem
    {
        internal static Func<T> CreateFactoryNoCache<T>(Type type)
        {
            return Expression.Lambda<Func<T>>(Expression.Convert(Expression.New(type), typeof(T))).Compile();
        }

        internal static Func<T> CreateFactory<T>(Type type)
        {
            return CreateFactoryNoCache<T>(type);
        }

        internal static T CreateInstance<T>(Type type)
        {
            return (T)Activator.CreateInstance(type);
        }
    }
}
