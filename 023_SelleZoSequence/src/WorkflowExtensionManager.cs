/*
 * Maps configured extension types to the workflow element types they extend and attaches extension
 * instances to elements. The constructor resolves each type name and keeps those with a public
 * parameterless constructor. For each, it finds the element type T from its
 * WorkflowElementExtension<T> base and records the extension's builder under T. On the first
 * attachment to a concrete element type, a manager is generated from the builders registered for
 * that type and its base types, cached, and asked to build and add extensions. Metadata read from
 * WorkflowElementExtensionAttribute is cached in a static map shared by all instances, guarded by
 * a static lock that also protects the per-instance manager cache.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Manages the configured workflow element extension types and attaches extensions to workflow elements.
    /// </summary>
    public sealed class WorkflowExtensionManager
    {
        #region Fields

        /// <summary>
        /// One lock shared by every instance, used when creating both metadata entries and
        /// managers.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// Static, so metadata is computed once per extension type for the whole process.
        /// Extensions returns every entry here, including types registered through other manager
        /// instances.
        /// </summary>
        private static IDictionary<Type, WorkflowElementExtensionMetadata> metadataMap =
            new ConcurrentDictionary<Type, WorkflowElementExtensionMetadata>();

        /// <summary>
        /// Resolved extension types in configuration order, including those whose element type
        /// could not be found.
        /// </summary>
        private IList<Type> extensionTypes;
        /// <summary>
        /// Keyed by the element type T from WorkflowElementExtension&lt;T&gt;. Builders sit only
        /// under that exact type; base-type builders are merged in later by InitializeBuilders.
        /// </summary>
        private IDictionary<Type, List<IWorkflowElementExtensionBuilder>> typeToExtensionsMap;

        /// <summary>
        /// One generated manager per concrete element type; it is read without the lock and written
        /// under it.
        /// </summary>
        private IDictionary<Type, WorkflowElementExtensionManager> managers;

        #endregion

        #region Constructors

        /// <summary>
        /// All type names are resolved here, so the configuration is fixed once the instance
        /// exists.
        /// </summary>
        internal WorkflowExtensionManager(IList<string> extensionTypes)
        {
            this.typeToExtensionsMap = new Dictionary<Type, List<IWorkflowElementExtensionBuilder>>();
            this.managers = new ConcurrentDictionary<Type, WorkflowElementExtensionManager>();
            this.extensionTypes = new List<Type>();
            this.InitializeExtensionTypes(extensionTypes);
        }

        #endregion

        #region Properties

        public ReadOnlyCollection<Type> ExtensionTypes
        {
            get
            {
                // A new read-only wrapper over the live list on each call.
                return new ReadOnlyCollection<Type>(this.extensionTypes);
            }
        }

        internal IEnumerable<WorkflowElementExtensionMetadata> Extensions
        {
            get
            {
                return WorkflowExtensionManager.metadataMap.Values;
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Attach active extensions to a workflow element.
        /// </summary>
        public static void AttachExtensions<T>(T workflowElement)
            where T : WorkflowElement, IExtensibleWorkflowElement
        { 
            Guard.ArgumentNotNull("workflowElement", workflowElement);
            // The element must belong to a context, because that context's extension manager
            // decides which extensions apply.
            var context = workflowElement.Context;
            if (context == null)
            {
                throw ThrowUtil.WorkflowElementExtensionWorkflowContextRequired(workflowElement);
            }
            context.ExtensionManager.AttachExtensionsInternal(workflowElement);
        }

        /// <summary>
        /// Needs no context; it only empties the element's extension collection.
        /// </summary>
        public static void DetachExtensions<T>(T workflowElement)
            where T : WorkflowElement, IExtensibleWorkflowElement
        { 
            Guard.ArgumentNotNull("workflowElement", workflowElement);
            workflowElement.Extensions.Clear();
        }

        /// <summary>
        /// Throws when the extension's type has no WorkflowElementExtensionAttribute. Otherwise the
        /// cached metadata is returned.
        /// </summary>
        internal static WorkflowElementExtensionMetadata GetExtensionMetadata(IWorkflowElementExtension extension)
        {
            WorkflowElementExtensionMetadata attr = GetExtensionMetadata(extension.GetType());
            if (attr == null)
            {
                throw ThrowUtil.WorkflowElementExtensionInvalidMetadata(extension.GetType());
            }
            return attr;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Looks up the cached manager, creating it under the lock if missing. Existing extensions
        /// are cleared first, so repeated calls do not pile up duplicates.
        /// </summary>
        internal void AttachExtensionsInternal<T>(T workflowElement)
            where T : WorkflowElement, IExtensibleWorkflowElement
        {
            WorkflowElementExtensionManager manager = null;
            Type workflowElementType = workflowElement.GetType();
            if (!managers.TryGetValue(workflowElementType, out manager))
            {
                lock (lockObj)
                {
                    if (!managers.TryGetValue(workflowElementType, out manager))
                    {
                        manager = GenerateManager(workflowElementType);
                        managers[workflowElementType] = manager;
                    }
                }
            }

            // Clear any leftovers.
            workflowElement.Extensions.Clear();
            
            // Apply new attached extensions.
            manager.AttachExtensions(workflowElement);
        }

        /// <summary>
        /// For each name: resolve the type, require a public parameterless constructor, then find
        /// the element type. A builder list is created for that element type even if no builder
        /// ends up in it. A builder is skipped when the attribute is missing (metadata is null) or
        /// when the builder itself is null.
        /// </summary>
        private void InitializeExtensionTypes(IList<string> extensionTypes)
        {
            foreach (string extensionTypeName in extensionTypes)
            {
                Type extensionType = Type.GetType(extensionTypeName);
                if (TypeUtil.TypeHasPublicParameterlessConstructor(extensionType))
                {
                    // Add to mapping.
                    this.extensionTypes.Add(extensionType);

                    Type workflowElementType = GetExtensibleWorkflowElementType(extensionType);
                    if (workflowElementType != null)
                    {
                        List<IWorkflowElementExtensionBuilder> extensionList;
                        if (!this.typeToExtensionsMap.TryGetValue(workflowElementType, out extensionList))
                        {
                            extensionList = new List<IWorkflowElementExtensionBuilder>();
                            this.typeToExtensionsMap[workflowElementType] = extensionList;
                        }

                        WorkflowElementExtensionMetadata metadata = GetExtensionMetadata(extensionType);
                        if (metadata != null)
                        {
                            IWorkflowElementExtensionBuilder builder = metadata.Builder;
                            if (builder != null)
                            {
                                extensionList.Add(builder);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the base types. For a class E deriving from WorkflowElementExtension&lt;X&gt;,
        /// E itself is not that generic type, so the walk moves to its base and returns X. Reaching
        /// object returns null.
        /// </summary>
        private Type GetExtensibleWorkflowElementType(Type extensionType)
        {
            if (extensionType == typeof(object))
            {
                return null;
            }
            if (extensionType.IsGenericType &&
                typeof(WorkflowElementExtension<>) == extensionType.GetGenericTypeDefinition())
            {
                return extensionType.GetGenericArguments()[0];
            }
            return GetExtensibleWorkflowElementType(extensionType.BaseType);
        }

        /// <summary>
        /// The HashSet removes a builder registered under several types in the hierarchy. The
        /// resulting count selects the kind of manager.
        /// </summary>
        private WorkflowElementExtensionManager GenerateManager(Type type)
        {
            HashSet<IWorkflowElementExtensionBuilder> builders = new HashSet<IWorkflowElementExtensionBuilder>();
            InitializeBuilders(type, builders);
            return WorkflowElementExtensionManager.Create(builders.ToArray());
        }

        /// <summary>
        /// Visits base types before the given type and stops at object, collecting the builders
        /// registered for each type on the way.
        /// </summary>
        private void InitializeBuilders(Type type, HashSet<IWorkflowElementExtensionBuilder> builders)
        {
            if (type != typeof(object))
            {
                InitializeBuilders(type.BaseType, builders);

                List<IWorkflowElementExtensionBuilder> extensions;
                if (typeToExtensionsMap.TryGetValue(type, out extensions))
                {
                    builders.UnionWith(extensions);
                }
            }
        }

        /// <summary>
        /// A missing attribute returns null and caches nothing, so the lookup repeats on every
        /// call. A set BuilderType is created with Activator.CreateInstance, or left null if it
        /// does not implement the builder interface. No BuilderType gives a default builder for the
        /// extension type. The metadata is cached even when its builder is null.
        /// </summary>
        private static WorkflowElementExtensionMetadata GetExtensionMetadata(Type extensionType)
        {
            WorkflowElementExtensionMetadata metadata = null;
            if (!metadataMap.TryGetValue(extensionType, out metadata))
            {
                lock (lockObj)
                {
                    if (!metadataMap.TryGetValue(extensionType, out metadata))
                    {
                        WorkflowElementExtensionAttribute attribute =
                            extensionType.GetAttribute<WorkflowElementExtensionAttribute>();
                        if (attribute != null)
                        {
                            IWorkflowElementExtensionBuilder builder = null;
                            Type builderType = attribute.BuilderType;
                            if (builderType != null)
                            {
                                if (!typeof(IWorkflowElementExtensionBuilder).IsAssignableFrom(builderType))
                                {
                                    builder = null;
                                }
                                else
                                {
                                    builder = (IWorkflowElementExtensionBuilder)Activator.CreateInstance(builderType);
                                }
                            }
                            else
                            {
                                builder = new DefaultWorkflowElementExtensionBuilder(extensionType);
                            }
                            metadata = new WorkflowElementExtensionMetadata(extensionType, attribute, builder);
                            metadataMap[extensionType] = metadata;
                        }
                    }
                }
            }

            return metadata;
        }

        #endregion

        #region Extension Managers

        /// <summary>
        /// Default Buidler
        /// </summary>
        private class DefaultWorkflowElementExtensionBuilder : IWorkflowElementExtensionBuilder
        {
            /// <summary>
            /// Built once per builder and invoked on each Build call.
            /// </summary>
            private Func<IWorkflowElementExtension> factory;

            internal DefaultWorkflowElementExtensionBuilder(Type extensionType)
            {
                factory = TypeSystem.CreateFactoryNoCache<IWorkflowElementExtension>(extensionType);
            }

            #region IWorkflowElementExtensionBuilder Members

            /// <summary>
            /// Accepts every element.
            /// </summary>
            public bool CanBuild(IExtensibleWorkflowElement owner)
            {
                return true;
            }

            public IWorkflowElementExtension Build(IExtensibleWorkflowElement owner)
            {
                return factory();
            }
            #endregion
        }

        private abstract class WorkflowElementExtensionManager
        {
            protected WorkflowElementExtensionManager()
            {
            }

            /// <summary>
            /// Zero builders gives the shared empty manager, one gives a single-builder manager,
            /// and more give a multi-builder manager.
            /// </summary>
            internal static WorkflowElementExtensionManager Create(IWorkflowElementExtensionBuilder[] builders)
            {
                if (builders.Length == 0)
                {
                    return empty;
                }
                if (builders.Length == 1)
                {
                    return new SingleBuilderWorkflowElementExtensionManager(builders[0]);
                }
                return new MultiBuilderWorkflowElementExtensionManager(builders);
            }

            internal abstract void AttachExtensions(IExtensibleWorkflowElement workflowElement);

            /// <summary>
            /// One shared instance, since the empty manager holds no state.
            /// </summary>
            private static WorkflowElementExtensionManager empty =
                new EmptyBuilderWorkflowElementExtensionManager();

            #region Extension Managers

            private class EmptyBuilderWorkflowElementExtensionManager : WorkflowElementExtensionManager
            {
                public EmptyBuilderWorkflowElementExtensionManager()
                {

                }

                /// <summary>
                /// No builders apply to this element type, so nothing is added.
                /// </summary>
                internal override void AttachExtensions(IExtensibleWorkflowElement workflowElement)
                {

                }
            }

            private class SingleBuilderWorkflowElementExtensionManager : WorkflowElementExtensionManager
            {
                private IWorkflowElementExtensionBuilder builder;

                internal SingleBuilderWorkflowElementExtensionManager(IWorkflowElementExtensionBuilder builder)
                {
                    this.builder = builder;
                }

                /// <summary>
                /// Adds one extension, and only when the builder accepts the element.
                /// </summary>
                internal override void AttachExtensions(IExtensibleWorkflowElement workflowElement)
                {
                    if (builder.CanBuild(workflowElement))
                    {
                        workflowElement.Extensions.Add(builder.Build(workflowElement));
                    }
                }
            }

            private class MultiBuilderWorkflowElementExtensionManager : WorkflowElementExtensionManager
            {
                private IWorkflowElementExtensionBuilder[] builders;

                internal MultiBuilderWorkflowElementExtensionManager(IWorkflowElementExtensionBuilder[] builders)
                {
                    this.builders = builders;
                }

                /// <summary>
                /// Each builder is asked in array order, so an element can receive extensions from
                /// several builders.
                /// </summary>
                internal override void AttachExtensions(IExtensibleWorkflowElement workflowElement)
                {
                    IWorkflowElementExtensionCollection workflowExtensions = workflowElement.Extensions;
                    foreach (IWorkflowElementExtensionBuilder builder in this.builders)
                    {
                        if (builder.CanBuild(workflowElement))
                        {
                            workflowExtensions.Add(builder.Build(workflowElement));
                        }
                    }
                }
            }

            #endregion
        }

        #endregion

    }
}
