/*
 * Holds the activity instances of one workflow instance. It loads them lazily from the owner's
 * store and caches them by instance id and by activity id. The Unsafe members return cached items
 * with no access checks. GetItems, GetItem and GetCachedItem hide instances, or throw for them,
 * when their permission access is None. They do this only while the owner is not executing, uses
 * Default persistence and is not deleting or aborting. Count, CopyTo and enumeration all go
 * through GetItems, so each call builds a fresh filtered list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
	public sealed class ActivityInstanceCollection : ICollection, IEnumerable<ActivityInstance>
	{
		#region Fields

		private readonly WorkflowInstance owner;
		/// <summary>
		/// Stays false until EnsureItems has read the store or MarkAsLoaded is called. While it is
		/// false, the cache may hold only instances that were added through Add.
		/// </summary>
		private bool isLoaded;
		private readonly ActivityInstanceCache cache = new ActivityInstanceCache();

		#endregion

		#region Constructors

		internal ActivityInstanceCollection(WorkflowInstance owner)
		{
			Guard.ArgumentNotNull("owner", owner);
			
			this.owner = owner;
		}

		#endregion

		#region Properties

		public WorkflowInstance Owner
		{
			get
			{
				return this.owner;
			}
		}

		internal bool IsLoaded
		{
			get
			{
				return this.isLoaded;
			}
		}

		#endregion

		#region Events

		internal event CollectionChangeEventHandler CollectionChanged;

		#endregion

		#region Internal Members

		/// <summary>
		/// The cache is updated before the event is raised, so a duplicate id throws and no
		/// CollectionChanged is sent.
		/// </summary>
		internal void Add(ActivityInstance instance)
		{
			this.cache.Add(instance);
			this.OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Add, instance));
		}

		internal void Remove(ActivityInstance instance)
		{
			this.cache.Remove(instance);
			this.OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Remove, instance));
		}

		/// <summary>
		/// Returns the cache's live values in ascending id order, not a copy, and applies no
		/// permission filter.
		/// </summary>
		internal ICollection<ActivityInstance> UnsafeGetItems()
		{
			this.EnsureItems();
			return this.cache.Values;
		}

        /// <summary>
        /// Returns the activity's instances sorted by instance id. An activity with no instances
        /// gets a shared empty list.
        /// </summary>
        internal IList<ActivityInstance> UnsafeGetItemsByActivity(Activity activity)
        {
            this.EnsureItems();
            return this.cache.GetValues(activity);
        }

		internal ReadOnlyCollection<ActivityInstance> GetItems()
		{
			IEnumerable<ActivityInstance> instances = this.UnsafeGetItems();

			// Filtering happens only when both this collection's condition and the authorization
			// context's own check call for it.
			if (this.IsCheckPermissionRequired())
			{
				WorkflowAuthorizationContext authorizationContext = this.owner.AuthorizationContext;
				if (authorizationContext.IsCheckPermissionRequired())
				{
					instances = instances.Where(ai => authorizationContext.GetActivityPermissionAccess(ai) != ActivityPermissionAccess.None); 
				}
			}

			// ToList runs the filter once, so later cache changes do not show up in the returned
			// list.
			return instances.ToList().AsReadOnly();
		}

        internal ActivityInstance UnsafeGetItem(long activityInstanceId)
        {
            ActivityInstance instance = null;

            // Before loading, an id that is already cached is returned without reading the store.
            // Any other id triggers a full load and throws if it is still missing. Example: after
            // Add of instance 5 and before any load, UnsafeGetItem(5) returns it directly, while
            // UnsafeGetItem(6) loads from the store first.
            if (!this.isLoaded && this.cache.Contains(activityInstanceId))
            {
                instance = this.cache[activityInstanceId];
            }
            else
            {
                this.EnsureItems();

                if (!this.cache.TryGetValue(activityInstanceId, out instance))
                {
                    throw ThrowUtil.ActivityInstanceDoesNotExist(activityInstanceId);
                }
            }

            return instance;
        }

        internal ActivityInstance GetItem(long activityInstanceId)
        {
            ActivityInstance instance = this.UnsafeGetItem(activityInstanceId);
            this.CheckAccessPermission(instance);

            return instance;
        }

        /// <summary>
        /// Never loads from the store. It returns null for an id that is not cached, and it may
        /// throw for a cached instance the caller cannot access.
        /// </summary>
        internal ActivityInstance GetCachedItem(long activityInstanceId)
        {
            ActivityInstance instance;
            this.cache.TryGetValue(activityInstanceId, out instance);

            if (null != instance)
            {
                this.CheckAccessPermission(instance);
            }

            return instance;
        }

		/// <summary>
		/// Makes EnsureItems skip the store read, so only instances already added are seen.
		/// </summary>
		internal void MarkAsLoaded()
		{
			this.isLoaded = true;
		}
		
		#endregion

		#region ICollection Members

		public int Count
		{
			get
			{
				return this.GetItems().Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Writes the visible instances from index onward. For example, index 2 with three visible
		/// instances fills slots 2, 3 and 4.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			int count = 0;

			foreach (ActivityInstance item in this.GetItems())
			{
				array.SetValue(item, index + count++);
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		#region IEnumerable<ActivityInstance> Members

		public IEnumerator<ActivityInstance> GetEnumerator()
		{
			return this.GetItems().GetEnumerator();
		}

		#endregion

		#region Event Raisers

		private void OnCollectionChanged(CollectionChangeEventArgs e)
		{
			if (this.CollectionChanged != null)
			{
				this.CollectionChanged(this, e);
			}
		}

		#endregion

		#region Helpers

		private void EnsureItems()
		{
			if (!this.isLoaded)
			{
				// The flag is set only after InitializeCache finishes, so an exception from the
				// store leaves the collection unloaded and a later call retries.
				this.InitializeCache(this.owner.Store.GetActivityInstances());
				this.isLoaded = true;
			}
		}

		private void InitializeCache(IEnumerable<ActivityInstanceMetadata> items)
		{
			foreach (ActivityInstanceMetadata item in items)
			{
				// Ids that are already cached are skipped, so instances added before the load keep
				// their objects and the cache's Add does not throw on a duplicate key.
				if (!this.cache.Contains(item.Id))
				{
					this.cache.Add(ActivityInstance.OpenInternal(item, this.owner));
				}
			}
		}

		private void CheckAccessPermission(ActivityInstance activityInstance)
		{
			if (!this.IsCheckPermissionRequired())
			{
				return;
			}

			if (this.owner.AuthorizationContext.GetActivityPermissionAccess(activityInstance) == ActivityPermissionAccess.None)
			{
				throw ThrowUtil.ActivityInstanceUnauthorizedAccess();
			}
		}

		/// <summary>
		/// Checks are skipped while the workflow runs, for non-Default persistence, and during
		/// deletion or abort.
		/// </summary>
		private bool IsCheckPermissionRequired()
		{
			return !this.owner.IsExecuting
				&& this.owner.Store.DataPersistenceMode == WorkflowExecutionPersistenceMode.Default 
				&& this.owner.Status != WorkflowInstanceStatus.Deleting
				&& this.owner.Status != WorkflowInstanceStatus.Aborting;
		}

		#endregion

        /// <summary>
        /// Two indexes over the same instances: one by id, and one per activity id as lists sorted
        /// by instance id.
        /// </summary>
        private class ActivityInstanceCache
        {
            #region Fields

            /// <summary>
            /// The empty list is shared by every cache, so whatever is added to it shows up for
            /// every unknown activity.
            /// </summary>
            private static readonly List<ActivityInstance> emptyActivityInstances = new List<ActivityInstance>();

            private readonly IDictionary<long, ActivityInstance> cache = new SortedDictionary<long, ActivityInstance>();
            private readonly IDictionary<Guid, SortedList<long, ActivityInstance>> map = new Dictionary<Guid, SortedList<long, ActivityInstance>>();

            #endregion

            #region Constructors

            internal ActivityInstanceCache()
            {
            }

            #endregion

            #region Properties

            internal ActivityInstance this[long activityInstanceId]
            {
                get
                {
                    return this.cache[activityInstanceId];
                }
                set
                {
                    this.cache[activityInstanceId] = value;
                }
            }

            internal ICollection<ActivityInstance> Values
            {
                get
                {
                    return this.cache.Values;
                }
            }

            #endregion

            #region Methods

            internal void Add(ActivityInstance activityInstance)
            {
                // Adding to the main dictionary first means a duplicate id throws before the
                // per-activity map is touched.
                this.cache.Add(activityInstance.Id, activityInstance);

                Guid activityId = activityInstance.ActivityId;
                SortedList<long, ActivityInstance> instances;

                if (!this.map.TryGetValue(activityId, out instances))
                {
                    instances = new SortedList<long, ActivityInstance>();
                    this.map.Add(activityId, instances);
                }

                instances.Add(activityInstance.Id, activityInstance);
            }

            internal bool Remove(ActivityInstance activityInstance)
            {
                SortedList<long, ActivityInstance> list;
                // Instances whose source is the removed one are notified only when the removed
                // instance's activity has a list in the map. The return value reflects only the
                // main dictionary.
                if (this.map.TryGetValue(activityInstance.ActivityId, out list))
                {
                    foreach (ActivityInstance instance in this.cache.Values)
                    {
                        if(instance.SourceActivityInstanceId == activityInstance.Id)
                        {
                            instance.NotifySourceActivityInstanceRemoved();
                        }
                    }

                    list.Remove(activityInstance.Id);
                }
                
                return this.cache.Remove(activityInstance.Id);
            }

            internal bool Contains(long activityInstanceId)
            {
                return this.cache.ContainsKey(activityInstanceId);
            }

            internal bool TryGetValue(long activityInstanceId, out ActivityInstance activityInstance)
            {
                return this.cache.TryGetValue(activityInstanceId, out activityInstance);
            }

            internal IList<ActivityInstance> GetValues(Activity activity)
            {
                SortedList<long, ActivityInstance> instances;
                if (this.map.TryGetValue(activity.Id, out instances))
                {
                    return instances.Values;
                }

                return emptyActivityInstances;
            }

            #endregion
        }
    }
}
