namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Messaging.Serializer;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;
    
    /// <summary>
    /// Represents a collection of message instances that are attached to an activity instance.
    /// </summary>
    public class MessageInstanceCollection : ICollection, IEnumerable<MessageInstance>
    {
        /// <summary>
        /// Keyed by message instance ID and organization ID, so one message may appear once per
        /// organization.
        /// </summary>
        private IDictionary<Pair<long, int>, MessageInstance> cache;
        /// <summary>
        /// False until the store has been read once; Add and Remove work on the cache without
        /// loading it.
        /// </summary>
        private bool isLoaded;
        private readonly ActivityInstance owner;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageInstanceCollection"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        internal MessageInstanceCollection(ActivityInstance owner)
        {
            Guard.ArgumentNotNull("owner", owner);

            this.owner = owner;
            this.cache = new Dictionary<Pair<long, int>, MessageInstance>();
        }

        /// <summary>
        /// Gets the owner of the message instance collection.
        /// </summary>
        /// <value>The owner.</value>
        public ActivityInstance Owner
        {
            get { return this.owner; }
        }

        /// <summary>
        /// Gets the cached item.
        /// </summary>
        /// <param name="messageInstanceId">The message instance id.</param>
        /// <param name="organizationId">The organization id.</param>
        /// <returns>The message instance.</returns>
        internal MessageInstance GetCachedItem(long messageInstanceId, int organizationId)
        {
            MessageInstance result;

            var key = new Pair<long, int>(messageInstanceId, organizationId);
            // Reads the cache only and never triggers a load, so it returns null for items not yet
            // loaded.
            this.cache.TryGetValue(key, out result);

            return result;
        }

        /// <summary>
        /// Adds the specified message instance.
        /// </summary>
        /// <param name="messageInstance">The message instance.</param>
        internal void Add(MessageInstance messageInstance)
        {
            // The cache can be null after ReLoad, so it is recreated before use.
            this.EnsureCache();

            var key = new Pair<long, int>(messageInstance.Id, messageInstance.OrganizationId);

            // An existing entry with the same key is replaced, so the most recent instance object
            // wins.
            if (!this.cache.ContainsKey(key))
            {
                this.cache.Add(key, messageInstance);
            }
            else
            {
                this.cache[key] = messageInstance;
            }

            // Ties the instance back to this collection's activity instance, whether it was new or
            // replaced.
            messageInstance.SetActivityInstance(this.owner);
        }

        /// <summary>
        /// Removes the specified message instance.
        /// </summary>
        /// <param name="messageInstance">The message instance.</param>
        internal void Remove(MessageInstance messageInstance)
        {
            this.EnsureCache();

            var key = new Pair<long, int>(messageInstance.Id, messageInstance.OrganizationId);

            if (this.cache.ContainsKey(key))
            {
                this.cache.Remove(key);
            }
        }

        /// <summary>
        /// Removes the specified message instance id.
        /// </summary>
        /// <param name="messageInstanceId">The message instance id.</param>
        internal void Remove(long messageInstanceId)
        {
            this.EnsureCache();

            // Matches on ID alone, so every organization's copy of that message is removed.
            IEnumerable<MessageInstance> itemToRemove = from mi in this.cache.Values
                         where mi.Id == messageInstanceId
                         select mi;

            this.RemoveRange(itemToRemove);
        }

        /// <summary>
        /// Adds the range.
        /// </summary>
        /// <param name="messageInstances">The message instances.</param>
        internal void AddRange(IEnumerable<MessageInstance> messageInstances)
        {
            this.EnsureCache();
            foreach (var item in messageInstances)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Removes the range.
        /// </summary>
        /// <param name="messageInstances">The message instances.</param>
        internal void RemoveRange(IEnumerable<MessageInstance> messageInstances)
        {
            this.EnsureCache();
            // Copied to a list first because the query is lazy over the cache values, and removing
            // while enumerating would throw.
            foreach (var item in messageInstances.ToList())
            {
                this.Remove(item);
            }
        }

        /// <summary>
        /// ReLoads this instance.
        /// </summary>
        internal void ReLoad()
        {
            // Dropping the cache discards local additions as well; everything is rebuilt from the
            // store.
            this.cache = null;

            this.isLoaded = false;
            this.EnsureItems();
        }
        /// <summary>
        /// Once loaded, fetching one instance leaves only that key in the cache; every other entry
        /// is removed.
        /// </summary>
        internal void OnFetched(MessageInstance messageInstance)
        {
            if (this.isLoaded)
            {
                Pair<long, int> key = new Pair<long, int>(messageInstance.Id, messageInstance.OrganizationId);

                // Keys are gathered first because a dictionary cannot be changed while it is
                // enumerated.
                List<Pair<long, int>> toRemove = new List<Pair<long, int>>();

                foreach (KeyValuePair<Pair<long, int>, MessageInstance> current in this.cache)
                {
                    if (current.Key != key)
                    {
                        toRemove.Add(current.Key);
                    }
                }

                foreach (Pair<long, int> current in toRemove)
                {
                    this.cache.Remove(current);
                }

                // The pruned entries are read again from the store on the next access.
                this.isLoaded = false;
            }
        }

        internal void OnReturn(MessageInstance messageInstance)
        {
            // do nothing;
        }
        #region ICollection Members

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="index">The index.</param>
        public void CopyTo(Array array, int index)
        {
            this.EnsureItems();

            int offset = 0;

            // The caller's array must have room from index for Count items, or SetValue throws.
            foreach (MessageInstance item in this.cache.Values)
            {
                array.SetValue(item, index + offset++);
            }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get
            {
                this.EnsureItems();
                return this.cache.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is synchronized.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is synchronized; otherwise, <c>false</c>.
        /// </value>
        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the sync root.
        /// </summary>
        /// <value>The sync root.</value>
        public object SyncRoot
        {
            get { return this; }
        }
        #endregion

        #region IEnumerable members

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion

        #region Generic IEnumerable<MessageInstance> Members

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        public IEnumerator<MessageInstance> GetEnumerator()
        {
            this.EnsureItems();
            // Enumerates the live dictionary, so adding or removing during the loop throws.
            return this.cache.Values.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Ensures the items.
        /// </summary>
        private void EnsureItems()
        {
            if (!this.isLoaded)
            {
                // The load is done once; items added before it are kept because overwrite is
                // false.
                this.InitializeCache(GetInternalService(this.owner).GetMessageInstances(this.owner.Id), false);
                this.isLoaded = true;
            }
        }

        /// <summary>
        /// Ensures the cache.
        /// </summary>
        private void EnsureCache()
        {
            if (this.cache == null)
            {
                this.cache = new Dictionary<Pair<long, int>, MessageInstance>();
            }
        }

        /// <summary>
        /// Initializes the cache.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        private void InitializeCache(IEnumerable<MessageInstanceMetadata> items, bool overwrite)
        {
            this.EnsureCache();

            foreach (var item in items)
            {
                var key = new Pair<long, int>(item.Id, item.OrganizationId);
                // The non-short-circuit | still means insert only when the key is new, unless
                // overwrite is set.
                if (!this.cache.ContainsKey(key) | overwrite)
                {
                    this.cache[key] = MessageInstance.Open(item, owner.WorkflowInstance.Engine, owner);
                }
            }
        }


        /// <summary>
        /// Gets the internal messaging service.
        /// </summary>
        /// <param name="activityInstance">The activity instance.</param>
        /// <returns>The internal messaging service.</returns>
        private static IMessagingInternalService GetInternalService(ActivityInstance activityInstance)
        {
            return activityInstance.WorkflowInstance.Engine.GetServiceWithCheck<IMessagingInternalService>();
        }
    }
}
