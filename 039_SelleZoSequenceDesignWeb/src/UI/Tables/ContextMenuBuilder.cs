/*
 * The abstract base for context menu builders. It records the current user, loads the
 * administration menu XML, and keeps the parsed document in a per-user item in the ASP.NET cache.
 * Subclasses fill their menus in BuildContextMenus, which is called through Construct, and return
 * them from GetContextMenus.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
	internal abstract class ContextMenuBuilder<T>
	{
		protected AuthenticatedUser user;
		private XDocument contextMenusXml;
		private static object lockObject = new object();
		private static object cacheItemLockObject = new object();
		private ContextMenuBuilderCacheItem cacheItem = null;

		internal ContextMenuBuilder(IWorkflowEngine engine)
		{
			// The user is fetched once here, and the cache key depends on it.
			this.user = engine.GetCurrentUserWithCheck();
		}

		internal static void Construct(ContextMenuBuilder<T> builder)
		{
			builder.BuildContextMenus();
		}

		protected XDocument ContextMenusXml
		{
			get
			{
				if (this.contextMenusXml == null)
				{
					// The lock is static, so it is shared by every builder with the same T.
					lock (ContextMenuBuilder<T>.lockObject)
					{
						// The file is read through the safe XML reader from the administration
						// folder.
						using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(HostingEnvironment.MapPath("~/Administration/AdministrationMenu.xml")))
						{
							this.contextMenusXml = XDocument.Load(reader);
							this.CacheItem.ContextMenusXml = this.contextMenusXml;
						}
					}
				}

				// The value is returned from the per-user cache item, not from the field.
				return this.CacheItem.ContextMenusXml;
			}
		}

		protected class ContextMenuBuilderCacheItem
		{
			internal XDocument ContextMenusXml { get; set; }
		}

		protected ContextMenuBuilderCacheItem CacheItem
		{
			get
			{
				if (this.cacheItem == null)
				{
					// For example, user ID 42 gives the key "ContextMenus_42".
					string itemKey = "ContextMenus_" + this.user.UserId;
					this.cacheItem = HttpContext.Current.Cache[itemKey] as ContextMenuBuilderCacheItem;
					if (this.cacheItem == null)
					{
						lock (cacheItemLockObject)
						{
							// The value is read again inside the lock, so two concurrent requests
							// for the same user do not each insert an item.
							this.cacheItem = HttpContext.Current.Cache[itemKey] as ContextMenuBuilderCacheItem;
							if (this.cacheItem == null)
							{
								this.cacheItem = new ContextMenuBuilderCacheItem();
								HttpContext.Current.Cache[itemKey] = this.cacheItem;
							}
						}
					}
				}

				return this.cacheItem;
			}
		}
		internal abstract void BuildContextMenus();

		internal abstract List<T> GetContextMenus();
	}
}
