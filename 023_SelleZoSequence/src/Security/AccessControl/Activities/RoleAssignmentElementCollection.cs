using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelleZo.Sequence.Security.AccessControl.Activities
{
    /// <summary>
    /// The role assignments a sharing activity makes. Every change is reported to the activity
    /// holding the collection, so an edit context saves it with the activity.
    /// </summary>
    [Serializable]
    public sealed class RoleAssignmentElementCollection : Collection<RoleAssignmentElement>
    {
        [NonSerialized]
        private Action changed;

        internal Action Changed
        {
            set { changed = value; }
        }

        /// <summary>
        /// Removes every assignment of the role.
        /// </summary>
        public void ClearByRoleId(Guid roleId)
        {
            foreach (var item in this.Where(ra => ra.RoleId == roleId).ToList())
            {
                base.Remove(item);
            }
        }

        /// <summary>
        /// Removes the first assignment equal to the given one in every value (the given one may be
        /// a copy read from another instance of the activity).
        /// </summary>
        public new bool Remove(RoleAssignmentElement item)
        {
            var match = this.FirstOrDefault(ra => ra == item || SameAs(ra, item));
            return match != null && base.Remove(match);
        }

        protected override void InsertItem(int index, RoleAssignmentElement item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void SetItem(int index, RoleAssignmentElement item)
        {
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }

        private void OnChanged()
        {
            changed?.Invoke();
        }

        private static bool SameAs(RoleAssignmentElement x, RoleAssignmentElement y)
        {
            return y != null
                && x.RoleId == y.RoleId
                && x.Everyone == y.Everyone
                && x.GroupId == y.GroupId
                && x.UserId == y.UserId
                && Convert.ToString(x.GroupExpression) == Convert.ToString(y.GroupExpression)
                && Convert.ToString(x.UserExpression) == Convert.ToString(y.UserExpression)
                && x.IncludeChildren == y.IncludeChildren
                && x.RoleInGroupName == y.RoleInGroupName;
        }
    }
}
