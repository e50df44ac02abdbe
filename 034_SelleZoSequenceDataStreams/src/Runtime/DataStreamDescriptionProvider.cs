/*
 * Turns data stream definitions from an IDataStreamDefinitionService into runtime
 * DataStreamDescriptor objects, found either by "Container/Name" or by id. GetDataStreamDescriptor
 * builds each descriptor once and caches it in the DataStream's State under its SyncRoot, so every
 * later lookup returns the same instance. Other internal extensions resolve services through a
 * descriptor's configuration, read visual and filter metadata attributes, look up theme skins,
 * format colours and fill collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public sealed class DataStreamDescriptionProvider : IDataStreamDescriptionProvider
    {
        private IDataStreamConfiguration configuration;
        private IDataStreamDefinitionService definitionService;

        public DataStreamDescriptionProvider(IDataStreamDefinitionService definitionService, IDataStreamConfiguration configuration)
        {
            this.configuration = configuration;
            this.definitionService = definitionService;
        }

        #region IDataStreamDescriptionProvider Members

        public IEnumerable<DataStreamDescriptor> GetDataStreams()
        {            
            // Lazy projection: descriptors are created or fetched from cache as the sequence is
            // enumerated, and again on each enumeration.
            return definitionService.DataStreams.Select(d => d.GetDataStreamDescriptor(this.configuration));
        }

        public DataStreamDescriptor GetDataStream(string qualifiedName)
        {
            // Example: Container "Sales" and Name "Orders" match "Sales/Orders". SingleOrDefault
            // returns null when nothing matches and throws when two definitions share the same
            // qualified name.
            var dataStream = definitionService.DataStreams.SingleOrDefault(d => (d.Container + "/" + d.Name) == qualifiedName); 

            if (dataStream != null)
            {
                return dataStream.GetDataStreamDescriptor(this.configuration);
            }

            return null;
        }

        /// <summary>
        /// Lookup by id goes to the definition service; as with the name form, null comes back when
        /// nothing is found.
        /// </summary>
        public DataStreamDescriptor GetDataStream(Guid dataStreamId)
        {
            var dataStream = definitionService.GetDataStream(dataStreamId);

            if (dataStream != null)
            {
                return dataStream.GetDataStreamDescriptor(this.configuration);
            }

            return null;
        }        

        #endregion
    }

    internal static class DataStreamRuntimeExtensions
    {
        internal static DataStreamDescriptor GetDataStreamDescriptor(this DataStream dataStream, IDataStreamConfiguration configuration)
        {
            // State is the cache slot; once it is set, later calls return the cached descriptor
            // and ignore the configuration passed in.
            object descriptor = dataStream.State;
            if (descriptor == null)
            {
                // Double-checked under SyncRoot so concurrent first requests build only one
                // descriptor and all callers share it.
                lock (dataStream.SyncRoot)
                {
                    descriptor = dataStream.State;
                    if (descriptor == null)
                    {
                        var authorizationPolicyDescriptors = new List<AuthorizationPolicyDescriptor>();
                        foreach (var policy in dataStream.AuthorizationPolicies)
                        {
                            authorizationPolicyDescriptors.Add(new AuthorizationPolicyDescriptor(policy, configuration));
                        }

                        descriptor = new DataStreamDescriptor(dataStream, configuration, authorizationPolicyDescriptors);
                        // Published only after the descriptor and its authorization policy
                        // descriptors are fully built.
                        dataStream.State = descriptor;
                    }
                }

            }
            return (DataStreamDescriptor)descriptor;
        }

        internal static VisualMetadataAttribute GetMetadata(this Visual visual)
        {
            // Passing true also finds the attribute on base classes; FirstOrDefault gives null
            // when the type has none.
            return visual.GetType().GetCustomAttributes(typeof(VisualMetadataAttribute), true/*inherit*/)
                                                .Cast<VisualMetadataAttribute>().FirstOrDefault();
        }
        
        internal static DashboardFilterMetadataAttribute GetMetadata(this DashboardFilter dashboardFilter)
        {
            return dashboardFilter.GetType().GetCustomAttributes(typeof(DashboardFilterMetadataAttribute), true/*inherit*/)
                                                .Cast<DashboardFilterMetadataAttribute>().FirstOrDefault();
        }        

        internal static string GetDefaultVisualSkin(this VisualDescriptor descriptor)
        {
            // Uses the theme with id "Default".
            return descriptor.GetVisualSkin("Default");
        }

        internal static string GetVisualSkin(this VisualDescriptor descriptor, string themeId)
        {
            // Assumes an IDataStreamThemeProvider is registered; GetService returns null otherwise
            // and this call would throw.
            var theme = descriptor.DataStreamDescriptor.Configuration.Services
                                    .GetService<IDataStreamThemeProvider>()
                                        .GetDataStreamTheme(themeId);
            return theme.GetVisualSkin(GetMetadata(descriptor.Visual).ClientTypeName, descriptor.Visual.Formatter.SkinId);
        }

        internal static T GetService<T>(this DashboardDescriptor dashboardDescriptor)
        {
            return dashboardDescriptor.DataStreamDescriptor.Configuration.Services.GetService<T>();
        }

        internal static T GetService<T>(this VisualDescriptor visualDescriptor)
        {
            return visualDescriptor.DataStreamDescriptor.Configuration.Services.GetService<T>();
        }        

        internal static T GetService<T>(this DashboardFilterDescriptor filterDescriptor)
        {
            return filterDescriptor.DataStreamDescriptor.Configuration.Services.GetService<T>();
        }

        internal static string GetHexCode(this System.Drawing.Color color)
        {
            // Each channel becomes two uppercase hex digits, alpha is dropped: R=255, G=128, B=0
            // gives "#FF8000".
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        internal static System.Collections.Concurrent.ConcurrentDictionary<TKey, TValue> ToConcurrentDictionary<TKey, TValue>(this IEnumerable<TValue> source, Func<TValue, TKey> valueSelector)
        {
            // The selector computes each key; ToDictionary throws on a duplicate key before the
            // concurrent dictionary is built.
            return new System.Collections.Concurrent.ConcurrentDictionary<TKey, TValue>(source.ToDictionary(valueSelector));
        }

        internal static bool TryAdd<T>(this IList<T> source, T item)
        {
            // Contains uses the list's equality check; a duplicate is not added and false is
            // returned.
            if (!source.Contains(item))
            {
                source.Add(item);
                return true;
            }

            return false;
        }
    }
}
