/*
 * Caches the result of running a data source for an entity query. Execute first builds a key from
 * the query name. It adds a hash of the execution parameters and, for method data sources, of the
 * method's type. It then asks the entity memory cache for that key. It also passes a policy built
 * from the query, and a delegate that runs the wrapped executor under a capturing interceptor.
 * Whatever entry comes back is turned into the caller's value by its Unwrap, which gets the
 * wrapped executor and the current context.
 */
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Data;
using System;

namespace SelleZo.Sequence.Data.Caching
{
    internal sealed class CacheDataSourceExecutor : IDataSourceExecutor
    {
        /// <summary>
        /// Captures the value of whatever the wrapped executor runs through it, so the cache entry
        /// can hold it. If it is called several times, only the last value remains.
        /// </summary>
        private class CacheDataSourceExecutionInterceptor : IDataSourceExecutionInterceptor
        {
            internal bool Executed { get; set; }
            internal object Value { get; set; }

            public T Execute<T>(DataSourceExecutionContext context, Func<T> executor)
            {
                var result = executor();

                this.Executed = true;
                this.Value = result;

                return result;
            }
        }

        private readonly IDataSourceExecutor executor;
        private readonly Modeling.EntityQuery query;
        private readonly IEntityMemoryCache cache;

        internal CacheDataSourceExecutor(IDataSourceExecutor executor, Modeling.EntityQuery query, IEntityMemoryCache cache)
        {
            this.executor = executor;
            this.query = query;
            this.cache = cache;
        }

        #region IDataSourceExecutor

        public object Execute()
        {
            // Runs with a fresh context, so no execution parameters reach the key hash or the
            // executor.
            return Execute(new DataSourceExecutionContext());
        }

        public object Execute(DataSourceExecutionContext context)
        {
            string entryKey = GenerateCacheEntryKey(this.query, context);

            EntityMemoryCacheEntryPolicy policy = EntityMemoryCacheHelper.CreateCacheEntryPolicy(this.query);

            var result = cache.GetOrAdd<DataSourceExecutionResult>(entryKey, (() => 
            {
                var interceptor = new CacheDataSourceExecutionInterceptor();
                // Replaces the interceptor on the caller's own context, and it stays set after
                // Execute returns.
                context.ExecutionInterceptor = interceptor;

                var resultObj = executor.Execute(context);

                // Executed shows whether the wrapped executor routed its work through the
                // interceptor. If not, the plain result is stored together with the context's
                // output parameters.
                if (interceptor.Executed)
                {
                    return new InterceptedDataSourceResult(interceptor.Value, resultObj);
                }

                return new WrappedDataSourceResult(resultObj, context.OutputParameters);
            }), policy);

            // Both a stored entry and a freshly built one go through Unwrap with the current
            // executor and context, not the ones that built the entry.
            return result.Unwrap(this.executor, context);
        }

        #endregion

        #region Private Utils

        private static string GenerateCacheEntryKey(Modeling.EntityQuery query, DataSourceExecutionContext context)
        {
            // A query named Orders with no parameters and a non-method data source gets the key
            // Orders. A parameterizable one gets Orders_ plus a hash of the suffix and the
            // parameters, so different argument values land in different entries.
            string entryKey = query.Name.ToString();

            var ds = query.DataSource.UnderlinedDataSource;

            if (query.IsParameterizable || IsSpecialDataSourceDefinition(ds))
            {
                string suffix = GetCacheEntryKeyPrefixForSpecialDataSourceDefinition(ds);

                // A method data source that is not parameterizable still gets a suffix, hashed
                // with null parameters.
                entryKey += "_" + EntityMemoryCacheHelper.GenerateCacheEntryKeyParametersHash(suffix,
                    query.IsParameterizable ? context.ExecutionParameters : null);
            }

            return entryKey;
        }

        private static bool IsSpecialDataSourceDefinition(IDataSourceDefinition ds)
        {
            return ds is Dynamic.Data.MethodDataSourceDefinition;
        }

        /// <summary>
        /// Returns the assembly-qualified name of the type that the factory's reflector resolves
        /// from the method's type name. It returns null when there is no factory, when the type is
        /// not found, or when the source is not a method source.
        /// </summary>
        private static string GetCacheEntryKeyPrefixForSpecialDataSourceDefinition(IDataSourceDefinition ds)
        {
            if (ds is Dynamic.Data.MethodDataSourceDefinition methodDS)
            {
                IDynamicProxyFactory factory = methodDS.Method.Factory;

                if (factory != null)
                {
                    var type = factory.Reflector.GetType(methodDS.Method.TypeName);
                    return type?.AssemblyQualifiedName;
                }
            }

            return null;
        }

        #endregion
    }
}
