/*
 * Creates dashboard filters and filter property adapters from a metadata type name. For each
 * component kind, a one-time scan of the assembly declaring that kind maps metadata names to
 * concrete classes. The names come from DashboardFilterMetadataAttribute. A resolved class gets a
 * compiled parameterless-constructor delegate, cached per name, and every call runs that delegate,
 * so each caller receives a new instance. Filters and adapters use separate caches and separate
 * scans.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using SelleZo.Sequence.DataStreams.ComponentModel;

    internal sealed class DashboardFilterComponentFactory : IDashboardFilterComponentFactory
    {
        /// <summary>
        /// Keyed by the resolved type's Name, whereas the adapter cache below is keyed by the
        /// metadata name itself.
        /// </summary>
        private static ConcurrentDictionary<string, ICompiledComponentFactory<IDashboardFilterFactoryComponent>> filtersFactoryCache = new ConcurrentDictionary<string, ICompiledComponentFactory<IDashboardFilterFactoryComponent>>();

        private static ConcurrentDictionary<string, ICompiledComponentFactory<IDashboardFilterFactoryComponent>> adaptersFactoryCache = new ConcurrentDictionary<string, ICompiledComponentFactory<IDashboardFilterFactoryComponent>>();

        internal static DashboardFilterComponentFactory Instance { get; } = new DashboardFilterComponentFactory();

        private DashboardFilterComponentFactory()
        {
        }
        
        DashboardFilter IDashboardFilterComponentFactory.CreateFilter(string metadataTypeName)
        {
            // The string overload wraps the name in a DashboardFilterTypeDescriptor. The lookup
            // then reads its MetadataTypeName back out.
            return (DashboardFilter)GetOrAddFilterFactory(new DashboardFilterTypeDescriptor(metadataTypeName));
        }

        DashboardFilter IDashboardFilterComponentFactory.CreateFilter(IDashboardFilterTypeDescriptor descriptor)
        {
            return (DashboardFilter)GetOrAddFilterFactory(descriptor);
        }

        DashboardFilterPropertiesAdapter IDashboardFilterComponentFactory.CreateAdapter(string metadataTypeName)
        {
            return (DashboardFilterPropertiesAdapter)GetOrAddAdapterFactory(metadataTypeName);
        }

        DashboardFilterPropertiesAdapter IDashboardFilterComponentFactory.CreateAdapter(IDashboardFilterTypeDescriptor descriptor)
        {
            // The lookup name here is the descriptor's MetadataTypeDescription.
            return (DashboardFilterPropertiesAdapter)GetOrAddAdapterFactory(descriptor.MetadataTypeDescription);
        }

        private static IDashboardFilterFactoryComponent GetOrAddFilterFactory(IDashboardFilterTypeDescriptor descriptor)
        {
            var filterType = DashboardFilterComponentFactoryTypeConverter<DashboardFilter>.GetType(descriptor);
            return filtersFactoryCache.GetOrAdd(filterType.Name, 
                    _ => CreateDashboardFilterComponentFactory(filterType))
                    .CreateFactoryComponent();
        }

        private static IDashboardFilterFactoryComponent GetOrAddAdapterFactory(string metadataTypeName)
        {
            // An unknown name yields a null type. CreateDashboardFilterComponentFactory then
            // throws inside GetOrAdd, so nothing is cached and a later call retries.
            var filterType = DashboardFilterComponentFactoryTypeConverter<DashboardFilterPropertiesAdapter>.GetType(metadataTypeName);
            return adaptersFactoryCache.GetOrAdd(metadataTypeName, 
                _ => CreateDashboardFilterComponentFactory(filterType))
                .CreateFactoryComponent();
        }

        private static ICompiledComponentFactory<IDashboardFilterFactoryComponent> CreateDashboardFilterComponentFactory(Type type)
        {
            // Reached when no scanned class carries the requested metadata name.
            if (type == null)
            { 
                throw new InvalidOperationException();
            }
            
            return new CompiledComponentFactory<IDashboardFilterFactoryComponent>(type);
        }

        /// <summary>
        /// Wraps a compiled new T() call so repeated creations avoid reflection.
        /// </summary>
        private class CompiledComponentFactory<T> : ICompiledComponentFactory<T>
            where T : IDashboardFilterFactoryComponent
        {
            private Func<T> func;

            public CompiledComponentFactory(Type type)
            {
                var ctor = GetApplicableConstructor(type);
                var newExpression = Expression.New(ctor);
                // Built once per cached type; the result is typed as T but constructs the concrete
                // type given.
                func = Expression.Lambda<Func<T>>(newExpression).Compile();
            }

            public T CreateFactoryComponent()
            {
                return func();
            }

            private static ConstructorInfo GetApplicableConstructor(Type type)
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
                // Accepts a non-public parameterless constructor. A type without one yields null,
                // and building the New expression then fails.
                return type.GetConstructor(flags, null, Type.EmptyTypes, null);
            }
        }

        /// <summary>
        /// Each closed generic type keeps its own static map. DashboardFilter and
        /// DashboardFilterPropertiesAdapter lookups therefore never see each other's entries.
        /// </summary>
        private static class DashboardFilterComponentFactoryTypeConverter<T> where T : IDashboardFilterFactoryComponent
        {
            private static ConcurrentDictionary<Tuple<string, Type>, Type> dashboardFilterComponentFactoryTypes;

            /// <summary>
            /// Lazy with a value factory defaults to thread-safe execution-and-publication, so the
            /// assembly scan runs once per T. A failure during that scan is cached and rethrown on
            /// every later access.
            /// </summary>
            static Lazy<ConcurrentDictionary<Tuple<string, Type>, Type>> DashboardFilterComponentTypeFactory = new Lazy<ConcurrentDictionary<Tuple<string, Type>, Type>>(() => GetDerivedTypes());

            internal static ConcurrentDictionary<Tuple<string, Type>, Type> DashboardFilterComponentFactoryTypes
            {
                get { return DashboardFilterComponentTypeFactory.Value; }
            }

            internal static Type GetType(IDashboardFilterTypeDescriptor descriptor)
            {
                return GetType(descriptor.MetadataTypeName);
            }

            internal static Type GetType(string metadataTypeName)
            {
                // Linear search for the entry whose key matches both name and T. When nothing
                // matches, FirstOrDefault returns a default pair whose Value is null.
                return DashboardFilterComponentFactoryTypes.Where(m => m.Key.Item1 == metadataTypeName && m.Key.Item2 == typeof(T)).FirstOrDefault().Value;
            }

            private static ConcurrentDictionary<Tuple<string, Type>, Type> GetDerivedTypes()
            {
                // Only the assembly that declares T is scanned. Subclasses defined elsewhere are
                // not found.
                return GetDerivedTypes(Assembly.GetAssembly(typeof(T)));
            }

            private static ConcurrentDictionary<Tuple<string, Type>, Type> GetDerivedTypes(Assembly assembly)
            {
                try
                {
                    Type derivedType = typeof(T);

                    // Keeps concrete classes assignable to T, excluding T itself.
                    var types = assembly.GetTypes().
                        Where(m => m != derivedType && !m.IsAbstract && m.IsClass && derivedType.IsAssignableFrom(m));

                    if (dashboardFilterComponentFactoryTypes == null)
                    {
                        dashboardFilterComponentFactoryTypes = new ConcurrentDictionary<Tuple<string, Type>, Type>();
                    }

                    foreach (var type in types)
                    {
                        // The key pairs the class's metadata name with T. TryAdd keeps the first
                        // class found for a name and silently skips any later class with the same
                        // name.
                        dashboardFilterComponentFactoryTypes.
                            TryAdd(new Tuple<string, Type>(((DashboardFilterMetadataAttribute)type.GetCustomAttribute(typeof(DashboardFilterMetadataAttribute))).MetaDataTypeName, 
                                                           derivedType), type);
                    }

                    return dashboardFilterComponentFactoryTypes;
                }

                catch (ReflectionTypeLoadException ex)
                { 
                    throw ex;
                }
            }
        }
    }
}
