/*
 * Keeps work batch items in insertion order in a list while a dictionary indexes the same items by
 * key, and each mutator updates both so lookups by position and by key agree. Mutators first call
 * EnsureNotReadOnly, so the shared Empty instance rejects changes with NotSupportedException.
 * Equality and hashing use only the key index and ignore order.
 */
using System;
using System.Linq;
using System.Collections;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract( Namespace = "http://vendor.example/sequence/2008/03/notifications" )]
    public sealed class WorkBatchItemsCollection : IList<WorkBatchItem>, IEquatable<WorkBatchItemsCollection>
    {
        /// <summary>
        /// Shared by all callers; its read-only flag is a data member, so deserialized copies stay
        /// read-only too.
        /// </summary>
        public static WorkBatchItemsCollection Empty { get; } = new WorkBatchItemsCollection ( 0 ) { isReadOnly = true };

        [DataMember]
        private bool isReadOnly;

        [DataMember]
        private Dictionary<object, WorkBatchItem> itemsByKey;

        [DataMember]
        private List<WorkBatchItem> items;

        public WorkBatchItemsCollection ()
        {
            this.items = new List<WorkBatchItem> ();
            this.itemsByKey = new Dictionary<object, WorkBatchItem> ();
        }

        public WorkBatchItemsCollection ( int capacity )
        {
            this.items = new List<WorkBatchItem> ( capacity );
            this.itemsByKey = new Dictionary<object, WorkBatchItem> ( capacity );
        }

        public WorkBatchItemsCollection ( IEnumerable<WorkBatchItem> collection )
        {
            this.items = new List<WorkBatchItem> ( collection );
            // ToDictionary throws ArgumentException when two items share a key, so input needs
            // distinct keys.
            this.itemsByKey = items.ToDictionary ( i => i.Key );
        }

        [IgnoreDataMember]
        public IEnumerable<object> Keys { get { return itemsByKey.Keys; } }

        public WorkBatchItem this[int index]
        {
            get { return items[index]; }
            set
            {
                EnsureNotReadOnly ();

                var workBatchItem = items[index];
                items[index] = value;

                // The old key is removed before the new one is stored; in the other order,
                // replacing an item with one of the same key would delete the new entry.
                itemsByKey.Remove ( workBatchItem.Key );
                itemsByKey[ value.Key ] = value;
            }
        }

        public WorkBatchItem this[object key]
        {
            get { return itemsByKey[ key ]; }
            set
            {
                EnsureNotReadOnly ();

                // Reading the old item first makes a missing key throw KeyNotFoundException before
                // either store changes.
                var workBatchItem = itemsByKey[ key ];
                itemsByKey[ key ] = value;

                // IndexOf compares with WorkBatchItem.Equals, finding the first list item with the
                // old item's key and property count.
                items[ items.IndexOf ( workBatchItem ) ] = value;

            }
        }    

        public int Count { get { return items.Count; } }

        [IgnoreDataMember]
        public bool IsReadOnly { get { return isReadOnly; } }

        private void EnsureNotReadOnly ()
        {
            if ( this.IsReadOnly )
                throw new NotSupportedException ( "Collection is readonly" );
        }

        public void Add ( WorkBatchItem item )
        {
            EnsureNotReadOnly ();

            items.Add ( item );
            // An item whose key is already present gets a second list entry, while the key index
            // keeps only the newer item.
            itemsByKey[ item.Key ] = item;
        }

        public void Clear ()
        {
            EnsureNotReadOnly ();

            items.Clear ();
            itemsByKey.Clear ();
        }

        public bool Contains ( WorkBatchItem item )
        {
            // Matches by key only, so an item with the same key but different properties still
            // counts as contained.
            return itemsByKey.ContainsKey ( item.Key );
        }

        public bool ContainsKey ( string key )
        {
            return itemsByKey.ContainsKey ( key );
        }

        public void CopyTo ( WorkBatchItem[] array, int arrayIndex )
        {
            items.CopyTo ( array, arrayIndex );
        }

        /// <summary>
        /// Order is ignored: each key must exist in the other index with an item equal by key and
        /// property count.
        /// </summary>
        public bool Equals ( WorkBatchItemsCollection other ) => other != null && itemsByKey.Count == other.itemsByKey.Count && itemsByKey.All ( kvp => other.itemsByKey.TryGetValue ( kvp.Key, out var wbi ) && Object.Equals ( kvp.Value, wbi ) );

        public override bool Equals ( Object obj ) => Equals ( obj as WorkBatchItemsCollection );

        /// <summary>
        /// Seeds with the count and XORs the key hashes, which is order-independent to match
        /// Equals; for int keys 1 and 2 the result is 2 ^ 1 ^ 2 = 1.
        /// </summary>
        public override int GetHashCode () => itemsByKey.Keys.Aggregate ( itemsByKey.Count, ( h, k ) => h ^ k.GetHashCode () );

        public IEnumerator<WorkBatchItem> GetEnumerator ()
        {
            return items.GetEnumerator ();
        }

        public int IndexOf ( WorkBatchItem item )
        {
            return items.IndexOf ( item );
        }

        public void Insert ( int index, WorkBatchItem item )
        {
            EnsureNotReadOnly ();

            items.Insert ( index, item );
            itemsByKey[ item.Key ] = item;
        }

        public bool Remove ( WorkBatchItem item )
        {
            EnsureNotReadOnly ();
            var removed = items.Remove ( item );
            if ( removed )
                itemsByKey.Remove ( item.Key );
            return removed;
        }

        public void RemoveAt ( int index )
        {
            EnsureNotReadOnly ();

            var workBatchItem = items[ index ];
            Remove ( workBatchItem );
        }

        IEnumerator IEnumerable.GetEnumerator ()
        {
            return GetEnumerator ();
        }

        public static implicit operator WorkBatchItemsCollection ( WorkBatchItem[] items )
        {
            return new WorkBatchItemsCollection ( items );
        }

        public static implicit operator WorkBatchItemsCollection ( List<WorkBatchItem> items )
        {
            return new WorkBatchItemsCollection ( items );
        }
    }
}
