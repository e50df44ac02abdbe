/*
 * A serializable list of view columns, plus a cached loader. Load maps a virtual path to a file,
 * reads its XML with a safe reader and builds the columns with ViewColumnsBuilder. It caches the
 * resulting collection in the ASP.NET cache, so later calls with the same file, arguments and UI
 * culture return that same instance. The cache entry depends on the file, so editing the file
 * evicts it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using System.Web.Hosting;
using System.Web.Caching;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [CollectionDataContract(Name = "Columns")]
    public class ViewColumnsCollection : ICollection<ViewColumn>
    {
        /// <summary>
        /// Starts empty; the columns keep the order in which they were added.
        /// </summary>
        internal ViewColumnsCollection()
        {
            this.columns = new List<ViewColumn>();
        }

        private List<ViewColumn> columns;

        private ViewColumn GetColumn(string name)
        {
            return this.columns.FirstOrDefault(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public void Add(ViewColumn item)
        {
            this.columns.Add(item);
        }

        public void AddRange(IEnumerable<ViewColumn> collection)
        {
            this.columns.AddRange(collection);
        }

        public void Clear()
        {
            this.columns.Clear();
        }

        public bool Contains(ViewColumn item)
        {
            return this.columns.Contains(item);
        }

        public void CopyTo(ViewColumn[] array, int arrayIndex)
        {
            this.columns.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return this.columns.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool Remove(ViewColumn item)
        {
            return this.columns.Remove(item);
        }

        public IEnumerator<ViewColumn> GetEnumerator()
        {
            return this.columns.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static ViewColumnsCollection Load(string uri)
        {
            // An empty argument array leaves the argument part of the cache key empty.
            return Load(uri, new object[] { });
        }

        public static ViewColumnsCollection Load(string uri, params object[] args)
        {
            ViewColumnsCollection columns = null;
            // Converts the virtual path to a physical one; both the cache key and the file
            // dependency use the physical path.
            uri = HostingEnvironment.MapPath(uri);

            // Each argument contributes its hash code, and the codes are concatenated; for
            // example, two arguments with hash codes 12 and 345 give "12345".
            string vars = (args == null) ? string.Empty : string.Join("", args.Select(a => a.GetHashCode().ToString()).ToArray());
            
            //In cache we should have a version for each language
            string cacheName = String.Format("sqColumns_{0}{1}{2}", uri, vars, SelleZo.Sequence.Globalization.GlobalizationInfo.Current.UICulture.Name);

            //Note: If we would have the feature for people to upload custom excel files for the views that would enforce a different cache policy.
            if (HttpRuntime.Cache[cacheName] != null)
                columns = (ViewColumnsCollection)HttpRuntime.Cache[cacheName];


            // On a cache miss the file is read and parsed and the columns are built from it.
            if (columns == null)
            {
                XDocument document = null;
                using (var reader = SelleZo.Sequence.Utility.XmlReaderUtil.CreateSafeXmlReader(uri))
                {
                    document = XDocument.Load(reader);
                }

                columns = ViewColumnsBuilder.GetColumns(document, args);

                // NotRemovable keeps the entry under memory pressure; it is dropped when the file
                // dependency changes. Callers share this instance, so changes made to a returned
                // collection are seen by later callers with the same key.
                HttpRuntime.Cache.Insert(cacheName, columns, new CacheDependency(uri), Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, null);
            }

            return columns;
        }
    }
}
