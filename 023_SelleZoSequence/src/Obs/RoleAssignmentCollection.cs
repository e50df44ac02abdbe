/*
 * Exposes a group's role assignments as a read-only, lazily loaded collection. The first call to
 * Count, CopyTo or GetEnumerator asks the owner group's context for the IObsService and fetches
 * assignments by the owner's GroupId; the result is kept for the collection's lifetime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Obs {
    [Serializable]
    public class RoleAssignmentCollection : ICollection, IEnumerable<RoleAssignment> {
        private Group owner;
        private bool isLoaded;
        private ICollection<RoleAssignment> roleAssignments;

        public RoleAssignmentCollection(Group owner) {
            Guard.ArgumentNotNull("owner", owner);
            this.owner = owner;
        }

        #region ICollection Members

        public void CopyTo(Array array, int index) {
            Guard.ArgumentNotNull("array", array);
            Guard.ArgumentIsIntegerAndNotNegative("index", index);

            EnsureItems();
            foreach (var item in roleAssignments) {
                // Items fill consecutive slots from index; an array with too few slots makes
                // SetValue throw partway through.
                array.SetValue(item, index++);
            }
        }

        public int Count {
            get {
                EnsureItems();
                return roleAssignments.Count;
            }
        }

        public bool IsSynchronized {
            get { return false; }
        }

        public object SyncRoot {
            get { return this; }
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public IEnumerator<RoleAssignment> GetEnumerator() {
            EnsureItems();
            return roleAssignments.GetEnumerator();
        }

        #endregion

        #region Helper methods
        private void EnsureItems() {
            if (!isLoaded) {
                roleAssignments = owner.Context.Engine
                   .GetService<IObsService>()
                   .GetRoleAssignmentsForGroup(owner.GroupId).ToList();
                isLoaded = true;
            }
        }
        #endregion
    }
}
