/*
 * Resolves the executor type from an assembly-qualified name once, in the static constructor, and
 * keeps a factory delegate built from it. CreateInstance invokes that delegate on every call.
 */
using System;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Linq
{
    internal sealed class LinqDataSourceExecutorFactory
    {
        private static Func<IDataSourceExecutor> factory;

        static LinqDataSourceExecutorFactory()
        {
            factory = SelleZo.Sequence.Utility.TypeSystem.CreateFactory<IDataSourceExecutor>(Type.GetType("SelleZo.Sequence.Linq.LinqDataSourceExecutor, SelleZo.Sequence.Linq, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"));
        }

        internal LinqDataSourceExecutorFactory()
        {
        }

        internal static IDataSourceExecutor CreateInstance()
        {
            return factory();
        }
    }
}
