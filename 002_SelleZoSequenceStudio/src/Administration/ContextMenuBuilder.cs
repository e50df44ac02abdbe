/*
 * Base class for the context menu builders, which loads the menu XML and keeps it in a per-user
 * item in the ASP.NET cache. The constructor records the current user, whose UserId forms the
 * cache key. A subclass reads ContextMenusXml inside BuildContextMenus, which Construct invokes,
 * then returns its results through GetContextMenus. The two static lock objects are shared by
 * every builder of the same T.
 */
using System.Collections.Generic;
using System.Web;
using SelleZo.Sequence.Runtime;
using System.Xml.Linq;
using System.Web.Hosting;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Administration {
    internal abstract class ContextMenuBuilder<T> {
        protected class ContextMenuBuilderCacheItem {
            
            #region Properties
                        
            /// <summary>
            /// Context Menus data xml.
            /// </summary>
            internal XDocument ContextMenusXml { get; set; } 
            #endregion
            
        }


        #region Fields
        /// <summary>
        /// 'User' object of the class.
        /// </summary>
        protected AuthenticatedUser user;        
        /// <summary>
        /// Guards creation of the cache item so concurrent requests for one user store a single
        /// shared instance.
        /// </summary>
        private static readonly object cacheItemLockObject = new object();
        

        private static readonly object lockObject = new object();

        private XDocument contextMenusXml;
        private ContextMenuBuilderCacheItem cacheItem;
        #endregion

        #region Construct
        internal ContextMenuBuilder(IWorkflowEngine engine) {
            // The user must be available before CacheItem is read, because its UserId forms the
            // cache key.
            this.user = engine.GetCurrentUserWithCheck();
        }
        
        internal abstract void BuildContextMenus();

        internal static void Construct(ContextMenuBuilder<T> builder) {
            builder.BuildContextMenus();
        }

        internal abstract List<T> GetContextMenus();
        #endregion

        #region Properties
        /// <summary>
        /// Get xml ContextMenus data.
        /// </summary>
        protected XDocument ContextMenusXml {
            get {
                // Only the instance field is checked, so each new builder reads the file once and
                // replaces the document held in the user's cache item.
                if (this.contextMenusXml == null) {
                    lock (lockObject) {
                        // The path is resolved against the web application root.
                        using (var reader = XmlReaderUtil.CreateSafeXmlReader(HostingEnvironment.MapPath("~/administration/AdministrationMenu.xml"))) {
                            this.contextMenusXml = XDocument.Load(reader);
                            this.CacheItem.ContextMenusXml = this.contextMenusXml;
                        }
                    }
                }

                // Returns the document through the cache item, the same object assigned above.
                return this.CacheItem.ContextMenusXml;
            }
        }

        /// <summary>
        /// Get cache item.
        /// </summary>
        protected ContextMenuBuilderCacheItem CacheItem {
            get {
                if (cacheItem == null) {
                    // Each user gets a separate entry, for example "ContextMenus_42" for UserId
                    // 42.
                    var key = "ContextMenus_" + user.UserId;
                    cacheItem =
                        HttpContext.Current.Cache[key] as ContextMenuBuilderCacheItem;
                    if (cacheItem == null) {
                        // The cache is read again inside the lock so a second request that waited
                        // here reuses the item the first request stored instead of creating
                        // another.
                        lock (cacheItemLockObject) {
                            cacheItem =
                                HttpContext.Current.Cache[key] as ContextMenuBuilderCacheItem;
                            if (cacheItem == null) {
                                cacheItem = new ContextMenuBuilderCacheItem();
                                HttpContext.Current.Cache[key] = cacheItem;
                            }
                        }
                    }
                }

                return cacheItem;
            }
        }
        #endregion
    }
}
