/*
 * Caches the query views that a DataContext produces, keyed by query name (ignoring case) and
 * parameter values, so a repeated Query call returns the stored view instead of running the query
 * again. On a cache miss, Query asks the DataContext to execute the named query and stores the
 * result. The nested debugger view lists the queries that take no parameters, from the model's
 * default container and then from each imported container found by alias. It fetches every listed
 * query through Query, so opening the view in a debugger also runs those queries and fills the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Data
{
    [Designer("SelleZo.Sequence.Design.Expressions.DataModelViewExpressionTreeDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [DebuggerTypeProxy(typeof(EntityDataModelView.EntityDataModelViewDebugView))]
    [WebDebuggerVisualizer("SelleZo.Sequence.Extensions.DebuggerVisualizers.Web.UI.Data.EntityDataModelViewDebuggerVisualizer, SelleZo.Sequence.Extensions.DebuggerVisualizers.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", Description = "Data Model Visualizer")]
    public sealed class EntityDataModelView
    {
        /// <summary>
        /// One entry per distinct name and parameter combination; nothing in this class ever
        /// removes an entry.
        /// </summary>
        Dictionary<CacheKey, IEntityQueryView> queries;
        DataContext dataContext;

        /// <summary>
        /// A null dataContext is accepted, but then nothing can be cached and Query returns null.
        /// </summary>
        public EntityDataModelView(DataContext dataContext)
        {
            this.dataContext = dataContext;
            queries = new Dictionary<CacheKey, IEntityQueryView>();
        }

        internal DataContext DataContext
        {
            get { return dataContext; }
        }

        [EntityQueryViewExpressionNormalizer]
        public IEntityQueryView Query(string queryName)
        {
            // An empty array is passed, not null, so every parameterless call maps to the same
            // key; a key built with a null array does not equal one built with an empty array.
            return Query(queryName, new object[0]);
        }

        [EntityQueryViewExpressionNormalizer]
        public IEntityQueryView Query(string queryName, object[] parameters)
        {
            Sequence.Utility.Guard.ArgumentNotNullOrEmpty("queryName", queryName);
            IEntityQueryView query = null;
            CacheKey key = new CacheKey(queryName, parameters);

            // A cache hit skips ExecuteQuery, so repeated calls return the same view instance.
            // With no DataContext, nothing is stored and null is returned.
            if(!queries.TryGetValue(key, out query) && dataContext != null)
            {
                query = dataContext.ExecuteQuery(queryName, parameters);
                queries[key] = query;
            }

            return query;
        }

        /// <summary>
        /// Key for the query cache. The name is compared with OrdinalIgnoreCase, and the parameters
        /// are compared element by element with object.Equals. The key keeps the caller's array
        /// itself rather than a copy.
        /// </summary>
        private class CacheKey
        {
            string queryName;
            object[] parameters;

            internal CacheKey(string queryName, object[] parameters)
            {
                this.queryName = queryName;
                this.parameters = parameters;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(this, obj))
                    return true;

                CacheKey other = (CacheKey)obj;

                if (String.Compare(queryName, other.queryName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return false;
                }

                return ParametersEqual(parameters, other.parameters);
            }

            public override int GetHashCode()
            {
                // The name is lowercased so that names differing only in case, such as "Orders"
                // and "orders", hash alike, as Equals requires. Null elements are skipped, so
                // [null] and [] hash the same, but Equals still tells them apart by length.
                int hashCode = queryName.ToLower().GetHashCode();

                if (parameters != null)
                {
                    foreach (object value in parameters)
                    {
                        if (value != null)
                            hashCode = CombineHashCodes(hashCode, value.GetHashCode());
                    }
                }

                return hashCode;
            }

            private static bool ParametersEqual(object[] p1, object[] p2)
            {
                // The same reference, including both arrays being null, counts as equal. If only
                // one is null or the lengths differ, the arrays are unequal.
                if (!ReferenceEquals(p1, p2))
                {
                    if (p1 == null || p2 == null || p1.Length != p2.Length)
                        return false;

                    for (int i = 0; i < p1.Length; ++i)
                    {
                        if (!object.Equals(p1[i], p2[i]))
                            return false;
                    }
                }

                return true;
            }

            private static int CombineHashCodes(int h1, int h2)
            {
                // For example, h1 = 2 and h2 = 1 give (64 + 2) ^ 1 = 67.
                return (((h1 << 5) + h1 /* == h1 * 33 */) ^ h2);
            }
        }

        /// <summary>
        /// Shows the cached data model in the debugger as a flat list of name/view pairs.
        /// </summary>
        internal sealed class EntityDataModelViewDebugView
        {
            EntityDataModelView dataModelView;

            public EntityDataModelViewDebugView(EntityDataModelView dataModelView)
            {
                this.dataModelView = dataModelView;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public KeyValuePair[] Items
            {
                get
                {
                    // The list is rebuilt on every read. Each name then goes through Query, which
                    // runs and caches any query not seen before.
                    List<string> queryNames = new List<string>();
                    PopulateQueries(dataModelView, queryNames);

                    if (queryNames.Count > 0)
                    {
                        KeyValuePair[] items = new KeyValuePair[queryNames.Count];
                        int index = 0;

                        foreach (string queryName in queryNames)
                        {
                            items[index] = new KeyValuePair(queryName, dataModelView.Query(queryName));
                            index++;
                        }

                        return items;
                    }

                    return new KeyValuePair[0];
                }
            }

            private static void PopulateQueries(EntityDataModelView dataModelView, List<string> queryNames)
            {
                EntityModel entityModel = dataModelView.DataContext.EntityModel;
                // Queries in the default container are listed under their bare local names.
                PopulateContainer(entityModel.DefaultContainer, String.Empty, queryNames);

                List<string> aliases = new List<string>();
                // Aliases come from EntityImportAttribute on the context type, with inherited
                // attributes included. Each alias is turned into a "ref:" namespace, which is the
                // key used to look up the imported container.
                foreach (Sequence.DataAnnotations.EntityImportAttribute entityImport in entityModel.ContextType.GetCustomAttributes(typeof(Sequence.DataAnnotations.EntityImportAttribute), true))
                {
                    if (!String.IsNullOrEmpty(entityImport.Alias))
                    {
                        string reference = "ref:" + entityImport.Alias;
                        aliases.Add(reference);
                    }
                }

                if (aliases.Count > 0)
                {
                    // Sorting puts the imported groups in alias order, after the default
                    // container's queries.
                    aliases.Sort(StringComparer.OrdinalIgnoreCase);

                    foreach (string alias in aliases)
                    {
                        EntityContainer importedContainer = entityModel.GetContainer((EntityNamespace)alias);

                        if (importedContainer != null)
                        {
                            // Imported names carry their namespace as a prefix. For example, alias
                            // "Sales" with query "Orders" is listed as "ref:Sales/Orders".
                            PopulateContainer(importedContainer, alias + "/", queryNames);
                        }
                    }
                }
            }

            private static void PopulateContainer(EntityContainer container, string ns, List<string> queryNames)
            {
                List<string> localQueryNames = new List<string>();

                foreach (EntityQuery query in container.Queries)
                {
                    // Only queries without parameters are listed, since the debugger view runs
                    // each listed query without arguments.
                    if(!query.IsParameterizable)
                        localQueryNames.Add(ns + query.Name.LocalName);
                }

                if (localQueryNames.Count > 0)
                {
                    // Each container's names are sorted separately, so the list is ordered group
                    // by group rather than as one sorted whole.
                    localQueryNames.Sort(StringComparer.OrdinalIgnoreCase);
                    queryNames.AddRange(localQueryNames);
                }
            }

            /// <summary>
            /// The debugger shows each entry as "[name]" followed by its view, with the type column
            /// left blank.
            /// </summary>
            [DebuggerDisplay("{Value}", Name = "[{Name}]", Type = " ")]
            internal class KeyValuePair
            {
                private string name;
                private IEntityQueryView value;

                public KeyValuePair(string name, IEntityQueryView value)
                {
                    this.name = name;
                    this.value = value;
                }

                public string Name
                {
                    get { return name; }
                }

                public IEntityQueryView Value
                {
                    get { return value; }
                }
            }
        }
    }
}
