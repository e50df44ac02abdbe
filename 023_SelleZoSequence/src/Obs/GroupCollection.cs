/*
 * Lazily loads the groups a member belongs to and serves them through ICollection and
 * IEnumerable<Group>. Nothing is fetched at construction. The first Count, CopyTo or enumeration
 * runs EnsureItems, which asks the engine's IObsService once and caches the result for the life of
 * the instance, so later changes in the store are not seen.
 */
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Obs
{
    using System;

    [Serializable]
    public class GroupCollection : IEnumerable, ICollection, IEnumerable<Group>
    {
        private readonly Member owner;

        /// <summary>
        /// Specify if all the databse items are already downloaded & parsed.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Contains all the downloaded & parsed database items.
        /// </summary>
        private ICollection<Group> groups;

        /// <summary>
        /// owner must not be null; its Context supplies the engine for the first load.
        /// </summary>
        internal GroupCollection(Member owner)
        {
            Guard.ArgumentNotNull("owner", owner);
            this.owner = owner;
        }

        public void CopyTo(Array array, int index)
        {
            Guard.ArgumentNotNull("array", array);
            Guard.ArgumentIsIntegerAndNotNegative("index", index);

            this.EnsureItems();

            // Groups land in consecutive slots, so index 2 with three groups fills slots 2, 3 and
            // 4.
            foreach (Group g in groups)
            {
                array.SetValue(g, index);
                index++;
            }
        }

        public int Count
        {
            get
            {
                this.EnsureItems();
                return this.groups.Count;
            }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public IEnumerator<Group> GetEnumerator()
        {
            EnsureItems();
            return this.groups.GetEnumerator();
        }

        private void EnsureItems()
        {
            if (this.isLoaded == false)
            {
                var ml = owner.Context.Engine.GetService<IObsService>().GetMemberOf(this.owner);
                // A result that already is an ICollection<Group> is kept as returned; any other
                // sequence is buffered into a List so it can be counted and enumerated again.
                var cat = ml as ICollection<Group>;
                if (cat != null)
                {
                    groups = cat;
                }
                else
                {
                    groups = new List<Group>(ml);
                }
               
                this.isLoaded = true;
            }
        }
    }
}
