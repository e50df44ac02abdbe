/*
 * Connects a design surface to an entity data model. The helper class builds unique, numbered
 * names for queries, data sources, entity types and import aliases. The factory wraps an
 * XmlEntityModelFactory loaded from the model's entity fragment, so designers edit its builder
 * directly. Design-time inspectors keep their per-model state in one annotation on that builder,
 * which a private inspector reads back after load and rewrites before save; a placeholder keeps
 * entries whose inspector type is not registered. Merging copies aliased imports, query references
 * and queries from another data model, follows associations into the queries they name, and
 * renames on any clash; a per-merge map answers names already handled, which stops association
 * loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.DataAnnotations;

namespace SelleZo.Sequence.Data.Modeling.Design
{
    /// <summary>
    /// Provides a set of methods to create valid names for entities and sets.
    /// </summary>
    internal static class DesigntimeEntityModelHelper
    {
        /// <summary>
        /// Determines whether the specified name is valid entity query name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        ///   <c>true</c> if the specified name is valid entity query name; otherwise, <c>false</c>.
        /// </returns>
        internal static bool IsValidEntityQueryName(string name)
        {
            // A null or empty name fails at once; anything else is checked only after trimming, so
            // leading or trailing spaces never make a name invalid.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            // The character class rejects any of / ' { } & . # - ( ) anywhere in the name, so
            // "Top-Orders" fails on the hyphen while "Top Orders" passes; IgnoreCase has no effect
            // on these symbols.
            return !System.Text.RegularExpressions.Regex.Match(name.Trim(), @"[\/\'\{\}\&\.\#\-\(\)]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success;
        }

        /// <summary>
        /// Creates a valid name for an entity set using the specified container.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <returns>A valid name.</returns>
        internal static string CreateValidQueryName(EntityContainerBuilder container)
        {
            // A null proposal with checkExists false always yields a generated name: null strips
            // to an empty string, so the default prefix is numbered, e.g. UACT1 when no existing
            // name starts with it.
            return CreateValidQueryName(null, container, false);
        }

        /// <summary>
        /// Creates a valid name for an entity query using the specified proposed name and container.
        /// </summary>
        /// <param name="proposedName">The proposed name.</param>
        /// <param name="container">The container.</param>
        /// <returns>A valid name.</returns>
        internal static string CreateValidQueryName(string proposedName, EntityContainerBuilder container)
        {
            // With checkExists true the proposal is kept as is whenever no query or query
            // reference in the container already uses it, ignoring case.
            return CreateValidQueryName(proposedName, container, true);
        }

        /// <summary>
        /// Creates a valid name for an entity query using the specified proposed name and container.
        /// </summary>
        /// <param name="proposedName">The proposed name.</param>
        /// <param name="container">The container.</param>
        /// <param name="checkExists">if set to <c>true</c> it checks if already exists in container.</param>
        /// <returns>A valid name.</returns>
        internal static string CreateValidQueryName(string proposedName, EntityContainerBuilder container, bool checkExists)
        {
            // Queries and query references share one set of names here; the sequence is lazy, so
            // the Contains test and CreateValidName both read the container as it stands at that
            // moment.
            var existingNames = container.Queries.Select(q => q.Name).Union(container.QueryReferences.Select(qr => qr.Name));
            // When checkExists is false this test is skipped, so even a free name is replaced by a
            // numbered one.
            if (checkExists && !existingNames.Contains(proposedName, StringComparer.OrdinalIgnoreCase))
            {
                return proposedName;
            }

            // Stripping trailing digits restarts numbering from the base word: "Orders2" becomes
            // "Orders", and with existing names Orders and Orders2 the result is Orders3 rather
            // than Orders21.
            proposedName = RemoveTrailingNumber(proposedName);
            // A null or all-digit proposal strips to an empty string, so the default prefix is
            // numbered instead.
            if (string.IsNullOrEmpty(proposedName)) proposedName = defaultQueryNamePrefix;
            return CreateValidName(proposedName, existingNames);
        }

        /// <summary>
        /// Creates a valid aliased import name.
        /// </summary>
        /// <param name="proposedName">The proposed name.</param>
        /// <param name="builder">The builder.</param>
        /// <param name="checkExists">if set to <c>true</c> checks the exists.</param>
        /// <returns>A valid name.</returns>
        internal static string CreateValidAliasedImportName(string proposedName, EntityModelBuilder builder, bool checkExists)
        {
            // Only aliased imports count here; plain namespace imports never block an alias.
            var existingNames = builder.Imports.Where(import => import.IsAliased).Select(import => import.Alias);
            if (checkExists && !existingNames.Contains(proposedName, StringComparer.OrdinalIgnoreCase))
            {
                return proposedName;
            }

            // Same stripping as for queries, e.g. with existing aliases ns and ns1 a proposal of
            // ns1 strips to ns and comes back as ns2.
            proposedName = RemoveTrailingNumber(proposedName);
            if (string.IsNullOrEmpty(proposedName)) proposedName = defaultImportAliasPrefix;
            return CreateValidName(proposedName, existingNames);
        }

        /// <summary>
        /// Creates a valid name for a data source using the specified proposed name and container.
        /// </summary>
        /// <param name="proposedName">The proposed name.</param>
        /// <param name="container">The container.</param>
        /// <param name="checkExists">if set to <c>true</c> it checks if already exists in container.</param>
        /// <returns>A valid name.</returns>
        internal static string CreateValidDataSourceName(string proposedName, EntityContainerBuilder container, bool checkExists)
        {
            // Data source names are checked only against the container's data sources, not against
            // queries or entity types.
            var existingNames = container.DataSources.Select(ds => ds.Name);
            if (checkExists && !existingNames.Contains(proposedName, StringComparer.OrdinalIgnoreCase))
            {
                return proposedName;
            }

            proposedName = RemoveTrailingNumber(proposedName);
            // Data sources fall back to the same prefix as queries when nothing is left after
            // stripping.
            if (string.IsNullOrEmpty(proposedName)) proposedName = defaultQueryNamePrefix;
            return CreateValidName(proposedName, existingNames);
        }

        /// <summary>
        /// Creates a valid entity type name using the specified proposed name and container.
        /// </summary>
        /// <param name="proposedName">The proposed name.</param>
        /// <param name="container">The container.</param>
        /// <param name="checkExists">if set to <c>true</c> it checks if already exists in container.</param>
        /// <returns>A valid name.</returns>
        internal static string CreateValidEntityTypeName(string proposedName, EntityContainerBuilder container, bool checkExists)
        {
            // Entity type names are compared only with the other entity types in the container.
            var existingNames = container.Entities.Select(e => e.Name);
            if (checkExists && !existingNames.Contains(proposedName, StringComparer.OrdinalIgnoreCase))
            {
                return proposedName;
            }

            proposedName = RemoveTrailingNumber(proposedName);
            if (string.IsNullOrEmpty(proposedName)) proposedName = defaultQueryNamePrefix;
            return CreateValidName(proposedName, existingNames);
        }

        /// <summary>
        /// Creates a valid name for a soft mapped data source using the specified proposed name and data model.
        /// </summary>
        /// <param name="proposedName">The proposed name.</param>
        /// <param name="dataModel">The data model.</param>
        /// <param name="checkExists">if set to <c>true</c> it checks if already exists in container.</param>
        /// <returns>A valid name.</returns>
        internal static string CreateValidUnderlinedDataSourceName(string proposedName, EntityDataModel dataModel, bool checkExists)
        {
            // This method checks the data sources held by the EntityDataModel itself, not those of
            // a container builder.
            var existingNames = dataModel.DataSources.Select(ds => ds.Name);
            if (checkExists && !existingNames.Contains(proposedName, StringComparer.OrdinalIgnoreCase))
            {
                return proposedName;
            }

            proposedName = RemoveTrailingNumber(proposedName);
            if (string.IsNullOrEmpty(proposedName)) proposedName = defaultQueryNamePrefix;
            return CreateValidName(proposedName, existingNames);
        }

        /// <summary>
        /// Finds the highest number that follows the prefix in any existing name and returns the
        /// prefix with the next number; names that do not start with the prefix, or whose remainder
        /// is not an int, count as 0. Example: prefix Orders with Orders, Orders4 and Customers9
        /// gives a maximum of 4 and so Orders5.
        /// </summary>
        private static string CreateValidName(string prefix, IEnumerable<string> names)
        {
            int lastAssignedNumber = 0;
            // Max throws on an empty sequence, so with no names lastAssignedNumber stays 0 and the
            // result is the prefix followed by 1.
            if (names.Any())
            {
                lastAssignedNumber = names.Select(
                    name =>
                    {
                        int numericIdentifier;
                        // The prefix match ignores case, so ORDERS7 counts as 7 for prefix Orders;
                        // null or empty names count as 0.
                        return !string.IsNullOrEmpty(name) && name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase)
                            && int.TryParse(name.Substring(prefix.Length), out numericIdentifier) ? numericIdentifier : 0;
                    }).Max();
            }

            // The prefix becomes part of the format string, and the number is formatted with the
            // invariant culture.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, prefix + @"{0}", ++lastAssignedNumber);
        }

        /// <summary>
        /// Walks back from the last character over the digits 0 to 9 and returns the text up to the
        /// last non-digit, e.g. Query12 gives Query; a name without trailing digits comes back
        /// unchanged.
        /// </summary>
        private static string RemoveTrailingNumber(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                var index = name.Length - 1;
                // The scan stops at index 0 without testing it, and the check below then turns an
                // all-digit name such as 42 into an empty string.
                while (index != 0 && name[index] >= '0' && name[index] <= '9')
                {
                    index--;
                }

                if (index > 0)
                {
                    return name.Substring(0, index + 1);
                }
            }

            // Null, empty and all-digit input all end here; callers then substitute a default
            // prefix.
            return string.Empty;
        }

        /// <summary>
        /// Fallback base for query, data source and entity type names when nothing is left after
        /// the digits are stripped.
        /// </summary>
        private static readonly string defaultQueryNamePrefix = "UACT";
        /// <summary>
        /// Fallback base for import aliases, giving ns1, ns2 and so on.
        /// </summary>
        private static readonly string defaultImportAliasPrefix = "ns";
    }

    /// <summary>
    /// Defines a factory used in order to create <see cref="EntityModelBuilder"/> instances at design time.
    /// </summary>
    public sealed class DesigntimeEntityModelFactory : EntityModelFactory
    {
        /// <summary>
        /// Namespace of the Designtime annotation and of the inspector elements inside it; reading
        /// and writing both use it, so changing it would hide annotations saved earlier.
        /// </summary>
        private static readonly XNamespace Ns = @"http://pmnsoft.com/sequence/2010/11/data/modeling/design";

        /// <summary>
        /// Used only by GetModel to look up the IEntityModelWorkspace service.
        /// </summary>
        private IServiceProvider serviceProvider;
        /// <summary>
        /// Wrapped factory assigned in Initialize; its builder is the one this factory exposes and
        /// serializes.
        /// </summary>
        private XmlEntityModelFactory factory;
        /// <summary>
        /// Private copy of the inspectors passed in; the nested XmlEntityModelInspector reads it
        /// through the Inspectors property on every load and save.
        /// </summary>
        private IList<IDesigntimeEntityModelInspector> inspectors;

        /// <summary>
        /// Passes the wrapped XML factory's callbacks on to the design-time inspectors. After load
        /// it gives each inspector its saved XML node; before save it collects a node from each
        /// inspector into the Designtime annotation.
        /// </summary>
        private class XmlEntityModelInspector : IEntityModelInspector
        {
            private DesigntimeEntityModelFactory factory;
            /// <summary>
            /// Inspectors in load order, those with a saved node first and then the rest;
            /// OnBeforeSave writes nodes in this order, placeholders included.
            /// </summary>
            private List<IDesigntimeEntityModelInspector> inspectors;

            internal XmlEntityModelInspector(DesigntimeEntityModelFactory factory)
            {
                this.factory = factory;
                this.inspectors = new List<IDesigntimeEntityModelInspector>();
            }

            #region IEntityModelInspector Members

            /// <summary>
            /// Reads the Designtime annotation and matches each saved EntityModelInspector node to
            /// a registered inspector by type, calling OnLoad with that node. It then calls OnLoad
            /// without a node on registered inspectors that had no saved entry.
            /// </summary>
            void IEntityModelInspector.OnAfterLoaded(EntityModelBuilder builder)
            {
                // With no registered inspectors the annotation is not read at all, and
                // OnBeforeSave likewise leaves it untouched.
                if (factory.Inspectors.Count == 0)
                {
                    return;
                }

                XElement designtime = null;
                var annotation = builder.GetAnnotation("Designtime", Ns.NamespaceName);
                if (annotation != null)
                {
                    var content = annotation.RawContent;
                    if (!string.IsNullOrEmpty(content))
                    {
                        // XElement.Parse throws XmlException when the stored text is not
                        // well-formed XML, which ends this callback early.
                        designtime = XElement.Parse(content);
                    }
                }

                var processedInspectors = new List<IDesigntimeEntityModelInspector>();
                if (designtime != null)
                {
                    foreach (var node in designtime.Elements(Ns + "EntityModelInspector"))
                    {
                        IDesigntimeEntityModelInspector inspectorInstance = null;
                        var type = (string)node.Attribute(@"Type");
                        if (!string.IsNullOrEmpty(type))
                        {
                            // Type.GetType resolves the assembly-qualified name that OnBeforeSave
                            // wrote; it returns null when the type cannot be found, which leads to
                            // the placeholder below.
                            var t = Type.GetType(type);
                            if (t != null)
                            {
                                foreach (var inspector in factory.Inspectors)
                                {
                                    // Matching uses the exact runtime type, so a subclass of the
                                    // saved type does not match.
                                    if (inspector.GetType() == t)
                                    {
                                        inspectorInstance = inspector;
                                        break;
                                    }
                                }
                            }
                        }

                        if (inspectorInstance == null)
                        {
                            // The placeholder keeps a node whose inspector type is missing or not
                            // registered, so saving writes that node back instead of dropping it.
                            inspectorInstance = new UnknownDesigntimeEntityModelInspector();
                        }

                        inspectorInstance.OnLoad(builder, node);
                        inspectors.Add(inspectorInstance);
                        // Tracked separately so the loop below can tell which registered
                        // inspectors already received their node.
                        processedInspectors.Add(inspectorInstance);
                    }
                }

                foreach (var inspector in factory.Inspectors)
                {
                    if (!processedInspectors.Contains(inspector))
                    {
                        inspectors.Add(inspector);
                        // Registered inspectors without a saved node get the node-less OnLoad
                        // overload.
                        inspector.OnLoad(builder);
                    }
                }
            }

            /// <summary>
            /// Rebuilds the Designtime element from scratch, with one EntityModelInspector child
            /// per loaded inspector. Each child is stamped with the inspector's assembly-qualified
            /// type name before the inspector writes its own state into it.
            /// </summary>
            void IEntityModelInspector.OnBeforeSave(EntityModelBuilder builder)
            {
                if (factory.Inspectors.Count == 0)
                {
                    return;
                }

                var entityModelInspectorNodes = new XElement(Ns + "Designtime");
                if ((inspectors != null) && (inspectors.Count > 0))
                {
                    foreach (var inspectorInstance in inspectors)
                    {
                        var inspectorNode = new XElement(Ns + "EntityModelInspector",
                            new XAttribute(@"Type", inspectorInstance.GetType().AssemblyQualifiedName));
                        entityModelInspectorNodes.Add(inspectorNode);

                        // The Type attribute is set before OnSave, so an inspector may add to the
                        // node or, like the placeholder, replace its attributes.
                        inspectorInstance.OnSave(builder, inspectorNode);
                    }
                }

                // An element without children means no inspector was loaded, so any stale
                // annotation is removed rather than saved empty.
                if (entityModelInspectorNodes.HasElements)
                {
                    var annotation = builder.GetAnnotation("Designtime", Ns.NamespaceName);
                    if (annotation == null)
                    {
                        // Defined only when missing, so an existing annotation object is reused
                        // and just receives new content.
                        annotation = builder.DefineAnnotation("Designtime", Ns.NamespaceName);
                    }

                    annotation.Content = entityModelInspectorNodes;
                }
                else
                {
                    builder.RemoveAnnotation("Designtime", Ns.NamespaceName);
                }
            }

            #endregion
        }

        /// <summary>
        /// Stands in for a saved inspector entry whose type could not be matched, holding the node
        /// as it was read so it can be written back.
        /// </summary>
        private class UnknownDesigntimeEntityModelInspector : IDesigntimeEntityModelInspector
        {
            /// <summary>
            /// Null after the node-less OnLoad; OnSave then leaves the new node as OnBeforeSave
            /// built it.
            /// </summary>
            private XElement element;

            internal UnknownDesigntimeEntityModelInspector()
            {
            }

            #region IDesigntimeEntityModelInspector Members

            public string Id
            {
                get
                {
                    if (element == null) return null;
                    // Read from the stored node's Id attribute, so null when the node has none.
                    return (string)element.Attribute(@"Id");
                }
            }

            public void OnLoad(EntityModelBuilder builder)
            {
                OnLoad(builder, null);
            }

            public void OnLoad(EntityModelBuilder builder, XElement inspectorNode)
            {
                this.element = inspectorNode;
            }

            public void OnSave(EntityModelBuilder builder, XElement inspectorNode)
            {
                if (element != null)
                {
                    // The stored element is the whole former inspector node, so on save its
                    // attributes and content replace those of the new node.
                    inspectorNode.ReplaceAll(element.Attributes(), element.Nodes());
                }
            }

            #endregion
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesigntimeEntityModelFactory" /> class.
        /// </summary>
        /// <param name="dataModel">The data model.</param>
        /// <param name="serviceProvider">An object that implements <see cref="IServiceProvider" />.</param>
        public DesigntimeEntityModelFactory(EntityDataModel dataModel, IServiceProvider serviceProvider)
            : this(dataModel, new List<IDesigntimeEntityModelInspector>(), serviceProvider)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesigntimeEntityModelFactory" /> class.
        /// </summary>
        /// <param name="dataModel">The data model.</param>
        /// <param name="designtimeInspectors">Collection of inspectors.</param>
        /// <param name="serviceProvider">An object that implements <see cref="IServiceProvider" />.</param>
        public DesigntimeEntityModelFactory(EntityDataModel dataModel, IList<IDesigntimeEntityModelInspector> designtimeInspectors, IServiceProvider serviceProvider)
        {
            // Kept only for GetModel's service lookup.
            this.serviceProvider = serviceProvider;
            // Because the list is copied, later changes to the caller's list do not reach this
            // factory; use the Inspectors property instead.
            this.inspectors = new List<IDesigntimeEntityModelInspector>(designtimeInspectors);

            // Runs after inspectors is set, because the XmlEntityModelInspector created there
            // reads the list through Inspectors.
            Initialize(dataModel);
        }

        /// <summary>
        /// Gets the builder.
        /// </summary>
        /// <value>
        /// The builder.
        /// </value>
        public EntityModelBuilder Builder
        {
            get
            {
                // Delegates to the wrapped factory, so designers and the merger edit the same
                // builder that WriteTo serializes.
                return factory.Builder;
            }
        }

        /// <summary>
        /// Gets the inspectors collection.
        /// </summary>
        /// <value>
        /// The inspectors collection.
        /// </value>
        public IList<IDesigntimeEntityModelInspector> Inspectors
        {
            get
            {
                // Returns the live list, so inspectors added here are seen by the next load or
                // save callback.
                return inspectors;
            }
        }

        /// <summary>
        /// Gets the <see cref="EntityModel" />.
        /// </summary>
        /// <returns>
        /// An instance of type <see cref="EntityModel" />.
        /// </returns>
        public EntityModel GetModel()
        {
            // The workspace comes from the service provider; GetService returns null when no
            // workspace is registered, and that null is passed on as is.
            return GetModel((IEntityModelWorkspace)serviceProvider.GetService(typeof(IEntityModelWorkspace)));
        }

        /// <summary>
        /// Serializes this instance to its XML string representation.
        /// </summary>
        /// <returns>
        /// An <see cref="string"/> containing the XML representation of this instance.
        /// </returns>
        public string ToXml()
        {
            var sb = new StringBuilder();
            // The writer appends into the StringBuilder, and the using block disposes it so all
            // output is flushed before the text is read.
            using (var writer = XmlWriter.Create(sb))
            {
                WriteTo(writer);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Serializes this instance to its XML representation using the specified XML writer.
        /// </summary>
        /// <param name="writer">The XML writer that receives the output.</param>
        public void WriteTo(XmlWriter writer)
        {
            // Delegates to the wrapped XML factory that holds the builder.
            factory.WriteTo(writer);
        }

        /// <summary>
        /// Merges the specified model source model.
        /// </summary>
        /// <param name="model">The model.</param>
        public void Merge(EntityDataModel model)
        {
            // A new Merger is created per call, so its map of merged names starts empty; names
            // from an earlier merge count only as existing entries in the container.
            new Merger(this, model).Merge();
        }

        /// <summary>
        /// Merges the query.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="sourceQueryName">Name of the source query.</param>
        /// <param name="newQueryName">New name of the query.</param>
        public void MergeQuery(EntityDataModel model, string sourceQueryName, string newQueryName)
        {
            // Both names must be non-empty before a merger is created.
            Guard.ArgumentNotNullOrEmpty("SourceQueryName", sourceQueryName);
            Guard.ArgumentNotNullOrEmpty("newQueryName", newQueryName);

            // Copies only the named query plus whatever its data source, entity type and
            // associations pull in; aliased imports are not merged on this path.
            new Merger(this, model).MergeQuery(sourceQueryName, newQueryName);
        }

        /// <summary>
        /// Merges the query.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="queryName">Name of the query.</param>
        public void MergeQuery(EntityDataModel model, string queryName)
        {
            // Keeps the source name, though the merger still numbers the copy when this container
            // already uses that name.
            MergeQuery(model, queryName, queryName);
        }

        /// <summary>
        /// Creates the builder used by this instance.
        /// </summary>
        protected internal override EntityModelBuilder CreateBuilder()
        {
            // Hands the base factory the existing builder rather than a new one, so a model built
            // from it reflects the design-time edits.
            return this.Builder;
        }

        /// <summary>
        /// Sets the data model on the base class, then loads the wrapped XML factory from the
        /// model's entity fragment with the bridging inspector attached.
        /// </summary>
        private void Initialize(EntityDataModel dataModel)
        {
            this.SetDataModel(dataModel);
            var inspectors = new List<IEntityModelInspector>();
            inspectors.Add(new XmlEntityModelInspector(this));
            // The cast expects FromXml to return an XmlEntityModelFactory; any other type throws
            // InvalidCastException.
            this.factory = (XmlEntityModelFactory)XmlEntityModelFactory.FromXml(dataModel.EntityModelFragment, inspectors);
        }

        /// <summary>
        /// Copies parts of a source data model into the factory's model, using one instance per
        /// merge operation.
        /// </summary>
        private class Merger
        {
            private DesigntimeEntityModelFactory factory;
            private EntityDataModel dataModel;
            private EntityModelBuilder builder;
            private EntityContainerBuilder container;
            /// <summary>
            /// The source side gets its builder from the source model's own factory, while the
            /// target side uses the designer's builder.
            /// </summary>
            private EntityDataModel sourceDataModel;
            private EntityModelBuilder sourceBuilder;
            private EntityContainerBuilder sourceContainer;
            /// <summary>
            /// Maps each source query name, ignoring case, to the name used in the target. It is
            /// filled before a query's element type is merged, so an association that leads back to
            /// a query in progress gets the recorded name instead of recursing.
            /// </summary>
            private Dictionary<string, string> processedSourceQueries;

            internal Merger(DesigntimeEntityModelFactory factory, EntityDataModel sourceModel)
            {
                this.factory = factory;
                this.dataModel = factory.DataModel;
                this.builder = factory.Builder;
                this.container = builder.Container;

                this.sourceDataModel = sourceModel;
                // CreateBuilder on a DesigntimeEntityModelFactory source returns that factory's
                // live builder.
                this.sourceBuilder = sourceModel.EntityModelFactory.CreateBuilder();
                this.sourceContainer = sourceBuilder.Container;

                this.processedSourceQueries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }

            #region Merge

            /// <summary>
            /// Aliased imports are merged before queries. MergeQueries then handles references
            /// before queries, so an association naming a reference finds it already mapped.
            /// </summary>
            internal void Merge()
            {
                MergeAliasedImports();
                MergeQueries();
            }

            #endregion

            #region Merge Query

            internal void MergeQuery(string sourceQueryName, string newQueryName)
            {
                // A source query that does not exist is ignored without error.
                var sourceQueryBuilder = sourceContainer.GetQuery(sourceQueryName);
                if (sourceQueryBuilder != null)
                {
                    MergeQuery(sourceQueryBuilder, newQueryName);
                }
            }

            private void MergeQueries()
            {
                foreach (var queryReferenceBuilder in sourceContainer.QueryReferences)
                {
                    MergeQueryReference(queryReferenceBuilder);
                }

                foreach (var queryBuilder in sourceContainer.Queries)
                {
                    MergeQuery(queryBuilder);
                }
            }

            /// <summary>
            /// Resolves a name taken from an association: a query reference wins over a query of
            /// the same name, and a name found in neither is returned unchanged.
            /// </summary>
            private string MergeQuery(string sourceQueryName)
            {
                var sourceQueryReferenceBuilder = sourceContainer.GetQueryReference(sourceQueryName);
                if (sourceQueryReferenceBuilder != null)
                {
                    return MergeQueryReference(sourceQueryReferenceBuilder);
                }

                var sourceQueryBuilder = sourceContainer.GetQuery(sourceQueryName);
                if (sourceQueryBuilder != null)
                {
                    return MergeQuery(sourceQueryBuilder);
                }

                return sourceQueryName;
            }

            /// <summary>
            /// Returns the target name for a source query reference. It reuses an equal reference
            /// already in the target; otherwise it imports the reference's namespace and defines a
            /// copy under a free name.
            /// </summary>
            private string MergeQueryReference(EntityQueryReferenceBuilder sourceQueryReferenceBuilder)
            {
                var sourceQueryName = sourceQueryReferenceBuilder.Name;
                if (processedSourceQueries.ContainsKey(sourceQueryName))
                {
                    return processedSourceQueries[sourceQueryName];
                }

                string proposedName;
                // Reuse is allowed only when the target has no query of that name; a query with
                // the same name forces a renamed reference.
                if (container.GetQuery(sourceQueryName) == null)
                {
                    var existingQueryReference = container.GetQueryReference(sourceQueryName);
                    // Reference paths are compared ignoring case; a different path leads to a new
                    // reference under a numbered name.
                    if (existingQueryReference != null && IsEqualsIgnoreCase(sourceQueryReferenceBuilder.ReferencePath, existingQueryReference.ReferencePath))
                    {
                        processedSourceQueries[sourceQueryName] = sourceQueryName;
                        return sourceQueryName;
                    }
                }

                // The namespace part of the reference path is added as a plain import when the
                // target lacks it.
                MergeImport((string)new EntityName(sourceQueryReferenceBuilder.ReferencePath).Namespace);
                // With checkExists true the source name is kept when free, so Lookup stays Lookup,
                // but it becomes Lookup1 when Lookup is taken and no numbered Lookup exists.
                proposedName = DesigntimeEntityModelHelper.CreateValidQueryName(sourceQueryName, container, true);
                processedSourceQueries[sourceQueryName] = proposedName;
                container.DefineQueryReference(proposedName, CloneAttribute(sourceQueryReferenceBuilder.Attribute));

                return proposedName;
            }

            /// <summary>
            /// Copies a source query under its own name, or under a numbered one when the target
            /// already has a query or reference of that name. Its parameters, data source and
            /// element type are copied with it.
            /// </summary>
            private string MergeQuery(EntityQueryBuilder sourceQueryBuilder)
            {
                var sourceQueryName = sourceQueryBuilder.Name;
                if (processedSourceQueries.ContainsKey(sourceQueryName))
                {
                    return processedSourceQueries[sourceQueryName];
                }

                var proposedName = sourceQueryName;
                if (container.GetQueryReference(sourceQueryName) != null || container.GetQuery(sourceQueryName) != null)
                {
                    // The collision is already known, so the helper skips its own check and
                    // numbers the name directly.
                    proposedName = DesigntimeEntityModelHelper.CreateValidQueryName(sourceQueryName, container, false);
                }

                // Recorded before the data source and entity type are merged, so an association
                // cycle ends at the lookup above.
                processedSourceQueries[sourceQueryName] = proposedName;
                var result = container.DefineQuery(proposedName, sourceQueryBuilder.IsParameterizable, CloneAttribute(sourceQueryBuilder.Attribute));
                if (sourceQueryBuilder.IsParameterizable)
                {
                    foreach (var parameterBuilder in sourceQueryBuilder.Parameters)
                    {
                        // Parameters are copied only for parameterizable queries, by name and with
                        // a cloned attribute.
                        result.DefineParameter(parameterBuilder.Name, CloneAttribute(parameterBuilder.Attribute));
                    }
                }

                // The data source and entity type are both named after the target query, so a
                // query renamed to Orders2 passes Orders2 as their proposed name.
                result.DataSource = MergeDataSource(sourceQueryBuilder.DataSource, proposedName);
                result.ElementType = MergeEntityType(sourceQueryBuilder.ElementType, proposedName);

                return proposedName;
            }

            /// <summary>
            /// Variant with an explicit target name. Here the processed map is keyed by the new
            /// name, and nothing is returned.
            /// </summary>
            private void MergeQuery(EntityQueryBuilder sourceQueryBuilder, string newQueryName)
            {
                // A repeated call with the same new name on one merger does nothing.
                if (processedSourceQueries.ContainsKey(newQueryName)) return;

                var proposedName = newQueryName;
                if (container.GetQueryReference(newQueryName) != null || container.GetQuery(newQueryName) != null)
                {
                    proposedName = DesigntimeEntityModelHelper.CreateValidQueryName(newQueryName, container, false);
                }

                processedSourceQueries[newQueryName] = proposedName;
                var result = container.DefineQuery(proposedName, sourceQueryBuilder.IsParameterizable, CloneAttribute(sourceQueryBuilder.Attribute));
                if (sourceQueryBuilder.IsParameterizable)
                {
                    foreach (var parameterBuilder in sourceQueryBuilder.Parameters)
                    {
                        result.DefineParameter(parameterBuilder.Name, CloneAttribute(parameterBuilder.Attribute));
                    }
                }

                result.DataSource = MergeDataSource(sourceQueryBuilder.DataSource, proposedName);
                result.ElementType = MergeEntityType(sourceQueryBuilder.ElementType, proposedName);
            }

            /// <summary>
            /// Copies the container data source of the given source name under the query's target
            /// name, numbering it if taken, after first copying the underlying data-model
            /// definition. When the source container has no such data source, nothing is defined
            /// and proposedName is returned as passed.
            /// </summary>
            private string MergeDataSource(string sourceDataSourceName, string proposedName)
            {
                var sourceDataSourceBuilder = sourceContainer.GetDataSource(sourceDataSourceName);
                if (sourceDataSourceBuilder != null)
                {
                    if (container.GetDataSource(proposedName) != null)
                    {
                        proposedName = DesigntimeEntityModelHelper.CreateValidDataSourceName(proposedName, container, false);
                    }

                    // The data-model copy may take a different number, and that final name is the
                    // one defined in the container, so both sides share it.
                    proposedName = MergeUnderlinedDataSource(sourceDataSourceName, proposedName);
                    container.DefineDataSource(proposedName, CloneAttribute(sourceDataSourceBuilder.Attribute));
                }

                return proposedName;
            }

            private string MergeUnderlinedDataSource(string sourceDataSourceName, string proposedName)
            {
                // Looks in the source EntityDataModel's own data sources, not in the builder
                // container.
                var sourceDataSource = sourceDataModel.GetDataSource(sourceDataSourceName);
                if (sourceDataSource != null)
                {
                    if (dataModel.GetDataSource(proposedName) != null)
                    {
                        proposedName = DesigntimeEntityModelHelper.CreateValidUnderlinedDataSourceName(proposedName, dataModel, false);
                    }

                    // The clone is renamed and added, so the source model keeps its own entry.
                    var dataSource = CloneDataSourceDefinition(sourceDataSource);
                    dataSource.Name = proposedName;

                    var linqDataSource = dataSource as LinqDataSourceDefinition;
                    if (linqDataSource != null)
                    {
                        // A LINQ data source copy gets a new Guid, so it does not carry the Id of
                        // the definition it came from.
                        linqDataSource.Id = Guid.NewGuid();
                    }

                    dataModel.DataSources.Add(dataSource);
                }

                return proposedName;
            }

            /// <summary>
            /// Copies the source entity type under the query's target name, numbering it if taken,
            /// along with its properties and associations.
            /// </summary>
            private string MergeEntityType(string sourceEntityName, string proposedName)
            {
                var sourceEntity = sourceContainer.GetEntity(sourceEntityName);
                if (sourceEntity != null)
                {
                    if (container.GetEntity(proposedName) != null)
                    {
                        proposedName = DesigntimeEntityModelHelper.CreateValidEntityTypeName(proposedName, container, false);
                    }

                    var entity = container.DefineEntity(proposedName, CloneAttribute(sourceEntity.Attribute));
                    // The entity is linked only when the container has a data source with exactly
                    // the entity's final name, e.g. when both kept the query's name.
                    if (container.GetDataSource(proposedName) != null)
                    {
                        entity.DataSource = proposedName;
                    }

                    foreach (var sourceMember in sourceEntity.Members)
                    {
                        EntityMemberBuilder createdMember = null;

                        // Anything that is not an EntityPropertyBuilder is cast to
                        // EntityAssociationBuilder, which throws InvalidCastException for any
                        // other member kind.
                        var sourceProperty = sourceMember as EntityPropertyBuilder;
                        if (sourceProperty != null)
                        {
                            createdMember = entity.DefineProperty(sourceProperty.Name, CloneAttribute(sourceProperty.Attribute));
                        }
                        else
                        {
                            var sourceAssociation = (EntityAssociationBuilder)sourceMember;
                            var createdAssociation = entity.DefineAssociation(sourceAssociation.Name, sourceAssociation.IsMany, CloneAttribute(sourceAssociation.Attribute));
                            // The related query is merged recursively, and the association points
                            // at its target name, which may differ from the source name after
                            // renaming.
                            createdAssociation.RelatedEntityQuery = MergeQuery(sourceAssociation.RelatedEntityQuery);
                            createdMember = createdAssociation;
                        }

                        // Position is not part of the Define calls, so it is copied afterwards to
                        // keep the source value.
                        createdMember.Position = sourceMember.Position;
                    }
                }

                return proposedName;
            }

            #endregion

            /// <summary>
            /// An alias already bound to the same namespace is skipped and a free alias is reused.
            /// An alias bound to another namespace is numbered, e.g. ns taken by another namespace
            /// with ns1 also present gives ns2.
            /// </summary>
            private void MergeAliasedImports()
            {
                foreach (var sourceImport in sourceBuilder.Imports)
                {
                    if (sourceImport.IsAliased)
                    {
                        var sourceAlias = sourceImport.Alias;
                        var proposedAlias = sourceAlias;
                        var existingAliasedImport = builder.GetAliasedImport(sourceAlias);
                        if (existingAliasedImport != null)
                        {
                            if (IsEqualsIgnoreCase(sourceImport.Namespace, existingAliasedImport.Namespace))
                            {
                                continue;
                            }

                            proposedAlias = DesigntimeEntityModelHelper.CreateValidAliasedImportName(sourceAlias, builder, false);
                        }

                        builder.DefineAliasedImport(proposedAlias, sourceImport.Namespace);
                    }
                }
            }

            /// <summary>
            /// Adds a plain namespace import only when GetImport finds none, so references to one
            /// namespace import it once.
            /// </summary>
            private void MergeImport(string ns)
            {
                if (builder.GetImport(ns) == null)
                {
                    builder.DefineImport(ns);
                }
            }

            private DataSourceDefinition CloneDataSourceDefinition(DataSourceDefinition ds)
            {
                return (DataSourceDefinition)ds.Clone(true);
            }
            
            private static bool IsEqualsIgnoreCase(string s1, string s2)
            {
                // Ordinal comparison ignoring case; two nulls compare equal.
                return string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// T is inferred from the argument's compile-time type, so that type is what gets
            /// constructed and its properties are what get copied, even if the runtime object is a
            /// subclass.
            /// </summary>
            private static T CloneAttribute<T>(T attribute) where T : Attribute
            {
                return AttributeCloner<T>.Instance.Clone(attribute);
            }

            /// <summary>
            /// Caches one compiled copy delegate per attribute type T.
            /// </summary>
            private class AttributeCloner<T> where T : Attribute
            {
                private static Func<T, T> func;
                private static AttributeCloner<T> instance = new AttributeCloner<T>();

                /// <summary>
                /// Builds source =&gt; new T { P = source.P, ... } for each public property that
                /// has both a getter and a setter, and compiles it once per T. Read-only properties
                /// are not copied, and values are assigned as they are, so reference-typed values
                /// are shared with the original.
                /// </summary>
                static AttributeCloner()
                {
                    Type type = typeof(T);
                    System.Linq.Expressions.ParameterExpression source = System.Linq.Expressions.Expression.Parameter(type, "source");
                    var bindList = new List<System.Linq.Expressions.MemberBinding>();
                    foreach (var info in type.GetProperties())
                    {
                        if (info.CanRead && info.CanWrite)
                        {
                            bindList.Add(
                                System.Linq.Expressions.Expression.Bind(
                                    info,
                                    System.Linq.Expressions.Expression.Property(source, info)));
                        }
                    }

                    // Expression.New needs a public parameterless constructor on T; without one
                    // this static constructor throws, and the type fails to initialize for that T.
                    func = System.Linq.Expressions.Expression.Lambda<Func<T, T>>(
                        System.Linq.Expressions.Expression.MemberInit(
                            System.Linq.Expressions.Expression.New(type), bindList), source).Compile();
                }

                internal static AttributeCloner<T> Instance
                {
                    get
                    {
                        return instance;
                    }
                }

                internal T Clone(T attribute)
                {
                    return func(attribute);
                }
            }
        }
    }
}
