/*
 * Named group of activity references stored through the element's keyed get and set helpers, with
 * the reference collection created on first access. Equality and hashing use only Name, so two
 * groups with the same name compare equal, and so do two unnamed groups.
 */
using System;

namespace SelleZo.Sequence
{
    [Serializable]
    public sealed class ActivityGroup : WorkflowElement
    {
        public ActivityGroup()
        {
        }

        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set<string>("Name", value); }
        }

        public ActivityReferenceCollection Activities
        {
            get { return GetOrCreate<ActivityReferenceCollection>("Activities"); }
        }

        public override bool Equals(object obj)
        {
            var activityGroup = obj as ActivityGroup;
            if (activityGroup == null) return false;

            return Name == activityGroup.Name;
        }

        public override int GetHashCode()
        {
            // An unset Name hashes to zero.
            return Name == null ? 0 : Name.GetHashCode();
        }
    }
}
