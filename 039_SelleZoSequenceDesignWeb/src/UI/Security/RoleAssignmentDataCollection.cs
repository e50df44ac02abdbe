/*
 * Holds a role's assignments in a sorted set, ordered by the nested comparer, and tracks each
 * entry's change state. Add turns new (Detached) entries into Added ones. Remove moves entries
 * that were already persisted into a separate deleted list. AcceptChanges drops that list and
 * resets every remaining entry to Unchanged. The constructors fill the collection from a query
 * view, RoleAssignment objects or RoleAssignmentElement entries, and send items already in the
 * Deleted state straight to the deleted list. The comparer decides both display order and which
 * entries the set treats as one, while Validate uses a separate field-wise equality to report
 * duplicate assignments as readable text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Security.AccessControl.Activities;


namespace SelleZo.Sequence.Design.Web.UI.Security
{
    [Serializable]
    public sealed class RoleAssignmentDataCollection : ICollection<RoleAssignmentData>, IEnumerable<RoleAssignmentData>, IEnumerable, IReadOnlyCollection<RoleAssignmentData>, ICollection
    {
        /// <summary>
        /// Live entries in comparer order; SortedSet.Add ignores an item the comparer finds equal
        /// to one already held, so two entries with equal keys are never both stored.
        /// </summary>
        private SortedSet<RoleAssignmentData> list;
        /// <summary>
        /// Entries removed after being persisted, plus loaded items already in the Deleted state;
        /// exposed through Deleted, emptied by Clear and replaced by AcceptChanges.
        /// </summary>
        private List<RoleAssignmentData> deletedList;
        /// <summary>
        /// Fixed at construction and only reported through IsReadOnly.
        /// </summary>
        private bool isReadOnly;
        /// <summary>
        /// Set by Add for Detached items and by the internal setter; only
        /// ClearLastAddedRoleAssignment resets it, not Clear or AcceptChanges.
        /// </summary>
        private RoleAssignmentData lastAddedOrModifiedAssignment;

        #region Construction

        internal RoleAssignmentDataCollection()
            : this(false)
        {
        }

        internal RoleAssignmentDataCollection(bool isReadOnly)
        {
            // The comparer decides sort order and also which entries count as the same one for
            // every later Add, Contains and Remove.
            this.list = new SortedSet<RoleAssignmentData>(new RoleAssignmentDataComparer());
            this.deletedList = new List<RoleAssignmentData>();
            this.isReadOnly = isReadOnly;
        }

        internal RoleAssignmentDataCollection(IEntityQueryView view)
            : this(view, false)
        {
        }

        internal RoleAssignmentDataCollection(IEntityQueryView view, bool isReadOnly)
        {
            this.list = new SortedSet<RoleAssignmentData>(new RoleAssignmentDataComparer());
            this.deletedList = new List<RoleAssignmentData>();
            this.isReadOnly = isReadOnly;

            // Rows already Deleted bypass Add, which throws for any state other than Detached or
            // Unchanged, and are queued as deleted instead.
            foreach (IDataRow row in view)
            {
                RoleAssignmentData assignment = new RoleAssignmentData(row);
                if (assignment.State != RoleAssignmentDataState.Deleted)
                    this.Add(assignment);
                else
                    this.deletedList.Add(assignment);
            }
        }

        internal RoleAssignmentDataCollection(IEnumerable<RoleAssignment> roleAssignments, IServiceProviderEx provider)
            : this(roleAssignments, provider, false)
        {
        }

        internal RoleAssignmentDataCollection(IEnumerable<RoleAssignment> roleAssignments, IServiceProviderEx provider, bool isReadOnly)
        {
            this.list = new SortedSet<RoleAssignmentData>(new RoleAssignmentDataComparer());
            this.deletedList = new List<RoleAssignmentData>();
            this.isReadOnly = isReadOnly;

            // Same split as the view constructor: Deleted items go straight to the deleted list,
            // all others through Add.
            foreach (RoleAssignment roleAssignment in roleAssignments)
            {
                RoleAssignmentData assignment = new RoleAssignmentData(roleAssignment, provider);
                if (assignment.State != RoleAssignmentDataState.Deleted)
                    this.Add(assignment);
                else
                    this.deletedList.Add(assignment);
            }
        }

        internal RoleAssignmentDataCollection(IEnumerable<RoleAssignmentElement> roleAssignments, int roleId, IServiceProviderEx provider)
            : this(roleAssignments, roleId, provider, false)
        {
        }

        internal RoleAssignmentDataCollection(IEnumerable<RoleAssignmentElement> roleAssignments, int roleId, IServiceProviderEx provider, bool isReadOnly)
        {
            this.list = new SortedSet<RoleAssignmentData>(new RoleAssignmentDataComparer());
            this.deletedList = new List<RoleAssignmentData>();
            this.isReadOnly = isReadOnly;

            // Same split as the other constructors, with roleId passed to each element's wrapper.
            foreach (RoleAssignmentElement roleAssignment in roleAssignments)
            {
                RoleAssignmentData assignment = new RoleAssignmentData(roleAssignment, roleId, provider);
                if (assignment.State != RoleAssignmentDataState.Deleted)
                    this.Add(assignment);
                else
                    this.deletedList.Add(assignment);
            }
        }

        #endregion

        #region Public Properties

        public int Count
        {
            get { return this.list.Count; }
        }

        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
        }

        public RoleAssignmentData this[int index]
        {
            get
            {
                // The index follows the comparer's sort order, not insertion order; ElementAt
                // walks the set from its start on each call, and an index outside 0..Count-1
                // throws.
                return list.ElementAt<RoleAssignmentData>(index);
            }
        }

        bool ICollection.IsSynchronized
        {
            get { return ((ICollection)list).IsSynchronized; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection)list).SyncRoot; }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<RoleAssignmentData> Deleted
        {
            // AsReadOnly wraps the current list without copying it, so later Remove and Clear
            // calls show through, but a wrapper taken before AcceptChanges keeps the old list.
            get { return this.deletedList.AsReadOnly(); }
        }

        public RoleAssignmentData LastAddedOrModifiedAssignment
        {
            get
            {
                return this.lastAddedOrModifiedAssignment;
            }
            internal set
            {
                // Values in any other state leave the stored item as it was.
                if (value.State == RoleAssignmentDataState.Added || value.State == RoleAssignmentDataState.Modified)
                    this.lastAddedOrModifiedAssignment = value;
            }
        }

        #endregion

        #region Public Methods
        public void Add(RoleAssignmentData item)
        {
            // A Detached item becomes Added and is remembered as the last change; an Unchanged
            // one, such as a loaded row, is stored as is; any other state throws before the set is
            // touched.
            if (item.State == RoleAssignmentDataState.Detached)
            {
                item.ChangeState(RoleAssignmentDataState.Added);
                this.lastAddedOrModifiedAssignment = item;
            }
            else if (item.State != RoleAssignmentDataState.Unchanged)
                throw new InvalidOperationException(string.Format("RoleAssignment object is in '{0}' state which does not allow its assignment to the role.", item.State));

            // The state is changed first because the comparer's tie-break looks at Added; if an
            // equal item is already stored, nothing is added and no error is raised.
            this.list.Add(item);
        }

        public void Clear()
        {
            // The deleted list is cleared as well, so earlier removals are no longer reported.
            this.list.Clear();
            this.deletedList.Clear();
        }

        public bool Contains(RoleAssignmentData item)
        {
            return this.list.Contains(item);
        }

        void ICollection.CopyTo(System.Array array, int index)
        {
            // The cast throws InvalidCastException unless the array is a RoleAssignmentData array.
            this.CopyTo((RoleAssignmentData[])array, index);
        }

        public void CopyTo(RoleAssignmentData[] array, int arrayIndex)
        {
            this.list.CopyTo(array, arrayIndex);
        }

        public IEnumerator<RoleAssignmentData> GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        public bool Remove(RoleAssignmentData item)
        {
            // Added or Detached items were never persisted, so they are only dropped; any other
            // item is marked Deleted and queued, even when the set does not hold it. The state
            // change does not shift the item's sort position, since the comparer only
            // distinguishes Added.
            if (item.State != RoleAssignmentDataState.Added && item.State != RoleAssignmentDataState.Detached)
            {
                item.ChangeState(RoleAssignmentDataState.Deleted);
                this.deletedList.Add(item);
            }
            return this.list.Remove(item);
        }

        public void AcceptChanges()
        {
            // Removals count as committed: the deleted entries are forgotten and every remaining
            // entry, Added or Modified included, becomes Unchanged.
            this.deletedList = new List<RoleAssignmentData>();

            foreach (RoleAssignmentData item in this.list)
                item.ChangeState(RoleAssignmentDataState.Unchanged);
        }

        internal void ClearLastAddedRoleAssignment()
        {
            this.lastAddedOrModifiedAssignment = null;
        }

        #endregion

        #region Private Methods

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public bool Validate(out string errors)
        {
            // The validator enumerates this collection, so duplicates are counted in sort order
            // and each is reported under the first entry of its group.
            RoleAssignmentDataCollectionValidator validator = new RoleAssignmentDataCollectionValidator(this);
            return validator.Validate(out errors);
        }

        #endregion

        #region Nested Classes

        [Serializable]
        private class RoleAssignmentDataComparer : IComparer<RoleAssignmentData>
        {
            private const int EqualCompareResult = 0;
            private const int LowerCompareResult = -1;
            private const int HigherCompareResult = 1;

            /// <summary>
            /// Users sort by name, email, employee id, then Id. Groups sort by name, path, then Id.
            /// Expression entries sort by Id. Entries of different kinds put users first, then
            /// groups, then the rest. Any other pairing reaches the throw at the end, and
            /// SortedSet.Add passes that exception on.
            /// </summary>
            public int Compare(RoleAssignmentData x, RoleAssignmentData y)
            {
                // handle some simple scenarios:
                if (x == null && y == null)
                    return EqualCompareResult;

                // Null sorts before any entry.
                if (x == null && y != null)
                    return LowerCompareResult;

                if (x != null && y == null)
                    return HigherCompareResult;

                int result;

                // handle user type
                if (x.EmployeeId.HasValue && y.EmployeeId.HasValue)
                {
                    // User entries compare by name, then email, then employee id, then CompareIds;
                    // string.Compare places null before any string.
                    result = string.Compare(x.EmployeeName, y.EmployeeName);
                    if (result != 0)
                        return result;

                    result = string.Compare(x.EmployeeEmail, y.EmployeeEmail);
                    if (result != 0)
                        return result;

                    result = Comparer<int>.Default.Compare(x.EmployeeId.Value, y.EmployeeId.Value);
                    if (result != 0)
                        return result;

                    result = CompareIds(x, y);
                    // With equal Ids the same object is equal to itself; two distinct objects go
                    // to CompareStates, which puts an Added one after the other and otherwise
                    // returns 0, so the set keeps only the first.
                    if (result != 0 || ReferenceEquals(x, y))
                        return result;

                    return CompareStates(x, y);
                }

                //ensure expression types do not appear on top if they are not ordered by some user / group
                if (!x.EmployeeId.HasValue && !y.EmployeeId.HasValue)
                {
                    // Entries with no user, no group and no expression all compare equal, so the
                    // set holds at most one such entry.
                    if (!x.GroupId.HasValue && !y.GroupId.HasValue)
                    {
                        if (x.GroupExpression == null && y.GroupExpression == null && x.UserExpression == null && y.UserExpression == null)
                        {
                            return EqualCompareResult;
                        }
                    }
                }

                // handle group assignment type
                if (x.GroupId.HasValue && y.GroupId.HasValue)
                {
                    // Group entries compare by name, then path, then Id by the same rule as
                    // CompareIds; equal Ids return 0 at once, so same name, path and Id make one
                    // entry for the set.
                    result = string.Compare(x.GroupName, y.GroupName);
                    if (result != 0)
                        return result;

                    result = string.Compare(x.GroupPath, y.GroupPath);
                    if (result != 0)
                        return result;

                    if (x.Id < 0 && y.Id < 0)
                        return Comparer<Int64>.Default.Compare(x.Id, y.Id) * -1;

                    if (x.Id >= 0 && y.Id >= 0)
                        return Comparer<Int64>.Default.Compare(x.Id, y.Id);

                    if (x.Id >= 0 && y.Id < 0)
                        return LowerCompareResult;

                    if (x.Id < 0 && y.Id >= 0)
                        return HigherCompareResult;

                    if (ReferenceEquals(x, y))
                        return EqualCompareResult;

                    return CompareStates(x, y);
                }

                // Mixed kinds are settled by rank; equal rank here means neither entry has a user
                // or a group, because both-user and both-group pairs returned above.
                result = KindRank(x).CompareTo(KindRank(y));
                if (result != 0)
                    return result;

                //ensure specified elements appear at top if they are ordered by the specified rule
                if (x.GroupExpression != null && y.GroupExpression != null ||
                    x.UserExpression != null && y.UserExpression != null ||
                    (x.GroupExpression == null && x.UserExpression == null && !x.GroupId.HasValue && !x.EmployeeId.HasValue && y.GroupExpression != null && y.UserExpression == null && !y.GroupId.HasValue && !y.EmployeeId.HasValue) ||
                    (x.GroupExpression != null && x.UserExpression == null && !x.GroupId.HasValue && !x.EmployeeId.HasValue && y.GroupExpression == null && y.UserExpression == null && !y.GroupId.HasValue && !y.EmployeeId.HasValue) ||
                    (x.GroupExpression == null && x.UserExpression == null && !x.GroupId.HasValue && !x.EmployeeId.HasValue && y.GroupExpression == null && y.UserExpression != null && !y.GroupId.HasValue && !y.EmployeeId.HasValue) ||
                    (x.GroupExpression == null && x.UserExpression != null && !x.GroupId.HasValue && !x.EmployeeId.HasValue && y.GroupExpression == null && y.UserExpression == null && !y.GroupId.HasValue && !y.EmployeeId.HasValue) ||
                    (x.GroupExpression == null && x.UserExpression == null && !x.GroupId.HasValue && !x.EmployeeId.HasValue && y.GroupExpression == null && y.UserExpression == null && !y.GroupId.HasValue && !y.EmployeeId.HasValue))
                {
                    // Expression entries use the CompareIds ordering.
                    if (x.Id < 0 && y.Id < 0)
                        return Comparer<Int64>.Default.Compare(x.Id, y.Id) * -1;

                    if (x.Id >= 0 && y.Id >= 0)
                        return Comparer<Int64>.Default.Compare(x.Id, y.Id);

                    if (x.Id >= 0 && y.Id < 0)
                        return LowerCompareResult;

                    if (x.Id < 0 && y.Id >= 0)
                        return HigherCompareResult;

                    if (ReferenceEquals(x, y))
                        return EqualCompareResult;

                    return CompareStates(x, y);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }

            /// <summary>
            /// Non-negative Ids sort ascending ahead of every negative one, and negative Ids sort
            /// from -1 downward: Ids 5, 3, -1, -2 come out as 3, 5, -1, -2. The result is 0 only
            /// for equal Ids.
            /// </summary>
            private int CompareIds(RoleAssignmentData x, RoleAssignmentData y)
            {
                if (x.Id < 0 && y.Id < 0)
                    return Comparer<Int64>.Default.Compare(x.Id, y.Id) * -1;

                if (x.Id >= 0 && y.Id >= 0)
                    return Comparer<Int64>.Default.Compare(x.Id, y.Id);

                return x.Id >= 0 ? LowerCompareResult : HigherCompareResult;
            }

            /// <summary>
            /// An entry with an employee ranks 0 even if it also has a group; group entries rank 1;
            /// the rest rank 2.
            /// </summary>
            private static int KindRank(RoleAssignmentData item)
            {
                if (item.EmployeeId.HasValue)
                    return 0;

                if (item.GroupId.HasValue)
                    return 1;

                return 2;
            }

            /// <summary>
            /// An Added x sorts after y; otherwise an Added y sorts after x; with neither Added the
            /// two compare equal.
            /// </summary>
            private int CompareStates(RoleAssignmentData x, RoleAssignmentData y)
            {
                if (x.State == RoleAssignmentDataState.Added)
                    return HigherCompareResult;

                if (y.State == RoleAssignmentDataState.Added)
                    return LowerCompareResult;

                return EqualCompareResult;
            }
        }

        private class RoleAssignmentDataCollectionValidator
        {
            private RoleAssignmentDataCollection roleAssignments;

            public RoleAssignmentDataCollectionValidator(RoleAssignmentDataCollection roleAssignments)
            {
                this.roleAssignments = roleAssignments;
            }

            public bool Validate(out string errors)
            {
                bool isValid = true;
                var allErrors = new System.Text.StringBuilder();
                errors = null;

                // Groups entries by the duplicate comparer, not the sort comparer, so entries that
                // differ only in Id, state or display names still count as one assignment.
                Dictionary<RoleAssignmentData, int> raDictionary = new Dictionary<RoleAssignmentData, int>(new RoleAssignmentDataDuplicateEqualityComparer());

                // The first entry seen in each group becomes the dictionary key whose names appear
                // in the message.
                foreach (RoleAssignmentData roleAssignment in this.roleAssignments)
                {
                    if (raDictionary.ContainsKey(roleAssignment))
                        raDictionary[roleAssignment]++;
                    else
                        raDictionary.Add(roleAssignment, 1);
                }

                foreach (RoleAssignmentData roleAssignment in raDictionary.Keys)
                {
                    if (raDictionary[roleAssignment] > 1)
                    {
                        isValid = false;

                        // The user or group text and the expression text are chosen by separate
                        // checks, so an entry carrying both gets both texts before its count.
                        if (roleAssignment.EmployeeId.HasValue)
                        {
                            allErrors.AppendFormat("User: {0}\n{1}\n\nis assigned", roleAssignment.EmployeeName, roleAssignment.EmployeeEmail);
                        }
                        else if (roleAssignment.GroupId.HasValue)
                        {
                            allErrors.AppendFormat("Group: {0}\n{1}\n{2} children | Role: {3}\n\nis assigned"
                                , roleAssignment.GroupName, roleAssignment.GroupPath, roleAssignment.IncludeChildren ? "Include" : "Without", roleAssignment.RoleInGroupName ?? "Any");
                        }

                        if (roleAssignment.UserExpression != null)
                        {
                            allErrors.AppendFormat("User Expression: {0}\n\nis assigned", roleAssignment.UserExpression);
                        }
                        else if (roleAssignment.GroupExpression != null)
                        {
                            allErrors.AppendFormat("Group Expression: {0}\n{1} children | Role: {2}\n\nis assigned"
                                , roleAssignment.GroupExpression, roleAssignment.IncludeChildren ? "Include" : "Without", roleAssignment.RoleInGroupName ?? "Any");
                        }

                        // A count of 2 ends the message with twice; a count of 3 ends it with 3
                        // times.
                        if (raDictionary[roleAssignment] == 2)
                            allErrors.Append(" twice.\n");
                        else
                            allErrors.AppendFormat(" {0} times.\n", raDictionary[roleAssignment]);
                    }
                }

                // Each reported duplicate ends in a newline, so the last one is trimmed; when
                // nothing is duplicated, errors stays null and the method returns true.
                if (allErrors.Length > 0)
                {
                    // remove last newline if exists
                    allErrors.Remove(allErrors.Length - 1, 1);
                    errors = allErrors.ToString();
                }

                return isValid;
            }

            class RoleAssignmentDataDuplicateEqualityComparer : IEqualityComparer<RoleAssignmentData>
            {
                public bool Equals(RoleAssignmentData x, RoleAssignmentData y)
                {
                    if (x == null && y == null)
                        return true;

                    if ((x == null && y != null) || (x != null && y == null))
                        return false;

                    // Compares the role, the children flag, group, role in group, employee,
                    // assigning user, assigning activity instance and both expressions; names, Id
                    // and state are ignored.
                    if ((x.RoleInternalId == y.RoleInternalId) &&
                        (x.IncludeChildren == y.IncludeChildren) &&
                        (x.GroupId == y.GroupId) &&
                        (x.RoleInGroupId == y.RoleInGroupId) &&
                        (x.EmployeeId == y.EmployeeId) &&
                        (x.AssignedByUserId == y.AssignedByUserId) &&
                        (x.AssignedByActivityInstanceId == y.AssignedByActivityInstanceId) &&
                        (x.GroupExpression == y.GroupExpression) &&
                        (x.UserExpression == y.UserExpression))
                        return true;

                    return false;
                }

                public int GetHashCode(RoleAssignmentData obj)
                {
                    // The key leaves out the two expressions, so entries equal under Equals always
                    // share a hash, and entries that differ only in their expressions land in the
                    // same bucket.
                    string key = string.Format("{0},{1},{2},{3},{4},{5},{6}",
                        obj.RoleInternalId,
                        obj.IncludeChildren,
                        obj.GroupId,
                        obj.RoleInGroupId,
                        obj.EmployeeId,
                        obj.AssignedByUserId,
                        obj.AssignedByActivityInstanceId);

                    return key.GetHashCode();
                }
            }
        }

        #endregion
    }
}
