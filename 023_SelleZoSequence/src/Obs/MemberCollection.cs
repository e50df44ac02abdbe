/*
 * Lazily loads the members of a group and serves them through ICollection and IEnumerable<Member>,
 * following the same pattern as GroupCollection with a group as owner. The first Count, CopyTo or
 * enumeration runs EnsureItems, which queries the engine's IObsService by the owner's GroupId and
 * caches the result. The cache is never refreshed afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Obs
{
    [Serializable]
    public class MemberCollection : IEnumerable, ICollection, IEnumerable<Member>
    {
        private readonly Group owner;

        /// <summary>
        /// Specify if all the databse items are already downloaded & parsed.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Contains all the downloaded & parsed database items.
        /// </summary>
        private List<Member> members;

        /// <summary>
        /// owner must not be null; its Context and GroupId drive the first load.
        /// </summary>
        public MemberCollection(Group owner)
        {
            Guard.ArgumentNotNull("owner", owner);

            this.owner = owner;
        }

        public void CopyTo(Array array, int index)
        {
            Guard.ArgumentNotNull("array", array);
            Guard.ArgumentIsIntegerAndNotNegative("index", index);

            this.EnsureItems();

            // Elements land at index, index+1 and so on, so index 0 with four members fills slots
            // 0 through 3.
            foreach (Member m in members)
            {
                array.SetValue(m, index);
                index++;
            }
        }

        public int Count
        {
            get
            {
                this.EnsureItems();
                return this.members.Count;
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
            return GetEnumerator();
        }

        public IEnumerator<Member> GetEnumerator()
        { 
            EnsureItems();
            return this.members.GetEnumerator();
        }

        private void EnsureItems()
        {
            if(this.isLoaded == false)
            {
                // ToList buffers the query, so repeated Count calls and enumerations reuse one
                // snapshot.
                this.members =
                    owner.Context.Engine.GetService<IObsService>()
                        .GetMembers(this.owner.GroupId)
                        .ToList();

                this.isLoaded = true;
            }
        }
    }
}
